/*
 * Works out a trade's position size and risk for a chosen account and instrument. Each input, each
 * result and each UI flag (enabled, read-only, visible) is a property that raises PropertyChanged.
 * Setting AccountId loads the latest equity. Setting InstrumentId loads the last close and then
 * places a stop and a target one percent either side of it. Edits to share size, stop, target and
 * the max-risk inputs, and to equity or direction once an instrument loads, call ShareSizeChanged;
 * it picks a calculation by SizingMethod and then recomputes profit and risk/reward.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using PriraTor.Common;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.ModelExtension;
using PriraTor.Utils;

using StockChartXCommon;
namespace PriraTor.Calculation
{
    /// <summary>
    /// Holds the values behind a position-sizing form and keeps them consistent. The derived values
    /// are written back through the same public setters, so the bound view is notified of every
    /// recalculated figure.
    /// </summary>
    public class PositionSizer : INotifyPropertyChanged
    {
        #region Services

        /// <summary>
        /// Source of equity records per account; LoadEquity uses the last record it returns.
        /// </summary>
        private readonly IEquityDatabaseService _equityDatabaseService;
        /// <summary>
        /// Resolves _instrumentId to an instrument whose Multiplier scales every money figure.
        /// </summary>
        private readonly IInstrumentDatabaseService _instrumentDatabaseService;
        /// <summary>
        /// Supplies the last price record whose Close becomes CurrentPrice.
        /// </summary>
        private readonly IPriceHistoryDatabaseService _priceHistoryDatabaseService;

        #endregion
        
        private readonly Scope<bool> _shareSizeChange = new Scope<bool>();
        /// <summary>
        /// Re-entrancy guard for ShareSizeChanged. Calculations run inside a scope created with
        /// true, and ShareSizeChanged returns at once while Current is set. The setters it writes,
        /// such as ShareSize and MaxRiskPercent, therefore cannot start a nested recalculation.
        /// </summary>
        private readonly Scope<bool> _onUserPropertyChanged = new Scope<bool>();
        
        private long _accountId;
        private bool _instrumentsEnabled;
        private long _instrumentId;
        private bool _hasCurrentPrice;
        private PositionSizerTypes _sizingMethod;
        private bool _sizingMethodEnabled;
        private decimal _shareSize;
        /// <summary>
        /// The read-only flags start true, so stop, target, size and risk fields stay locked until
        /// SetSizingMethod opens them for a known direction and method.
        /// </summary>
        private bool _shareSizeReadOnly = true;
        private decimal _totalEquity;
        private bool _totalEquityEnabled;
        private decimal _currentPrice;
        private PositionDirection _direction = PositionDirection.Undefined;
        private bool _directionEnabled;
        private decimal _stop;
        private bool _stopReadOnly = true;
        private decimal _target;
        private bool _targetReadOnly = true;
        private decimal _profit;
        private decimal _currentRisk;
        private bool _currentRiskReadOnly = true;
        private decimal _currentRiskPercent;
        private bool _currentRiskPercentReadOnly = true;
        private decimal _maxRisk;
        private bool _maxRiskVisible = true;
        private bool _maxRiskReadOnly = true;
        private decimal _maxRiskPercent;
        private bool _maxRiskPercentReadOnly = true;
        private decimal _riskReward;

        #region Constructor

        /// <summary>
        /// The services are only stored here; no data loads until AccountId or InstrumentId is set.
        /// </summary>
        public PositionSizer(IEquityDatabaseService equityDatabaseService, IPriceHistoryDatabaseService priceHistoryDatabaseService, IInstrumentDatabaseService instrumentDatabaseService)
        {
            _equityDatabaseService = equityDatabaseService;
            _instrumentDatabaseService = instrumentDatabaseService;
            _priceHistoryDatabaseService = priceHistoryDatabaseService;
        }

        #endregion

        #region Properties

        #region Account ID

        public long AccountId
        {
            get { return _accountId; }
            // The two follow-up steps do not depend on ChangeAndNotify's result, so assigning the
            // same account again still reloads equity.
            set
            {
                PropertyChangedHelper.ChangeAndNotify(PropertyChanged, ref _accountId, value, () => AccountId);
                InstrumentsEnabled = true;
                LoadEquity();
            }
        }

        #endregion
        
        #region Instrument

        public InstrumentExt Instrument
        {
            // No copy is kept here: each read asks the instrument service again for the current
            // _instrumentId. Null checks such as the one in TotalEquity's setter each cost a
            // lookup.
            get { return _instrumentDatabaseService.Load(_instrumentId); }
        }

        #endregion
        
        #region Instrument Enabled

        public bool InstrumentsEnabled
        {
            get { return _instrumentsEnabled; }
            set { PropertyChangedHelper.ChangeAndNotify(PropertyChanged, ref _instrumentsEnabled, value, () => InstrumentsEnabled); }
        }

        #endregion
        
        #region Instrument ID

        public long InstrumentId
        {
            get { return _instrumentId; }
            set
            {
                // Only a different id triggers the reload, so reselecting the same instrument
                // keeps the user's stop and target.
                if (_instrumentId != value)
                {
                    _instrumentId = value;
                    SizingMethodEnabled = true;
                    DirectionEnabled = true;

                    // The flag is cleared before loading, so it ends true only if LoadLastPrice
                    // finds a close for the new instrument.
                    HasCurrentPrice = false;
                    LoadLastPrice();
                    // Must follow LoadLastPrice, because the stop and target are derived from the
                    // freshly loaded CurrentPrice.
                    SetStopTarget();

                    // The id is announced only after the price, stop and target are in place, so
                    // listeners see consistent values.
                    PropertyChangedHelper.Notify(PropertyChanged, () => InstrumentId);
                }
            }
        }

        #endregion
        
        #region Has Current Price

        public bool HasCurrentPrice
        {
            get { return _hasCurrentPrice; }
            set { _hasCurrentPrice = value; }
        }

        #endregion
        
        #region Sizing Method

        public PositionSizerTypes SizingMethod
        {
            get { return _sizingMethod; }
            set
            {
                // The UI locks are re-derived only when the method actually changes; no sizes are
                // recomputed here.
                if (PropertyChangedHelper.ChangeAndNotify(PropertyChanged, ref _sizingMethod, value, () => SizingMethod))
                {
                    SetSizingMethod();
                }
            }
        }
        
        #endregion

        #region Sizing Method Enabled

        public bool SizingMethodEnabled
        {
            get { return _sizingMethodEnabled; }
            set { PropertyChangedHelper.ChangeAndNotify(PropertyChanged, ref _sizingMethodEnabled, value, () => SizingMethodEnabled); }
        }

        #endregion
        
        #region Share Size

        public decimal ShareSize
        {
            get { return _shareSize; }
            set
            {
                // Under FixedSize, a user edit recomputes risk from the new size. Under the other
                // methods the size is itself computed, and its write lands inside the guard scope,
                // so ShareSizeChanged does nothing.
                if (PropertyChangedHelper.ChangeAndNotify(PropertyChanged, ref _shareSize, value, () => ShareSize))
                {
                    ShareSizeChanged();
                }
            }
        }

        #endregion
        
        #region Share Size Read Only

        public bool ShareSizeReadOnly
        {
            get { return _shareSizeReadOnly; }
            set { PropertyChangedHelper.ChangeAndNotify(PropertyChanged, ref _shareSizeReadOnly, value, () => ShareSizeReadOnly); }
        }
        
        #endregion
        
        #region Total Equity

        public decimal TotalEquity
        {
            get { return _totalEquity; }
            set
            {
                // A ChangeAndNotify result of false skips the Instrument lookup entirely; with no
                // instrument there is no Multiplier to size with.
                if (PropertyChangedHelper.ChangeAndNotify(PropertyChanged, ref _totalEquity, value, () => TotalEquity) && Instrument != null)
                {
                    ShareSizeChanged();
                }
            }
        }

        #endregion
        
        #region Total Equity Enabled

        public bool TotalEquityEnabled
        {
            get { return _totalEquityEnabled; }
            set { PropertyChangedHelper.ChangeAndNotify(PropertyChanged, ref _totalEquityEnabled, value, () => TotalEquityEnabled); }
        }

        #endregion
        
        #region Current Price

        public decimal CurrentPrice
        {
            get { return _currentPrice; }
            set { PropertyChangedHelper.ChangeAndNotify(PropertyChanged, ref _currentPrice, value, () => CurrentPrice); }
        }

        #endregion

        #region Direction

        public PositionDirection Direction
        {
            get { return _direction; }
            set
            {
                // The order matters: stop and target are repositioned for the new side first, then
                // the field locks, so the recalculation below uses the new levels.
                if (PropertyChangedHelper.ChangeAndNotify(PropertyChanged, ref _direction, value, () => Direction))
                {
                    SetStopTarget();
                    SetSizingMethod();
                    // Sizes are then recomputed for the new side, once an instrument is chosen.
                    if (Instrument != null)
                    {
                        ShareSizeChanged();
                    }
                }
            }
        }

        #endregion

        #region Direction Enabled

        public bool DirectionEnabled
        {
            get { return _directionEnabled; }
            set { PropertyChangedHelper.ChangeAndNotify(PropertyChanged, ref _directionEnabled, value, () => DirectionEnabled); }
        }

        #endregion
        
        #region Stop

        public decimal Stop
        {
            get { return _stop; }
            set
            {
                // Stop is the reference for risk per unit (CurrentPrice minus Stop), so any edit
                // reruns the active sizing calculation.
                if (PropertyChangedHelper.ChangeAndNotify(PropertyChanged, ref _stop, value, () => Stop))
                {
                    ShareSizeChanged();
                }
            }
        }

        #endregion

        #region Stop Read Only

        public bool StopReadOnly
        {
            get { return _stopReadOnly; }
            set { PropertyChangedHelper.ChangeAndNotify(PropertyChanged, ref _stopReadOnly, value, () => StopReadOnly); }
        }

        #endregion

        #region Target

        public decimal Target
        {
            get { return _target; }
            set
            {
                // Target feeds only Profit and RiskReward, but the full calculation is rerun
                // through ShareSizeChanged.
                if (PropertyChangedHelper.ChangeAndNotify(PropertyChanged, ref _target, value, () => Target))
                {
                    ShareSizeChanged();
                }
            }
        }

        #endregion
        
        #region Target Read Only

        public bool TargetReadOnly
        {
            get { return _targetReadOnly; }
            set { PropertyChangedHelper.ChangeAndNotify(PropertyChanged, ref _targetReadOnly, value, () => TargetReadOnly); }
        }

        #endregion

        #region Profit

        public decimal Profit
        {
            get { return _profit; }
            set { PropertyChangedHelper.ChangeAndNotify(PropertyChanged, ref _profit, value, () => Profit); }
        }

        #endregion

        #region Current Risk

        public decimal CurrentRisk
        {
            get { return _currentRisk; }
            set { PropertyChangedHelper.ChangeAndNotify(PropertyChanged, ref _currentRisk, value, () => CurrentRisk); }
        }

        #endregion

        #region Current Risk Read Only

        public bool CurrentRiskReadOnly
        {
            get { return _currentRiskReadOnly; }
            set { PropertyChangedHelper.ChangeAndNotify(PropertyChanged, ref _currentRiskReadOnly, value, () => CurrentRiskReadOnly); }
        }
        
        #endregion

        #region Current Risk Percent

        public decimal CurrentRiskPercent
        {
            get { return _currentRiskPercent; }
            set { PropertyChangedHelper.ChangeAndNotify(PropertyChanged, ref _currentRiskPercent, value, () => CurrentRiskPercent); }
        }

        #endregion

        #region Current Risk Percent Read Only

        public bool CurrentRiskPercentReadOnly
        {
            get { return _currentRiskPercentReadOnly; }
            set { PropertyChangedHelper.ChangeAndNotify(PropertyChanged, ref _currentRiskPercentReadOnly, value, () => CurrentRiskPercentReadOnly); }
        }

        #endregion

        #region Max Risk

        public decimal MaxRisk
        {
            get { return _maxRisk; }
            set
            {
                // Only meaningful under FixedAmount; under PercentRisk this setter is reached from
                // inside the guard scope, so no second pass runs.
                if (PropertyChangedHelper.ChangeAndNotify(PropertyChanged, ref _maxRisk, value, () => MaxRisk))
                {
                    ShareSizeChanged();
                }
            }
        }

        #endregion
        
        
        #region Max Risk Visible

        public bool MaxRiskVisible
        {
            get { return _maxRiskVisible; }
            set { PropertyChangedHelper.ChangeAndNotify(PropertyChanged, ref _maxRiskVisible, value, () => MaxRiskVisible); }
        }

        #endregion

        #region Max Risk Read Only

        public bool MaxRiskReadOnly
        {
            get { return _maxRiskReadOnly; }
            set { PropertyChangedHelper.ChangeAndNotify(PropertyChanged, ref _maxRiskReadOnly, value, () => MaxRiskReadOnly); }
        }

        #endregion

        #region Max Risk Percent

        public decimal MaxRiskPercent
        {
            get { return _maxRiskPercent; }
            set
            {
                // Under FixedAmount this value is written as a result, inside the guard, so it
                // does not start another calculation.
                if (PropertyChangedHelper.ChangeAndNotify(PropertyChanged, ref _maxRiskPercent, value, () => MaxRiskPercent))
                {
                    ShareSizeChanged();
                }
            }
        }

        #endregion

        #region Max Risk Percent Read Only

        public bool MaxRiskPercentReadOnly
        {
            get { return _maxRiskPercentReadOnly; }
            set { PropertyChangedHelper.ChangeAndNotify(PropertyChanged, ref _maxRiskPercentReadOnly, value, () => MaxRiskPercentReadOnly); }
        }

        #endregion

        #region Risk Reward

        public decimal RiskReward
        {
            get { return _riskReward; }
            set { PropertyChangedHelper.ChangeAndNotify(PropertyChanged, ref _riskReward, value, () => RiskReward); }
        }
        
        #endregion

        #endregion
        
        #region Event Handlers

        /// <summary>
        /// Dispatches on SizingMethod. FixedSize turns the entered size into risk. FixedAmount
        /// turns the money risk into a percent and then a size. PercentRisk turns the percent into
        /// money risk and then a size. A method not listed skips the sizing step. Risk/reward is
        /// recomputed afterwards either way.
        /// </summary>
        private void ShareSizeChanged()
        {
            if (_onUserPropertyChanged.Current)
            {
                return;
            }

            using (_onUserPropertyChanged.CreateNewScope(true))
            {
                switch (SizingMethod)
                {
                    case PositionSizerTypes.FixedSize:
                        CalculateRiskFromSize();
                        break;

                    case PositionSizerTypes.FixedAmount:
                        CalculateMaxRiskPercentFromMaxRisk();
                        break;

                    case PositionSizerTypes.PercentRisk:
                        CalculateMaxRiskFromMaxRiskPercent();
                        break;
                }

                CalculateRiskReward();
            }
        }
        
        #endregion

        #region Sizing Method

        private void SetSizingMethod()
        {
            // Stop and target are unlocked once a direction is known and are not locked again
            // here.
            if (Direction != PositionDirection.Undefined)
            {
                StopReadOnly = false;
                TargetReadOnly = false;
            }

            switch (SizingMethod)
            {
                case PositionSizerTypes.FixedSize:
                    // In FixedSize the user enters the size, but only after a direction gives the
                    // risk sign. MaxRisk is hidden because risk is an output here.
                    ShareSizeReadOnly = (Direction == PositionDirection.Undefined);
                    MaxRiskVisible = false;
                    CurrentRiskReadOnly = true;
                    CurrentRiskPercentReadOnly = true;
                    break;

                // In FixedAmount the user enters MaxRisk; the percent, size and current risk are
                // outputs.
                case PositionSizerTypes.FixedAmount:
                    MaxRiskVisible = true;
                    ShareSizeReadOnly = true;
                    CurrentRiskReadOnly = true;
                    CurrentRiskPercentReadOnly = true;
                    MaxRiskReadOnly = false;
                    MaxRiskPercentReadOnly = true;
                    break;

                // In PercentRisk the user enters MaxRiskPercent; MaxRisk becomes an output derived
                // from equity.
                case PositionSizerTypes.PercentRisk:
                    MaxRiskVisible = true;
                    MaxRiskReadOnly = true;
                    ShareSizeReadOnly = true;
                    CurrentRiskReadOnly = true;
                    CurrentRiskPercentReadOnly = true;
                    MaxRiskPercentReadOnly = false;
                    break;
            }
        }
        
        #endregion

        #region Calculation

        /// <summary>
        /// Reports whether the price lies outside the stop–target band for the current direction.
        /// With an unknown price or no direction it reports true.
        /// </summary>
        private bool IsDataNeeded()
        {
            if (CurrentPrice == 0)
            {
                return true;
            }

            if (Direction == PositionDirection.Long)
            {
                return CurrentPrice > Stop && CurrentPrice < Target;
            }
            
            if (Direction == PositionDirection.Short)
            {
                return CurrentPrice < Stop && CurrentPrice > Target;
            }

            return true;
        }
        
        private void SetStopTarget()
        {
            // A zero price means none was loaded, so the current stop and target are left alone.
            // With price 100, Long gives target 101 and stop 99; Short gives stop 101 and target
            // 99. With no direction neither branch runs.
            if (CurrentPrice != 0)
            {
                // The writes happen inside the guard, so the Stop and Target setters do not
                // trigger ShareSizeChanged halfway through, between the two assignments.
                using (_onUserPropertyChanged.CreateNewScope(true))
                {
                    if (Direction == PositionDirection.Long)
                    {
                        Target = 1.01M * CurrentPrice;
                        Stop = 0.99M * CurrentPrice;
                    }
                    
                    if (Direction == PositionDirection.Short)
                    {
                        Stop = 1.01M * CurrentPrice;
                        Target = 0.99M * CurrentPrice;
                    }
                }
            }
        }

        private void CalculateRiskFromSize()
        {
            // The sign flips for every direction other than Long, so a short with its stop above
            // the price still gives a positive risk. Example: long, price 100, stop 99, multiplier
            // 1, 50 shares gives 1 × 1 × 50 = 50.
            CurrentRisk = (CurrentPrice - Stop) * Instrument.Multiplier * ShareSize * (Direction == PositionDirection.Long ? 1 : -1);

            // Zero equity leaves CurrentRiskPercent at its previous value. Otherwise, with risk 50
            // and equity 10000, the result is 100 × 50 / 10000 = 0.5.
            if (TotalEquity != 0)
            {
                CurrentRiskPercent = (100 * CurrentRisk / TotalEquity);
            }
        }
        
        private void CalculateRiskReward()
        {
            // Profit is the absolute move to the target, so it is positive for either direction.
            // Example: price 100, target 101, multiplier 1, 50 shares gives 50.
            Profit = Math.Abs((CurrentPrice - Target) * Instrument.Multiplier * ShareSize);

            // With zero risk RiskReward keeps its previous value. Otherwise, with profit 50 and
            // risk 50, it is 1.
            if (CurrentRisk != 0)
            {
                RiskReward = Profit / CurrentRisk;
            }
        }

        private void CalculateMaxRiskPercentFromMaxRisk()
        {
            // With equity 10000 and MaxRisk 200, the percent is 2. With zero equity the percent is
            // left as it was, but the size is still computed from MaxRisk.
            if (TotalEquity != 0)
            {
                MaxRiskPercent = (100 * MaxRisk / TotalEquity);
            }
            
            CalculateSizeFromRisk();
        }
        
        private void CalculateMaxRiskFromMaxRiskPercent()
        {
            // Example: equity 10000 at 2 percent gives MaxRisk 200. This runs inside the guard
            // scope, so MaxRisk's setter does not recurse.
            MaxRisk = TotalEquity * MaxRiskPercent / 100;
            CalculateSizeFromRisk();
        }
        
        private void CalculateSizeFromRisk()
        {
            if (Instrument != null)
            {
                // The risk per unit uses the same sign rule as CalculateRiskFromSize, so a short
                // position measures Stop minus CurrentPrice.
                decimal riskPerSize = (CurrentPrice - Stop) * (Direction == PositionDirection.Long ? 1 : -1);

                if (riskPerSize != 0)
                {
                    // The size is floored to whole units so the actual risk stays within MaxRisk.
                    // With MaxRisk 200, a risk per unit of 1 and multiplier 50, floor(200 / 50) =
                    // 4, and the current risk is then recomputed from those 4.
                    ShareSize = Math.Floor(MaxRisk / (riskPerSize * Instrument.Multiplier));
                    CalculateRiskFromSize();
                }
                else
                {
                    // A stop equal to the price gives no risk per unit to divide by, so size and
                    // risk are zeroed instead.
                    ShareSize = 0;
                    CurrentRisk = 0;
                    CurrentRiskPercent = 0;
                }
            }
        }
        
        #endregion

        #region Load

        public void LoadEquity()
        {
            // Takes the last record in the order the service returns. An account with no records
            // leaves equity, and its disabled state, unchanged.
            var equity = _equityDatabaseService.GetByAccountID(_accountId).LastOrDefault();

            if (equity != null)
            {
                TotalEquity = equity.Value;
                TotalEquityEnabled = true;
            }
        }

        public void LoadLastPrice()
        {
            // A missing record or a null Close leaves both HasCurrentPrice and CurrentPrice as
            // they were.
            var ph = _priceHistoryDatabaseService.GetLastPrice(_instrumentId);

            if (ph != null)
            {
                if (ph.Close.HasValue)
                {
                    HasCurrentPrice = true;
                    CurrentPrice = ph.Close.Value;
                }
            }
        }
        
        #endregion

        /// <summary>
        /// Raised through PropertyChangedHelper by the property setters, including for values
        /// written back during calculations.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
