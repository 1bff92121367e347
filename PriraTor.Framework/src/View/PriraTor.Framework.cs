/*
 * Wraps stored price-bar records as grid rows whose getters read the record live and whose setters
 * write straight through to it and to the database. The static Create overloads give every view
 * the same settings and database service instances. CreateBindingList fixes that sequence into a
 * list a grid can bind to. The list lets rows be edited and removed but not added. No values are
 * copied or cached, so each read reflects the record's current state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Diagnostics.CodeAnalysis;
using System.Collections;
using System.Runtime.CompilerServices;
using log4net;

namespace PriraTor.View
{
    /// <summary>
    /// Represents a price history element view
    /// </summary>
    [SuppressMessage("Microsoft.StyleCop.CSharp.DocumentationRules", "SA1614:ElementParameterDocumentationMustHaveText", Justification = "Reviewed. Suppression is OK here.")]
    [SuppressMessage("Microsoft.StyleCop.CSharp.DocumentationRules", "SA1649:File name must match first type name", Justification = "Reviewed. Suppression is OK here.")]
    public class PriceHistoryView
    {
        /// <summary>
        /// The same object the caller passed in, not a copy, so setter changes are visible to any
        /// other holder of this record.
        /// </summary>
        private readonly Database.Extensibility.Model.IDbPriceHistory priceHistory;
        private readonly PriraTor.ServiceModel.ISettingsService settingsService;
        private readonly PriraTor.Framework.DbServices.IPriceHistoryDatabaseService priceHistoryDatabaseService;

        /// <summary>
        /// Initializes a new instance of the <see cref="PriceHistoryView"/> class.
        /// </summary>
        /// <param name="item">The price history element.</param>
        /// <param name="settingsService">The settings service.</param>
        /// <param name="priceHistoryDatabaseService">The price history database service.</param>
        [SuppressMessage("Microsoft.StyleCop.CSharp.DocumentationRules", "SA1642:ConstructorSummaryDocumentationMustBeginWithStandardText", Justification = "Reviewed. Suppression is OK here.")]
        protected PriceHistoryView(Database.Extensibility.Model.IDbPriceHistory item, PriraTor.ServiceModel.ISettingsService settingsService, PriraTor.Framework.DbServices.IPriceHistoryDatabaseService priceHistoryDatabaseService)
        {
            priceHistory = item;
            this.settingsService = settingsService;
            this.priceHistoryDatabaseService = priceHistoryDatabaseService;
        }

        /// <summary>
        /// Gets the date.
        /// </summary>
        public DateTime Date
        {
            get
            {
                // Settings are read on every get, so a change to GeneralSettings shows the next
                // time the grid reads the row; only Tick and OneSec bypass the offset.
                switch (priceHistory.BarSize)
                {
                    case PriraTor.Common.BarSize.Tick:
                    case PriraTor.Common.BarSize.OneSec:
                        // Both branches cast the record to ILastPrice, so every wrapped record
                        // must also implement that interface or reading Date throws
                        // InvalidCastException.
                        return ((PriraTor.Common.ILastPrice)priceHistory).Date;
                    default:
                        return PriraTor.Framework.Utils.DateUtil.OffsetDateTime(((PriraTor.Common.ILastPrice)priceHistory).Date, settingsService.GeneralSettings);
                }
            }
        }

        /// <summary>
        /// Gets or sets the open price.
        /// </summary>
        public decimal Open
        {
            // A missing value is shown as 0, so the grid cannot tell an empty field from a real
            // zero, and writing back a displayed 0 stores 0 rather than null.
            get { return priceHistory.Open.HasValue ? priceHistory.Open.Value : 0; }
            // The field is assigned before Update so the saved record carries the new value; every
            // single cell edit causes its own Update call.
            set { priceHistory.Open = value; priceHistoryDatabaseService.Update(priceHistory); }
        }

        /// <summary>
        /// Gets or sets the close price.
        /// </summary>
        public decimal Close
        {
            get { return priceHistory.Close.HasValue ? priceHistory.Close.Value : 0; }
            set { priceHistory.Close = value; priceHistoryDatabaseService.Update(priceHistory); }
        }

        /// <summary>
        /// Gets or sets the high.
        /// </summary>
        public decimal High
        {
            // High and Low map to the record's Max and Min fields, not to fields named High and
            // Low.
            get { return priceHistory.Max.HasValue ? priceHistory.Max.Value : 0; }
            set { priceHistory.Max = value; priceHistoryDatabaseService.Update(priceHistory); }
        }

        /// <summary>
        /// Gets or sets the low.
        /// </summary>
        public decimal Low
        {
            get { return priceHistory.Min.HasValue ? priceHistory.Min.Value : 0; }
            set { priceHistory.Min = value; priceHistoryDatabaseService.Update(priceHistory); }
        }

        /// <summary>
        /// Gets or sets the volume.
        /// </summary>
        public decimal Volume
        {
            // Volume follows the same rule, with null read as 0 and each set saved at once.
            get { return priceHistory.Volume.HasValue ? priceHistory.Volume.Value : 0; }
            set { priceHistory.Volume = value; priceHistoryDatabaseService.Update(priceHistory); }
        }

        /// <summary>
        /// Gets the price history's bar size.
        /// </summary>
        public PriraTor.Common.BarSize BSize => priceHistory.BarSize;

        /// <summary>
        /// Creates a new <see cref="PriceHistoryView"/> instance.
        /// </summary>
        /// <param name="priceHistory">The price history element.</param>
        /// <returns></returns>
        public static PriceHistoryView Create(Database.Extensibility.Model.IDbPriceHistory priceHistory, PriraTor.ServiceModel.ISettingsService settingsService, PriraTor.Framework.DbServices.IPriceHistoryDatabaseService priceHistoryDatabaseService)
        {
            // No caching takes place, so every call returns a new wrapper around the given record.
            return new PriceHistoryView(priceHistory, settingsService, priceHistoryDatabaseService);
        }

        /// <summary>
        /// Creates all instances of the <see cref="PriceHistoryView"/> class.
        /// </summary>
        /// <param name="priceHistoryCollection">The price history elements collection.</param>
        /// <returns></returns>
        public static IEnumerable<PriceHistoryView> Create(IEnumerable<Database.Extensibility.Model.IDbPriceHistory> priceHistoryCollection, PriraTor.ServiceModel.ISettingsService settingsService, PriraTor.Framework.DbServices.IPriceHistoryDatabaseService priceHistoryDatabaseService)
        {
            // Select is lazy, so views are built only when the result is enumerated, and
            // enumerating twice produces new, separate instances.
            return priceHistoryCollection.Select(priceHistory => Create(priceHistory, settingsService, priceHistoryDatabaseService));
        }

        /// <summary>
        /// Creates the collection of price histories.
        /// </summary>
        /// <param name="priceHistoryCollection">The price history collection.</param>
        /// <returns></returns>
        /// <param name="settingsService"></param>
        /// <param name="priceHistoryDatabaseService"></param>
        public static BindingList<PriceHistoryView> CreateBindingList(IEnumerable<Database.Extensibility.Model.IDbPriceHistory> priceHistoryCollection, PriraTor.ServiceModel.ISettingsService settingsService, PriraTor.Framework.DbServices.IPriceHistoryDatabaseService priceHistoryDatabaseService)
        {
            // ToList enumerates the lazy sequence once, so the binding list holds one fixed set of
            // views; removing a row only drops it from this list and makes no database call here.
            return new PriceHistoryViewBindingList(Create(priceHistoryCollection, settingsService, priceHistoryDatabaseService).ToList());
        }

        /// <summary>
        /// Represents the collection of price histories.
        /// </summary>
        private sealed class PriceHistoryViewBindingList : BindingList<PriceHistoryView>
        {
            public PriceHistoryViewBindingList(IList<PriceHistoryView> list) : base(list)
            {
                // PriceHistoryView has no public parameterless constructor, so BindingList.AddNew
                // could not create a row; disabling new rows keeps a grid from offering one, while
                // AllowEdit lets it call the saving setters.
                AllowNew = false;
                AllowEdit = true;
                AllowRemove = true;
            }
        }
    }
}
