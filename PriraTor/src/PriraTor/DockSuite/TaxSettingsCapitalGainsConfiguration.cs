using System;
using PriraTor.Configuration.AppSettings;
using PriraTor.Tax;

namespace PriraTor.DockSuite
{
    /// <summary>
    /// Capital-gains rules taken from the tax settings: a gain is long term when the position was
    /// held longer than the period the settings define; lots are matched first in, first out.
    /// </summary>
    internal class TaxSettingsCapitalGainsConfiguration : ICapitalGainsConfiguration
    {
        private readonly TaxSettings _Settings;

        public TaxSettingsCapitalGainsConfiguration(TaxSettings settings)
        {
            _Settings = settings;
        }

        public bool LongTerm(DateTime entryDate, DateTime exitDate)
        {
            switch (_Settings.LongTerm)
            {
                case TaxSettings.LongTermDefinition.TwoYears:
                    return exitDate > entryDate.AddYears(2);
                case TaxSettings.LongTermDefinition.ThreeYears:
                    return exitDate > entryDate.AddYears(3);
                case TaxSettings.LongTermDefinition.Custom:
                    return exitDate > entryDate.AddDays(_Settings.Days);
                default:
                    return exitDate > entryDate.AddYears(1);
            }
        }

        public TimeSpan Offset(DateTime date)
        {
            return TimeSpan.Zero;
        }

        public CalculationMethod Method
        {
            get { return CalculationMethod.Fifo; }
        }
    }
}
