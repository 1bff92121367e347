/*
 * Wraps a stored price-history bar so it can be shown and edited through a binding list. Getters
 * read null prices as zero. Each setter writes the new value into the record and saves the whole
 * record through the database service right away. Intraday bars have their date shifted using the
 * general settings. The static factories build views lazily, and CreateBindingList turns them into
 * a list that can be edited and shrunk but not grown.
 */
using System;
using System.ComponentModel;
using System.Linq;
using PriraTor.Common;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.Utils;
using PriraTor.ServiceModel;

namespace PriraTor.View
{
    public class PriceHistoryView
    {
        private readonly IDbPriceHistory priceHistory;
        private readonly ISettingsService settings;
        private readonly IPriceHistoryDatabaseService databaseService;

        /// <summary>
        /// Protected, so outside code creates instances through the static Create factories.
        /// </summary>
        protected PriceHistoryView(IDbPriceHistory item, ISettingsService settingsService, IPriceHistoryDatabaseService priceHistoryDatabaseService)
        {
            priceHistory = item;
            settings = settingsService;
            databaseService = priceHistoryDatabaseService;
        }

        /// <summary>
        /// Daily and weekly bars keep their stored date. Every other bar size goes through
        /// DateUtil.OffsetDateTime with the general settings.
        /// </summary>
        public DateTime Date => priceHistory.BarSize == BarSize.OneDay || priceHistory.BarSize == BarSize.OneWeek ? priceHistory.Date : DateUtil.OffsetDateTime(priceHistory.Date, settings.GeneralSettings);

        public decimal Open
        {
            // A null price reads as 0. Reading a value and writing it back therefore stores 0
            // where there was null.
            get => priceHistory.Open ?? decimal.Zero;
            set
            {
                priceHistory.Open = value;
                // Every setter saves the whole record at once, so editing several fields of one
                // bar makes one Update call per field.
                databaseService.Update(priceHistory);
            }
        }

        public decimal Close
        {
            get => priceHistory.Close ?? decimal.Zero;
            set
            {
                priceHistory.Close = value;
                databaseService.Update(priceHistory);
            }
        }

        public decimal High
        {
            // High and Low map to the record's Max and Min fields.
            get => priceHistory.Max ?? decimal.Zero;
            set
            {
                priceHistory.Max = value;
                databaseService.Update(priceHistory);
            }
        }

        public decimal Low
        {
            get => priceHistory.Min ?? decimal.Zero;
            set
            {
                priceHistory.Min = value;
                databaseService.Update(priceHistory);
            }
        }

        public decimal Volume
        {
            get => priceHistory.Volume ?? decimal.Zero;
            set
            {
                priceHistory.Volume = value;
                databaseService.Update(priceHistory);
            }
        }

        public BarSize BSize => priceHistory.BarSize;

        public static PriceHistoryView Create(IDbPriceHistory priceHistory, ISettingsService settingsService, IPriceHistoryDatabaseService priceHistoryDatabaseService)
        {
            return new PriceHistoryView(priceHistory, settingsService, priceHistoryDatabaseService);
        }

        public static System.Collections.Generic.IEnumerable<PriceHistoryView> Create(
            System.Collections.Generic.IEnumerable<IDbPriceHistory> priceHistoryCollection, ISettingsService settingsService, IPriceHistoryDatabaseService priceHistoryDatabaseService)
        { 
            // Select is deferred, so each enumeration of the result builds new view objects.
            return priceHistoryCollection.Select(e => Create(e, settingsService, priceHistoryDatabaseService));
        }

        public static BindingList<PriceHistoryView> CreateBindingList(System.Collections.Generic.IEnumerable<IDbPriceHistory> priceHistoryCollection, ISettingsService settingsService,
                                                                      IPriceHistoryDatabaseService priceHistoryDatabaseService)
        {
            // ToList creates the views once, so the binding list keeps one fixed instance per
            // record.
            return new BindingListWithoutNew(Create(priceHistoryCollection, settingsService, priceHistoryDatabaseService).ToList());
        }

        private sealed class BindingListWithoutNew : BindingList<PriceHistoryView>
        {
            public BindingListWithoutNew(System.Collections.Generic.IList<PriceHistoryView> list) : base(list)
            {
                    // PriceHistoryView has no public parameterless constructor for AddNew to use.
                    // Removing a row changes only this list, because nothing here calls the
                    // database service.
                    AllowNew = false;
                    AllowEdit = true;
                    AllowRemove = true;
            }
        }
    }
}
