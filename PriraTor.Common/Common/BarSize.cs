namespace PriraTor.Common
{
    /// <summary>The length of one price bar; each spelling the parts use is a member of the same value.</summary>
    public enum BarSize
    {
        Unspecified = 0, NotSet = Unspecified, Default = Unspecified, InvalidOrNoBar = Unspecified,
        Tick = 1,
        Snapshot = 2,
        OneSec = 3,
        TwentyFiveSeconds = 4,
        ThirtySeconds = 5,
        OneMinute = 6, Minute = OneMinute, Minute1 = OneMinute, Minut1 = OneMinute, Min = OneMinute, MIN = OneMinute, BarM1 = OneMinute,
        FiveMinutes = 7, Minute_5 = FiveMinutes, Min5 = FiveMinutes, Min_5 = FiveMinutes, Minut5 = FiveMinutes, M5 = FiveMinutes, BarM5 = FiveMinutes, _5_M = FiveMinutes, FIV = FiveMinutes,
        FifteenMinutes = 8, Min15 = FifteenMinutes, Min_15 = FifteenMinutes, Minut15 = FifteenMinutes, M15 = FifteenMinutes, BarM15 = FifteenMinutes, FIF = FifteenMinutes,
        ThirtyMinutes = 9, Min30 = ThirtyMinutes, Min_30 = ThirtyMinutes, Minut30 = ThirtyMinutes, M30 = ThirtyMinutes, BarM30 = ThirtyMinutes, TH = ThirtyMinutes,
        OneHour = 10, Hour = OneHour, Hourly = OneHour, BarH1 = OneHour, HR = OneHour,
        Day = 11, Daily = Day, OneDay = Day, EOD = Day, EndOfDay = Day, END_OF_DAY = Day, DALY = Day, Days = Day, DailyHistory = Day, TwentyFourHours = Day,
        Week = 12, OneWeek = Week,
        Month = 13,
        Quarter = 14,
        Year = 15,
        Custom = 16,
        OccurenceBased = 17,
        MicroBar = 18,
        Attraction = 19,
    }
}
