namespace PriraTor.Common
{
    /// <summary>The length of one price bar; each spelling the parts use is a member of the same value. The numbers are
    /// the stored ones: 0 to 5 as in the plugin SDK's HistoricalData.BarSize, and the daily queries take 0 and 6.</summary>
    public enum BarSize
    {
        Day = 0, Daily = Day, OneDay = Day, EOD = Day, EndOfDay = Day, END_OF_DAY = Day, DALY = Day, Days = Day, DailyHistory = Day, TwentyFourHours = Day,
        Unspecified = Day, NotSet = Unspecified, Default = Unspecified, InvalidOrNoBar = Unspecified,
        OneHour = 1, Hour = OneHour, Hourly = OneHour, BarH1 = OneHour, HR = OneHour,
        ThirtyMinutes = 2, Min30 = ThirtyMinutes, Min_30 = ThirtyMinutes, Minut30 = ThirtyMinutes, M30 = ThirtyMinutes, BarM30 = ThirtyMinutes, TH = ThirtyMinutes,
        FifteenMinutes = 3, Min15 = FifteenMinutes, Min_15 = FifteenMinutes, Minut15 = FifteenMinutes, M15 = FifteenMinutes, BarM15 = FifteenMinutes, FIF = FifteenMinutes,
        FiveMinutes = 4, Minute_5 = FiveMinutes, Min5 = FiveMinutes, Min_5 = FiveMinutes, Minut5 = FiveMinutes, M5 = FiveMinutes, BarM5 = FiveMinutes, _5_M = FiveMinutes, FIV = FiveMinutes,
        Snapshot = 5,
        OneMinute = 6, Minute = OneMinute, Minute1 = OneMinute, Minut1 = OneMinute, Min = OneMinute, MIN = OneMinute, BarM1 = OneMinute,
        Tick = 7,
        OneSec = 8,
        TwentyFiveSeconds = 9,
        ThirtySeconds = 10,
        FiveSeconds = 11,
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
