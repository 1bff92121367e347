/*
 * Defines the criterion classes nested in FilterSettings, each testing one aspect of a position,
 * such as profit sign, direction, tag, instrument type, ticker, underlying, currency, account,
 * duration, portfolio or trading plan, plus a date range. Most hold an All flag, an Enabled flag
 * and an item list. Enabled is read by FilterSettings.IsMatch, while each Matches/IsMatch method
 * uses All and the items. The explicit interface members map the generic IApplicable, IFlaggedList
 * and IFlaggable calls onto Reset, All and Enabled. Equals treats the item lists as sets with
 * equal counts, and Overwrite copies one instance's state into another.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using PriraTor.Common;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework.DbServices;
using PriraTor.Database.Extensibility.Enums;
using PriraTor.Framework.ModelExtension;

namespace PriraTor.DomainModel
{
    partial class FilterSettings
    {
        #region FilterSettings
        #region ProfitOrLossFilterSettings

        /// <summary>
        /// Matches a position by the sign of its Profit against the listed outcomes.
        /// </summary>
        [Serializable]
        public sealed class ProfitOrLossFilterSettings : IApplicable, IFlaggedList<ProfitOrLoss>, IFlaggable, IEquatable<ProfitOrLossFilterSettings>, IOverwritable<ProfitOrLossFilterSettings>
        {
            #region Fields

            /// <summary>
            /// The list-based criterion classes below share this layout: All short-circuits most
            /// matchers, Enabled is read only by the caller, and the readonly list is only ever
            /// cleared and refilled, never replaced.
            /// </summary>
            bool _All;
            bool _Enabled;
            readonly List<ProfitOrLoss> _Items = new List<ProfitOrLoss>();

            #endregion Fields

            #region Operations

            /// <summary>
            /// Clears All and the items but leaves Enabled as it is, so a reset criterion that is
            /// still enabled matches nothing in most matchers.
            /// </summary>
            public void Reset()
            {
                this.SetAll(false);
                this.GetItems().Clear();
            }

            #endregion Operations

            #region Accessors

            public bool IsAll() { return this._All; }

            public void SetAll(bool value) { this._All = value; }

            public bool IsEnabled() { return this._Enabled; }

            public void SetEnabled(bool value) { this._Enabled = value; }

            public List<ProfitOrLoss> GetItems() { return this._Items; }

            /// <summary>
            /// Through these interfaces, HasChanges and MarkChanged read and write the All flag,
            /// GetFlag and SetFlag read and write Enabled, and Apply resets the criterion.
            /// </summary>
            void IApplicable.Apply() { this.Reset(); }

            bool IFlaggedList<ProfitOrLoss>.HasChanges() { return this.IsAll(); }

            void IFlaggedList<ProfitOrLoss>.MarkChanged(bool value) { this.SetAll(value); }

            bool IFlaggable.GetFlag() { return this.IsEnabled(); }

            void IFlaggable.SetFlag(bool value) { this.SetEnabled(value); }

            #endregion Accessors

            #region IEquatable Members

            /// <summary>
            /// Order is ignored. Counts must be equal, and every item of other must appear in this
            /// list. Example: {Profit, Loss} equals {Loss, Profit}, but {Profit} does not equal
            /// {Profit, Loss}.
            /// </summary>
            public bool Equals(FilterSettings.ProfitOrLossFilterSettings other)
            {
                if (this._All != other._All)
                    return false;

                if (this._Enabled != other._Enabled)
                    return false;

                if (this._Items.Count != other._Items.Count)
                    return false;

                // The dictionary is used only as a set of this list's items. A repeated item just
                // overwrites its own key.
                var items = new Dictionary<ProfitOrLoss, ProfitOrLoss>();

                foreach (var i in this._Items)
                    items[i] = i;

                foreach (var i in other._Items)
                    if (!items.ContainsKey(i))
                        return false;

                return true;
            }

            #endregion IEquatable Members

            #region Matching

            /// <summary>
            /// Returns true as soon as any listed outcome fits the position's Profit. The All flag
            /// is not consulted, and an empty list matches nothing.
            /// </summary>
            public bool MatchesProfitOrLoss(PositionExt pos)
            {
                foreach (var pol in this.GetItems())
                {
                    // Example: a Profit of 0 matches only BreakEven, a Profit of -5 only Loss, and
                    // a Profit of 12.3 only Profit.
                    var match = (
                        (pol            == ProfitOrLoss.Loss    && pos.Profit < 0) ||
                        (pol            == ProfitOrLoss.Profit  && pos.Profit > 0) ||
                        (pol            == ProfitOrLoss.BreakEven && pos.Profit == 0)
                        );

                    if (match)
                        return true;
                }

                return false;
            }

            /// <summary>
            /// The list is readonly, so the source items are copied into the existing list instead
            /// of assigning a new one.
            /// </summary>
            public void Overwrite(FilterSettings.ProfitOrLossFilterSettings source)
            {
                this._All = source._All;
                this._Enabled = source._Enabled;
                this._Items.Clear();
                this._Items.AddRange(source._Items);
            }

            #endregion
        }

        #endregion ProfitOrLossFilterSettings

        #region LongOrShortFilterSettings

        /// <summary>
        /// Matches a position by its long or short direction.
        /// </summary>
        [Serializable]
        public sealed class LongOrShortFilterSettings : IApplicable, IFlaggedList<PositionDirection>, IFlaggable, IEquatable<LongOrShortFilterSettings>, IOverwritable<LongOrShortFilterSettings>
        {
            #region Fields

            bool _All;
            bool _Enabled;
            readonly List<PositionDirection> _Items = new List<PositionDirection>();

            #endregion Fields

            #region Operations

            public void Reset()
            {
                this.SetAll(false);
                this.GetItems().Clear();
            }

            #endregion Operations

            #region Accessors

            public bool IsAll() { return this._All; }

            public void SetAll(bool value) { this._All = value; }

            public bool IsEnabled() { return this._Enabled; }

            public void SetEnabled(bool value) { this._Enabled = value; }

            public List<PositionDirection> GetItems() { return this._Items; }

            void IApplicable.Apply() { this.Reset(); }

            bool IFlaggedList<PositionDirection>.HasChanges() { return this.IsAll(); }

            void IFlaggedList<PositionDirection>.MarkChanged(bool value) { this.SetAll(value); }

            bool IFlaggable.GetFlag() { return this.IsEnabled(); }

            void IFlaggable.SetFlag(bool value) { this.SetEnabled(value); }

            #endregion Accessors

            #region IEquatable Members

            public bool Equals(FilterSettings.LongOrShortFilterSettings other)
            {
                if (this._All != other._All)
                    return false;

                if (this._Enabled != other._Enabled)
                    return false;

                if (this._Items.Count != other._Items.Count)
                    return false;

                var items = new Dictionary<PositionDirection, PositionDirection>();

                foreach (var i in this._Items)
                    items[i] = i;

                foreach (var i in other._Items)
                    if (!items.ContainsKey(i))
                        return false;

                return true;
            }

            #endregion IEquatable Members

            #region Matching

            /// <summary>
            /// Only list membership counts; the All flag is not consulted here.
            /// </summary>
            public bool MatchesLongOrShort(PositionExt pos)
            {
                return this.GetItems().Contains(pos.LongOrShort);
            }

            public void Overwrite(FilterSettings.LongOrShortFilterSettings source)
            {
                this._All = source._All;
                this._Enabled = source._Enabled;
                this._Items.Clear();
                this._Items.AddRange(source._Items);
            }

            #endregion
        }

        #endregion LongOrShortFilterSettings

        #region TagFilterSettings

        /// <summary>
        /// Matches a position by the names of the tags attached to it.
        /// </summary>
        [Serializable]
        public sealed class TagFilterSettings : IApplicable, IFlaggedList<string>, IFlaggable, IEquatable<TagFilterSettings>, IOverwritable<TagFilterSettings>
        {
            #region Fields

            bool _All;
            bool _Enabled;
            readonly List<string> _Items = new List<string>();

            #endregion Fields

            #region Operations

            public void Reset()
            {
                this.SetAll(false);
                this.GetItems().Clear();
            }

            #endregion Operations

            #region Accessors

            public bool IsAll() { return this._All; }

            public void SetAll(bool value) { this._All = value; }

            public bool IsEnabled() { return this._Enabled; }

            public void SetEnabled(bool value) { this._Enabled = value; }

            public List<string> GetItems() { return this._Items; }

            void IApplicable.Apply() { this.Reset(); }

            bool IFlaggedList<string>.HasChanges() { return this.IsAll(); }

            void IFlaggedList<string>.MarkChanged(bool value) { this.SetAll(value); }

            bool IFlaggable.GetFlag() { return this.IsEnabled(); }

            void IFlaggable.SetFlag(bool value) { this.SetEnabled(value); }

            #endregion Accessors

            #region Matching

            /// <summary>
            /// All accepts every position. Otherwise a single tag whose name is listed is enough,
            /// compared with case-sensitive string equality.
            /// </summary>
            public bool MatchesTag(PositionExt pos)
            {
                if (this.IsAll())
                    return true;

                // A position with no tags never matches unless All is set.
                foreach (var tag in pos.Tags)
                    if (this.GetItems().Contains(tag.Name))
                        return true;

                return false;
            }

            public void Overwrite(FilterSettings.TagFilterSettings source)
            {
                this._All = source._All;
                this._Enabled = source._Enabled;
                this._Items.Clear();
                this._Items.AddRange(source._Items);
            }

            #endregion Matching

            #region IEquatable Members

            /// <summary>
            /// Uses the same set comparison as the other criteria, with strings compared
            /// case-sensitively as dictionary keys.
            /// </summary>
            public bool Equals(FilterSettings.TagFilterSettings other)
            {
                if (this._All != other._All)
                    return false;

                if (this._Enabled != other._Enabled)
                    return false;

                if (this._Items.Count != other._Items.Count)
                    return false;

                var items = new Dictionary<string, string>();

                foreach (var i in this._Items)
                    items[i] = i;

                foreach (var i in other._Items)
                    if (!items.ContainsKey(i))
                        return false;

                return true;
            }

            #endregion IEquatable Members
        }

        #endregion TagFilterSettings

        #region PositionTypeFilterSettings

        /// <summary>
        /// Matches a position by the type of its instrument.
        /// </summary>
        [Serializable]
        public sealed class PositionTypeFilterSettings : IApplicable, IFlaggedList<InstrumentType>, IFlaggable, IEquatable<PositionTypeFilterSettings>, IOverwritable<PositionTypeFilterSettings>
        {
            #region Fields

            bool _All;
            bool _Enabled;
            readonly List<InstrumentType> _Items = new List<InstrumentType>();

            #endregion Fields

            #region Operations

            public void Reset()
            {
                this.SetAll(false);
                this.GetItems().Clear();
            }

            #endregion Operations

            #region Accessors

            public bool IsAll() { return this._All; }

            public void SetAll(bool value) { this._All = value; }

            public bool IsEnabled() { return this._Enabled; }

            public void SetEnabled(bool value) { this._Enabled = value; }

            public List<InstrumentType> GetItems() { return this._Items; }

            void IApplicable.Apply() { this.Reset(); }

            bool IFlaggedList<InstrumentType>.HasChanges() { return this.IsAll(); }

            void IFlaggedList<InstrumentType>.MarkChanged(bool value) { this.SetAll(value); }

            bool IFlaggable.GetFlag() { return this.IsEnabled(); }

            void IFlaggable.SetFlag(bool value) { this.SetEnabled(value); }

            #endregion Accessors

            #region IEquatable Members

            public bool Equals(FilterSettings.PositionTypeFilterSettings other)
            {
                if (this._All != other._All)
                    return false;

                if (this._Enabled != other._Enabled)
                    return false;

                if (this._Items.Count != other._Items.Count)
                    return false;

                var items = new Dictionary<InstrumentType, InstrumentType>();

                foreach (var i in this._Items)
                    items[i] = i;

                foreach (var i in other._Items)
                    if (!items.ContainsKey(i))
                        return false;

                return true;
            }

            #endregion

            #region Matching

            /// <summary>
            /// List membership is computed first and then overridden when All is set. The result is
            /// the same as checking All first.
            /// </summary>
            public bool MatchesPositionType(PositionExt pos)
            {
                var match = this.GetItems().Contains(pos.Instrument.Type);

                // The GlobalFilters type filters leave All false, so they rely only on the listed
                // type.
                if (this.IsAll())
                    match = true;
                return match;
            }

            public void Overwrite(FilterSettings.PositionTypeFilterSettings source)
            {
                this._All = source._All;
                this._Enabled = source._Enabled;
                this._Items.Clear();
                this._Items.AddRange(source._Items);
            }

            #endregion
        }

        #endregion PositionTypeFilterSettings

        #region TickerFilterSettings

        /// <summary>
        /// Matches a position by the exact ticker of its instrument.
        /// </summary>
        [Serializable]
        public sealed class TickerFilterSettings : IApplicable, IFlaggedList<string>, IFlaggable, IEquatable<TickerFilterSettings>, IOverwritable<TickerFilterSettings>
        {
            #region Fields

            bool _All;
            bool _Enabled;
            readonly List<String> _Items = new List<String>();

            #endregion

            #region Operations

            /// <summary>
            /// Writes the fields directly instead of going through SetAll and GetItems, with the
            /// same effect as the other Reset methods; Enabled stays as it is.
            /// </summary>
            public void Reset()
            {
                this._All = false;
                this._Items.Clear();
            }

            #endregion Operations

            #region Accessors

            public bool IsAll() { return this._All; }

            public void SetAll(bool value) { this._All = value; }

            public bool IsEnabled() { return this._Enabled; }

            public void SetEnabled(bool value) { this._Enabled = value; }

            public List<string> GetItems() { return this._Items; }

            void IApplicable.Apply() { this.Reset(); }

            bool IFlaggedList<string>.HasChanges() { return this.IsAll(); }

            void IFlaggedList<string>.MarkChanged(bool value) { this.SetAll(value); }

            bool IFlaggable.GetFlag() { return this.IsEnabled(); }

            void IFlaggable.SetFlag(bool value) { this.SetEnabled(value); }

            #endregion Accessors

            #region Matching

            /// <summary>
            /// All accepts everything. Otherwise the comparison is exact and case-sensitive, so
            /// "abc" does not match "ABC".
            /// </summary>
            public bool MatchesTicker(PositionExt pos)
            {
                if (this.IsAll())
                    return true;

                foreach (var ticker in this.GetItems())
                    if (ticker == pos.Instrument.Ticker)
                        return true;

                return false;
            }

            public void Overwrite(FilterSettings.TickerFilterSettings source)
            {
                this._All = source._All;
                this._Enabled = source._Enabled;
                this._Items.Clear();
                this._Items.AddRange(source._Items);
            }

            #endregion

            #region IEquatable<TickerFilterSettings>

            public bool Equals(FilterSettings.TickerFilterSettings other)
            {
                if (this._All != other._All)
                    return false;

                if (this._Enabled != other._Enabled)
                    return false;

                if (this._Items.Count != other._Items.Count)
                    return false;

                var items = new Dictionary<string, string>();

                foreach (var i in this._Items)
                    items[i] = i;

                foreach (var i in other._Items)
                    if (!items.ContainsKey(i))
                        return false;

                return true;
            }

            #endregion
        }

        #endregion TickerFilterSettings

        #region UnderlyingFilterSettings

        /// <summary>
        /// Matches a position by the underlying symbol of its instrument.
        /// </summary>
        [Serializable]
        public sealed class UnderlyingFilterSettings : IApplicable, IFlaggedList<string>, IFlaggable, IEquatable<UnderlyingFilterSettings>, IOverwritable<UnderlyingFilterSettings>
        {
            #region Fields

            bool _All;
            bool _Enabled;
            readonly List<string> _Items = new List<string>();

            #endregion Fields

            #region Operations

            public void Reset()
            {
                this._All = false;
                this._Items.Clear();
            }

            #endregion Operations

            #region Accessors

            public bool IsAll() { return this._All; }

            public void SetAll(bool value) { this._All = value; }

            public bool IsEnabled() { return this._Enabled; }

            public void SetEnabled(bool value) { this._Enabled = value; }

            public List<string> GetItems() { return this._Items; }

            void IApplicable.Apply() { this.Reset(); }

            bool IFlaggedList<string>.HasChanges() { return this.IsAll(); }

            void IFlaggedList<string>.MarkChanged(bool value) { this.SetAll(value); }

            bool IFlaggable.GetFlag() { return this.IsEnabled(); }

            void IFlaggable.SetFlag(bool value) { this.SetEnabled(value); }

            #endregion Accessors

            #region Matching

            /// <summary>
            /// Same rule as MatchesTicker, applied to UnderlyingSymbol.
            /// </summary>
            public bool MatchesUnderlying(PositionExt pos)
            {
                if (this.IsAll())
                    return true;

                foreach (var underlying in this.GetItems())
                    if (underlying == pos.Instrument.UnderlyingSymbol)
                        return true;

                return false;
            }

            public void Overwrite(FilterSettings.UnderlyingFilterSettings source)
            {
                this._All = source._All;
                this._Enabled = source._Enabled;
                this._Items.Clear();
                this._Items.AddRange(source._Items);
            }

            #endregion

            #region IEquatable Members

            public bool Equals(FilterSettings.UnderlyingFilterSettings other)
            {
                if (this._All != other._All)
                    return false;

                if (this._Enabled != other._Enabled)
                    return false;

                if (this._Items.Count != other._Items.Count)
                    return false;

                var items = new Dictionary<string, string>();

                foreach (var i in this._Items)
                    items[i] = i;

                foreach (var i in other._Items)
                    if (!items.ContainsKey(i))
                        return false;

                return true;
            }

            #endregion IEquatable Members
        }

        #endregion UnderlyingFilterSettings

        #region CurrencyFilterSettings

        /// <summary>
        /// Matches a position by the ISO currency symbol of its instrument.
        /// </summary>
        [Serializable]
        public sealed class CurrencyFilterSettings : IApplicable, IFlaggedList<string>, IFlaggable, IEquatable<CurrencyFilterSettings>, IOverwritable<CurrencyFilterSettings>
        {
            #region Fields

            bool _All;
            bool _Enabled;
            readonly List<string> _Items = new List<string>();

            #endregion Fields

            #region Operations

            public void Reset()
            {
                this._All = false;
                this._Items.Clear();
            }

            #endregion Operations

            #region Accessors

            public bool IsAll() { return this._All; }

            public void SetAll(bool value) { this._All = value; }

            public bool IsEnabled() { return this._Enabled; }

            public void SetEnabled(bool value) { this._Enabled = value; }

            public List<string> GetItems() { return this._Items; }

            void IApplicable.Apply() { this.Reset(); }

            bool IFlaggedList<string>.HasChanges() { return this.IsAll(); }

            void IFlaggedList<string>.MarkChanged(bool value) { this.SetAll(value); }

            bool IFlaggable.GetFlag() { return this.IsEnabled(); }

            void IFlaggable.SetFlag(bool value) { this.SetEnabled(value); }

            #endregion Accessors

            #region IEquatable Members

            public bool Equals(FilterSettings.CurrencyFilterSettings other)
            {
                if (this._All != other._All)
                    return false;

                if (this._Enabled != other._Enabled)
                    return false;

                if (this._Items.Count != other._Items.Count)
                    return false;

                var items = new Dictionary<string, string>();

                foreach (var i in this._Items)
                    items[i] = i;

                foreach (var i in other._Items)
                    if (!items.ContainsKey(i))
                        return false;

                return true;
            }

            #endregion IEquatable Members

            #region Matching

            /// <summary>
            /// With All unset, the result is whether the currency is listed. Otherwise the method
            /// returns All, which is true at that point.
            /// </summary>
            public bool MatchesCurrency(PositionExt pos)
            {
                if (!this.IsAll())
                    return this.GetItems().Contains(pos.Instrument.ISOCurrencySymbol);

                return this.IsAll();
            }

            public void Overwrite(FilterSettings.CurrencyFilterSettings source)
            {
                this._All = source._All;
                this._Enabled = source._Enabled;
                this._Items.Clear();
                this._Items.AddRange(source._Items);
            }

            #endregion
        }

        #endregion CurrencyFilterSettings

        #region DateFilterSettings

        /// <summary>
        /// Holds a whole-day date range that a position's StartDate must fall into. Unlike the
        /// other criteria it has no item list or All flag.
        /// </summary>
        [Serializable]
        public sealed class DateFilterSettings : IApplicable, IFlaggable, IEquatable<DateFilterSettings>, IOverwritable<DateFilterSettings>
        {
            #region Fields

            DateTime _StartDate;
            DateTime _StopDate;
            bool _Enabled;

            #endregion Fields

            #region Construction and Initialization

            /// <summary>
            /// Both dates go through the setters, so the stored range always starts at midnight of
            /// the first day and ends at 23:59:59 of the last day.
            /// </summary>
            public DateFilterSettings(DateTime startDate, DateTime stopDate)
            {
                this.SetStartDate(startDate);
                this.SetStopDate(stopDate);
            }

            /// <summary>
            /// The default range spans from DateTime.MinValue to the last second of
            /// DateTime.MaxValue's day, so every StartDate falls inside it.
            /// </summary>
            public DateFilterSettings()
            {
                this.SetStartDate(DateTime.MinValue);
                this.SetStopDate(DateTime.MaxValue);
            }

            #endregion Construction and Initialization

            #region Accessors

            public DateTime GetStartDate()
            {
                return this._StartDate;
            }

            public void SetStartDate(DateTime value)
            {
                // The time of day is dropped, and the new DateTime has an unspecified Kind.
                // Example: 5 March 14:30 becomes 5 March 00:00:00.
                this._StartDate = new DateTime(value.Year, value.Month, value.Day, 0, 0, 0);
            }

            public DateTime GetStopDate()
            {
                return this._StopDate;
            }

            public void SetStopDate(DateTime value)
            {
                // Example: 5 March 08:00 becomes 5 March 23:59:59. Times later than that whole
                // second fall outside the range.
                this._StopDate = new DateTime(value.Year, value.Month, value.Day, 23, 59, 59);
            }

            public bool IsEnabled() { return this._Enabled; }

            public void SetEnabled(bool value) { this._Enabled = value; }

            void IApplicable.Apply() { this.Reset(); }

            bool IFlaggable.GetFlag() { return this.IsEnabled(); }

            void IFlaggable.SetFlag(bool value) { this.SetEnabled(value); }

            #endregion Accessors

            #region Operations

            /// <summary>
            /// Restores the widest range but leaves Enabled as it is.
            /// </summary>
            public void Reset()
            {
                this.SetStartDate(DateTime.MinValue);
                this.SetStopDate(DateTime.MaxValue);
            }

            #endregion Operations

            #region IEquatable Members

            /// <summary>
            /// Compares Enabled and both normalized bounds. Two ranges built from different times
            /// on the same days are therefore equal.
            /// </summary>
            public bool Equals(FilterSettings.DateFilterSettings other)
            {
                if (this._Enabled != other._Enabled)
                    return false;

                if (this._StartDate != other._StartDate)
                    return false;

                if (this._StopDate != other._StopDate)
                    return false;

                return true;
            }

            #endregion IEquatable Members

            #region Matching

            /// <summary>
            /// Both ends are inclusive. Example: with the range 1 to 5 March, a StartDate of 5
            /// March 23:00 matches and 6 March 00:00 does not.
            /// </summary>
            public bool MatchesDateRange(PositionExt pos)
            {
                if (pos.StartDate >= this.GetStartDate())
                    if (pos.StartDate <= this.GetStopDate())
                        return true;

                return false;
            }

            /// <summary>
            /// Copies the stored, already normalized values directly without going through the
            /// setters.
            /// </summary>
            public void Overwrite(FilterSettings.DateFilterSettings source)
            {
                this._StartDate = source._StartDate;
                this._StopDate = source._StopDate;
                this._Enabled = source._Enabled;
            }

            #endregion
        }

        #endregion DateFilterSettings

        #region AccountIDFilterSettings

        /// <summary>
        /// Matches positions, equity records and cash transactions by account ID.
        /// </summary>
        [Serializable]
        public sealed class AccountIDFilterSettings : IApplicable, IFlaggedList<long>, IFlaggable, IEquatable<AccountIDFilterSettings>, IOverwritable<AccountIDFilterSettings>
        {
            #region Fields

            bool _All;
            bool _Enabled;
            readonly List<long> _Items = new List<long>();

            #endregion Fields

            #region Operations

            public void Reset()
            {
                this._All = false;
                this._Items.Clear();
            }

            #endregion Operations

            #region Accessors

            public bool IsAll() { return this._All; }

            public void SetAll(bool value) { this._All = value; }

            public bool IsEnabled() { return this._Enabled; }

            public void SetEnabled(bool value) { this._Enabled = value; }

            public List<long> GetItems() { return this._Items; }

            void IApplicable.Apply() { this.Reset(); }

            bool IFlaggedList<long>.HasChanges() { return this.IsAll(); }

            void IFlaggedList<long>.MarkChanged(bool value) { this.SetAll(value); }

            bool IFlaggable.GetFlag() { return this.IsEnabled(); }

            void IFlaggable.SetFlag(bool value) { this.SetEnabled(value); }

            #endregion Accessors

            #region Matching

            /// <summary>
            /// All three public overloads reduce their argument to an account ID and share the
            /// private check below.
            /// </summary>
            public bool IsMatch(PositionExt pos)
            {
                return this.IsMatch(pos.AccountID);
            }

            public bool IsMatch(IEquity equity)
            {
                return this.IsMatch(equity.AccountID);
            }

            public bool IsMatch(ICashTransaction cashTransaction)
            {
                return this.IsMatch(cashTransaction.AccountID);
            }

            /// <summary>
            /// All accepts every account. Otherwise a linear scan looks for the ID, and an empty
            /// list matches nothing.
            /// </summary>
            private bool IsMatch(long accountID)
            {
                if (this._All)
                    return true;

                foreach (var item in this.GetItems())
                    if (item == accountID)
                        return true;

                return false;
            }

            public void Overwrite(FilterSettings.AccountIDFilterSettings source)
            {
                this._All = source._All;
                this._Enabled = source._Enabled;
                this._Items.Clear();
                this._Items.AddRange(source._Items);
            }

            #endregion

            #region IEquatable<AccountIDFilterSettings>

            public bool Equals(FilterSettings.AccountIDFilterSettings other)
            {
                if (this._All != other._All)
                    return false;

                if (this._Enabled != other._Enabled)
                    return false;

                if (this._Items.Count != other._Items.Count)
                    return false;

                var items = new Dictionary<long, long>();

                foreach (var i in this._Items)
                    items[i] = i;

                foreach (var i in other._Items)
                    if (!items.ContainsKey(i))
                        return false;

                return true;
            }

            #endregion
        }

        #endregion AccountIDFilterSettings

        #region DurationFilterSettings

        /// <summary>
        /// Matches a position by how long it lasted, using a list of duration bands.
        /// </summary>
        [Serializable]
        public sealed class DurationFilterSettings : IApplicable, IFlaggedList<DurationFilterSettings.Duration>, IFlaggable, IEquatable<DurationFilterSettings>, IOverwritable<DurationFilterSettings>
        {
            #region Fields

            bool _All;
            bool _Enabled;
            readonly List<Duration> _Items = new List<Duration>();

            #endregion Fields

            #region Operations

            public void Reset()
            {
                this._All = false;
                this._Items.Clear();
            }

            #endregion Operations

            #region Accessors

            public bool IsAll() { return this._All; }

            public void SetAll(bool value) { this._All = value; }

            public bool IsEnabled() { return this._Enabled; }

            public void SetEnabled(bool value) { this._Enabled = value; }

            public List<Duration> GetItems() { return this._Items; }

            void IApplicable.Apply() { this.Reset(); }

            bool IFlaggedList<Duration>.HasChanges() { return this.IsAll(); }

            void IFlaggedList<Duration>.MarkChanged(bool value) { this.SetAll(value); }

            bool IFlaggable.GetFlag() { return this.IsEnabled(); }

            void IFlaggable.SetFlag(bool value) { this.SetEnabled(value); }

            #endregion Accessors

            #region Matching

            /// <summary>
            /// Each band is half-open, from inclusive to exclusive. Example: with a band from 1
            /// hour to 1 day, 1 hour matches and exactly 1 day does not. A position matches if any
            /// band contains its duration.
            /// </summary>
            public bool MatchesDuration(PositionExt pos)
            {
                if (this.IsAll())
                    return true;

                foreach (var duration in this.GetItems())
                    if (pos.Duration() < duration.GetTo() && pos.Duration() >= duration.GetFrom())
                        return true;

                return false;
            }

            public void Overwrite(FilterSettings.DurationFilterSettings source)
            {
                this._All = source._All;
                this._Enabled = source._Enabled;
                this._Items.Clear();
                this._Items.AddRange(source._Items);
            }

            #endregion

            #region IEquatable<DurationFilterSettings>

            public bool Equals(FilterSettings.DurationFilterSettings other)
            {
                if (this._All != other._All)
                    return false;

                if (this._Enabled != other._Enabled)
                    return false;

                if (this._Items.Count != other._Items.Count)
                    return false;

                // Duration does not implement equality, so bands are compared by their tick
                // values, with From as the key and To as the value. Two bands with the same From
                // in one list keep only the last To.
                var items = new Dictionary<long, long>();

                foreach (var i in this._Items)
                    items[i.GetFrom().Ticks] = i.GetTo().Ticks;

                foreach (var i in other._Items)
                    if (!(items.ContainsKey(i.GetFrom().Ticks) && items[i.GetFrom().Ticks] == i.GetTo().Ticks))
                        return false;

                return true;
            }
            #endregion

            #region Duration

            /// <summary>
            /// A band given as a pair of TimeSpans. It has no equality of its own, which is why
            /// DurationFilterSettings compares ticks.
            /// </summary>
            [Serializable]
            public sealed class Duration
            {
                private TimeSpan __Start;
                private TimeSpan __Stop;

                public TimeSpan GetFrom()
                {
                    return this.__Start;
                }

                public void SetFrom(TimeSpan value)
                {
                    this.__Start = value;
                }

                public TimeSpan GetTo()
                {
                    return this.__Stop;
                }

                public void SetTo(TimeSpan value)
                {
                    this.__Stop = value;
                }
            }

            #endregion Duration
        }

        #endregion DurationFilterSettings

        #region PortfolioFilterSettings

        /// <summary>
        /// Matches by virtual account (portfolio) ID. Positions are matched through a cached table
        /// of the portfolio's open trade IDs, while equity records and cash transactions are
        /// matched by account ID directly.
        /// </summary>
        [Serializable]
        public sealed class PortfolioFilterSettings : IApplicable, IFlaggedList<long>, IFlaggable, IEquatable<PortfolioFilterSettings>, IOverwritable<PortfolioFilterSettings>
        {
            #region Fields

            bool _All;
            bool _Enabled;
            readonly List<long> _Items = new List<long>();

            /// <summary>
            /// Caching the relation of position && portfolio ( for performance issues )
            /// </summary>
            [NonSerialized]
            Dictionary<long, IVirtualAccount_X_Positions> _AccountMapping;
            /// <summary>
            /// The ID the cached table belongs to. It is serialized while the table itself is not,
            /// so after deserialization the null table forces a reload anyway.
            /// </summary>
            long _CachedAccountId;

            #endregion Fields

            #region Operations

            /// <summary>
            /// Also drops the cached table, so the next position match reloads it for the current
            /// first item.
            /// </summary>
            public void Reset()
            {
                this._All = false;
                this._Items.Clear();
                this._AccountMapping = null;
            }

            #endregion Operations

            #region Accessors

            public bool IsAll() { return this._All; }

            public void SetAll(bool value) { this._All = value; }

            public bool IsEnabled() { return this._Enabled; }

            public void SetEnabled(bool value) { this._Enabled = value; }

            public List<long> GetItems() { return this._Items; }

            void IApplicable.Apply() { this.Reset(); }

            bool IFlaggedList<long>.HasChanges() { return this.IsAll(); }

            void IFlaggedList<long>.MarkChanged(bool value) { this.SetAll(value); }

            bool IFlaggable.GetFlag() { return this.IsEnabled(); }

            void IFlaggable.SetFlag(bool value) { this.SetEnabled(value); }

            #endregion Accessors

            #region Matching

            /// <summary>
            /// Only the first listed portfolio ID is used for positions. A position matches when
            /// its open trade ID is in that portfolio's loaded records.
            /// </summary>
            public bool IsMatch(PositionExt pos)
            {
                if (this.IsAll())
                    return true;

                if (!this.GetItems().Any())
                    return false;

                // The table is reloaded when it is missing or when the first listed ID has changed
                // since the last load. Example: changing the items from {5} to {9} forces a reload
                // for 9 on the next call.
                if (this._AccountMapping == null || this._CachedAccountId != this.GetItems()[0])
                {
                    // ToDictionary requires each open trade ID to appear only once among the
                    // loaded records.
                    this._AccountMapping = AppState.requestService<IAccountDatabaseService>()
                        .LoadByAccountID(this.GetItems()[0])
                        .ToDictionary(a => a.OpenTradeID);

                    this._CachedAccountId = this.GetItems()[0];
                }

                return this._AccountMapping.ContainsKey(pos.OpenTradeID);
            }

            /// <summary>
            /// Unlike the position overload, every listed ID is compared with the equity record's
            /// account ID.
            /// </summary>
            public bool IsMatch(IEquity equity)
            {
                if (this.IsAll())
                    return true;

                foreach (var item in this.GetItems())
                    if (item == equity.AccountID)
                        return true;

                return false;
            }

            public bool IsMatch(ICashTransaction cashTransaction)
            {
                if (this.IsAll())
                    return true;

                foreach (var item in this.GetItems())
                    if (item == cashTransaction.AccountID)
                        return true;

                return false;
            }

            public void Overwrite(FilterSettings.PortfolioFilterSettings source)
            {
                this._All = source._All;
                this._Enabled = source._Enabled;
                this._Items.Clear();
                this._Items.AddRange(source._Items);
            }

            /// <summary>
            /// Forces the next position match to reload the portfolio's records, for when they may
            /// have changed while the listed ID stayed the same.
            /// </summary>
            public void ClearCache()
            {
                this._AccountMapping = null;
            }

            #endregion

            #region IEquatable<FilterSettings.PortfolioFilterSettings>

            /// <summary>
            /// Compares only the flags and items; the cached table and cached ID play no part.
            /// </summary>
            public bool Equals(FilterSettings.PortfolioFilterSettings other)
            {
                if (this._All != other._All)
                    return false;

                if (this._Enabled != other._Enabled)
                    return false;

                if (this._Items.Count != other._Items.Count)
                    return false;

                var items = new Dictionary<long, long>();

                foreach (var i in this._Items)
                    items[i] = i;

                foreach (var i in other._Items)
                    if (!items.ContainsKey(i))
                        return false;

                return true;
            }

            #endregion
        }

        #endregion PortfolioFilterSettings

        #region TradingPlanFilterSettings

        /// <summary>
        /// Matches a position by the trading plan linked to its open trade.
        /// </summary>
        [Serializable]
        public sealed class TradingPlanFilterSettings : IApplicable, IFlaggedList<long>, IFlaggable, IEquatable<FilterSettings.TradingPlanFilterSettings>, IOverwritable<FilterSettings.TradingPlanFilterSettings>
        {
            #region Fields

            bool _All;
            bool _Enabled;
            readonly List<long> _Items = new List<long>();

            #endregion

            #region Operations

            public void Reset()
            {
                this._All = false;
                this._Items.Clear();
            }

            #endregion Operations

            #region Accessors

            public bool IsAll() { return this._All; }

            public void SetAll(bool value) { this._All = value; }

            public bool IsEnabled() { return this._Enabled; }

            public void SetEnabled(bool value) { this._Enabled = value; }

            public List<long> GetItems() { return this._Items; }

            void IApplicable.Apply() { this.Reset(); }

            bool IFlaggedList<long>.HasChanges() { return this.IsAll(); }

            void IFlaggedList<long>.MarkChanged(bool value) { this.SetAll(value); }

            bool IFlaggable.GetFlag() { return this.IsEnabled(); }

            void IFlaggable.SetFlag(bool value) { this.SetEnabled(value); }

            #endregion Accessors

            #region Matching

            /// <summary>
            /// Each call requests the service and looks up the plan by the position's open trade
            /// ID. The All flag is not consulted.
            /// </summary>
            public bool MatchesTradingPlan(PositionExt pos)
            {
                var plan = AppState.requestService<ITradingPlanDatabaseService>().GeTradingPlanByOpenTradeId(pos.OpenTradeID);

                // A position without a plan never matches, and with an empty list no position
                // matches.
                return plan != null && this._Items.Contains(plan.ID);
            }

            public void Overwrite(FilterSettings.TradingPlanFilterSettings source)
            {
                this._All = source._All;
                this._Enabled = source._Enabled;
                this._Items.Clear();
                this._Items.AddRange(source._Items);
            }
            #endregion

            #region IEquatable Members

            /// <summary>
            /// Uses the same set comparison of flags and item IDs as the other criteria.
            /// </summary>
            public bool Equals(FilterSettings.TradingPlanFilterSettings other)
            {
                if (this._All != other._All)
                    return false;

                if (this._Enabled != other._Enabled)
                    return false;

                if (this._Items.Count != other._Items.Count)
                    return false;

                var items = new Dictionary<long, long>();

                foreach (var i in this._Items)
                    items[i] = i;

                foreach (var i in other._Items)
                    if (!items.ContainsKey(i))
                        return false;

                return true;
            }

            #endregion IEquatable Members
        }

        #endregion TradingPlanFilterSettings
        #endregion FilterSettings
    }
}
