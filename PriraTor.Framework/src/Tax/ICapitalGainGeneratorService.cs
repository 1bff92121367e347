/*
 * Computes capital gains for one position or for positions within a date range, using a
 * configuration and an exchange rate provider. It also applies a wash sale adjustment to computed
 * gains.
 */
using PriraTor.Database.Extensibility.Model;
using PriraTor.Framework.ModelExtension;
using System;
using System.Collections.Generic;

namespace PriraTor.Tax
{
    public interface ICapitalGainGeneratorService
    {
        IEnumerable<CapitalGain> CalculateForAPosition(ICapitalGainsConfiguration configuration,
            PositionExt position, IExchangeRateProvider exchangeRateProvider);
        /// <summary>
        /// Here the exchange rate provider defaults to null, whereas the single-position method has
        /// no default for it.
        /// </summary>
        IEnumerable<CapitalGain> CalculateForPositions(ICapitalGainsConfiguration configuration, 
            IEnumerable<PositionExt> positions, DateTime startDate, DateTime endDate, 
            IExchangeRateProvider exchangeRateProvider = null);
        void WashSaleAdjustment(IEnumerable<CapitalGain> capitalGains);
    }
}
