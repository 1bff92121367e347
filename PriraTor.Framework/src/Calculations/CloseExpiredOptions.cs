/*
 * Finds open positions in expired options on non-virtual accounts and books closing trades for
 * them. GetExpiredOptions walks every instrument, takes snapshots of its open positions at the
 * current moment, keeps those past expiry and wraps each in an ExpiredOptions row. Close acts only
 * on rows whose Close flag is set: it books one opposite trade per row, converting through the
 * exchange-rate context when the instrument's currency differs from the account's. Once all trades
 * are booked, it repartitions positions across all instruments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PriraTor.ObjectModel;
using System.ComponentModel;
using PriraTor.Common;
using PriraTor.View;
using PriraTor.ServiceModel;


namespace PriraTor.Calculations
{
    /// <summary>
    /// Получение и закрытие открытых опционов с датой исполнения меньше чем сегодня.
    /// </summary>
    public class CloseExpiredOptions
    {
        /// <summary>
        /// Получить все просроченные опционы. Только те, у которых позиции открыты и есть
        /// дата исполнения в прошлом.
        /// </summary>
        /// <returns>Список просроченных и открытых опционов.</returns>
        public static BindingList<ExpiredOptions> GetExpiredOptions(PriceHistoryWorkingContext phwc,
            ExchangeRateWorkingContext erwc, TradePTradeWorkingContext tptwc)
        {
            DateTime now = DateTime.Now;
            // Only non-virtual accounts are indexed, so every open position looked up below must
            // belong to one; otherwise the dictionary indexer throws KeyNotFoundException.
            Account[] accounts = Account.GetAll().Where(e => !e.Virtual).ToArray();
            Dictionary<long, Account> accountsDictionary = accounts.ToDictionary(e => e.ID);
            BindingList<ExpiredOptions> result = new BindingList<ExpiredOptions>();
            List<PositionSnapshot> ps = new List<PositionSnapshot>();
            Instrument[] instruments = Instrument.GetAll();
            Dictionary<Int64, Instrument> instrumentsDictionary = instruments.ToDictionary(e => e.ID);
            // One time point, the moment captured above, is passed to every GetSnapshots call, so
            // all snapshots share it.
            DateTime[] positionTime = new DateTime[] { now };
            foreach (Instrument i in instruments)
            {
                if (i.Type == InstrumentType.Option)
                {
                    foreach (Position p in i.Positions.Where(e => !e.IsClosed))
                    {
                        foreach (PositionSnapshot item in PositionSnapshot.GetSnapshots(
                            accountsDictionary[p.AccountID], p, positionTime, phwc, erwc, tptwc))
                        {
                            // A snapshot carries its own InstrumentID, and the checks below test
                            // that instrument, not the outer loop's option.
                            Instrument instrument = instrumentsDictionary[item.InstrumentID];
                            if (item.OpenShares != 0)
                            {
                                if (instrument.ExpirationDate.HasValue)
                                {
                                    // Strictly earlier than the current time, so an option
                                    // expiring exactly now is not yet collected.
                                    if (instrument.ExpirationDate.Value < DateTime.Now)
                                    {

                                        // Of the snapshots reached through plain options, only
                                        // those whose instrument is a plain, binary, NKD or spread
                                        // option are kept.
                                        if (instrument.Type == InstrumentType.Option ||
                                            instrument.Type == InstrumentType.BinaryOption ||
                                            instrument.Type == InstrumentType.NKDOption ||
                                            instrument.Type == InstrumentType.Spread)
                                        {
                                            ps.Add(item);

                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Проверка продвинутых опционов - бинарных и спрэдов
                else if (i.Type == InstrumentType.BinaryOption || i.Type == InstrumentType.NKDOption ||
                            i.Type == InstrumentType.Spread)
                {
                    // Copies the loop variable for use inside the filter lambda below.
                    Instrument expiredInstrument = i;
                    // Here expiry is checked through the instrument itself, and snapshots are
                    // taken with the extra true argument. No OpenShares check is applied, so every
                    // snapshot returned is listed.
                    foreach (Position p in i.Positions.Where(e =>
                        expiredInstrument.ExpirationDate.HasValue &&
                        expiredInstrument.ExpirationDate.Value < DateTime.Now &&
                        !e.IsClosed))
                    {
                        ps.AddRange(PositionSnapshot.GetSnapshots(
                            accountsDictionary[p.AccountID], p, positionTime, phwc, erwc, tptwc,
                            true));
                    }
                }
            } // foreach

            foreach (PositionSnapshot p in ps)
            {
                // Each collected snapshot becomes one row, paired with the instrument found by the
                // snapshot's InstrumentID.
                result.Add(new ExpiredOptions(instrumentsDictionary[p.InstrumentID], p));
            }
            return result;
        }

        /// <summary>
        /// Закрытие списка опционов.
        /// </summary>
        /// <param name="expiredOptions">Список опционов для закрытия.</param>
        /// <param name="erwc">Контекст курса обмена.</param>
        /// <param name="feedbackService">Сервис для репартиционирования сделок.</param>
        public static void Close(IList<ExpiredOptions> expiredOptions, ExchangeRateWorkingContext erwc,
            IUIFeedbackService feedbackService = null)
        {
            // As in GetExpiredOptions, a row whose snapshot belongs to a virtual account is
            // missing here, and the lookup throws.
            Account[] accounts = Account.GetAll().Where(e => !e.Virtual).ToArray();
            Dictionary<long, Account> accountsDictionary = accounts.ToDictionary(e => e.ID);
            foreach (ExpiredOptions item in expiredOptions)
            {
                // Rows without the Close flag are left untouched.
                if (!item.Close) continue;
                Instrument i = item.Instrument;
                Account account = accountsDictionary[item.PositionSnapshot.AccountID];
                if (i.ExpirationDate.HasValue)
                {
                    DateTime exp = new DateTime(i.ExpirationDate.Value.Year,
                        i.ExpirationDate.Value.Month, i.ExpirationDate.Value.Day, 17, 0, 0);

                    // A Saturday expiry moves to the preceding Friday at 17:00. A Sunday expiry is
                    // not shifted.
                    if (exp.DayOfWeek == DayOfWeek.Saturday)
                        exp = exp.AddDays(-1);
                    // The rate stays 1 when the currencies match, or when no rate is found for
                    // that time and account.
                    decimal currencyCourse = 1;
                    if (i.ISOCurrencySymbol != account.BaseCurrency)
                    {
                        CurrencyRate cr = erwc.BinarySearch(i.ISOCurrencySymbol, exp, item.PositionSnapshot.AccountID);
                        if (cr != null)
                        {
                            currencyCourse = cr.Value;
                        }
                    }
					// The trade reverses the open quantity at ClosePrice: 5 open contracts give a
					// trade of -5, and -3 give +3. It is dated at the expiration date itself; the
					// 17:00 time above serves only the rate lookup.
					if (item.Instrument.ExpirationDate != null)
						Trade.Create(-1 * item.OpenContract, item.ClosePrice, item.Instrument.ExpirationDate.Value, Guid.NewGuid().ToString(), 0, "", i, 0, account, currencyCourse);
                }
            }

            // Repartitioning runs once after all trades and covers every instrument. With a
            // feedback service it reports through that service and passes false.
            if (feedbackService != null)
            {
                Instrument.RepartitionPositionsAll(feedbackService, false);
            }
            else
            {
                Instrument.RepartitionPositionsAll();
            }
        }
    }
}
