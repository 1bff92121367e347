/*
 * Broadcasts data-change notifications to subscribers and, for some changes, recalculates the
 * positions stored in the database in the background. Most Raise methods first call the matching
 * Before event on the caller's thread. They then pass the main event to the UI feedback service's
 * MarshallToUIThread. Order, cash transaction and equity changes also queue thread-pool work that
 * recalculates positions inside one calculation session. That work shows any exception through the
 * UI feedback service and ends by raising a full PositionsChanged, whether or not it succeeded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Autofac;
using PriraTor.Common;
using PriraTor.Extentions;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.ModelExtension;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework.ServiceModel;

namespace PriraTor.ServiceModel
{
    /// <summary>
    /// Holds no state besides the injected services and the event delegates, so every Raise method
    /// can be called from any thread.
    /// </summary>
    public class UpdateService : IUpdateService
    {
        private readonly IPositionDatabaseService positionDatabaseService;
        private readonly IAccountDatabaseService accountDatabaseService;
        private readonly IDatabaseCalculationService databaseCalculationService;
        private readonly IUIFeedbackService uiFeedbackService;
        private readonly IPositionCalculationService positionCalculationService;

        public UpdateService(IPositionDatabaseService positionDatabaseService, IAccountDatabaseService accountDatabaseService,
            IDatabaseCalculationService databaseCalculationService,
            IPositionCalculationService positionCalculationService,
            IUIFeedbackService uiFeedbackService)
        {
            this.positionDatabaseService = positionDatabaseService;
            this.accountDatabaseService = accountDatabaseService;
            this.databaseCalculationService = databaseCalculationService;
            this.positionCalculationService = positionCalculationService;
            this.uiFeedbackService = uiFeedbackService;
        }

        /// <summary>
        /// Main events, handled on the UI thread through MarshallToUIThread. Most are raised with a
        /// null sender; the single-position and multiple-position paths pass this for
        /// PositionsChanged.
        /// </summary>
        public event EventHandler<EventArgs> TradesChanged;
        public event EventHandler<EventArgs> OrdersChangedOnUI;
        public event EventHandler<EventArgs> CashTransactionsChanged;
        public event EventHandler<EventArgs> EquityChanged;
        public event EventHandler<InstrumentChangedEventArgs> InstrumentsChanged;
        public event EventHandler<PositionsChangedEventArgs> PositionsChanged;
        public event EventHandler<EventArgs> FiltersChanged;
        public event EventHandler<EventArgs> SettingsChangedOnUI;
        public event EventHandler<EventArgs> AccountsChangedOnUI;
        public event EventHandler<EventArgs> AssignedDocsChanged;

        /// <summary>
        /// Called directly on the raising thread before the matching main event is marshalled.
        /// AssignedDocsChanged has no Before counterpart.
        /// </summary>
        public event EventHandler<EventArgs> BeforeTradesChanged;
        public event EventHandler<EventArgs> BeforeOrdersChanged;
        public event EventHandler<EventArgs> BeforeCashTransactionsChanged;
        public event EventHandler<EventArgs> BeforeEquityChanged;
        public event EventHandler<EventArgs> BeforeInstrumentsChanged;
        public event EventHandler<PositionsChangedEventArgs> BeforePositionsChanged;
        public event EventHandler<EventArgs> BeforeFiltersChanged;
        public event EventHandler<EventArgs> BeforeSettingsChanged;
        public event EventHandler<EventArgs> BeforeAccountsChanged;
        /// <summary>
        /// A trade change also counts as a position change, so the positions notification is raised
        /// between BeforeTradesChanged and TradesChanged. PositionsChanged is therefore marshalled
        /// ahead of TradesChanged.
        /// </summary>
        public void RaiseTradesChanged()
        {
            FireSynchronously(BeforeTradesChanged, null);
            RaisePositionsChanged();
            Fire(TradesChanged);
        }
        /// <summary>
        /// Accounts only notify; nothing is recalculated.
        /// </summary>
        public void RaiseAccountsChanged()
        {
            FireSynchronously(BeforeAccountsChanged, null);
            Fire(AccountsChangedOnUI);
        }
        public void RaiseOrdersChanged()
        {
            RaiseOrdersChanged(true);
        }
        /// <summary>
        /// The work item is queued even when recalculatePositions is false, so PositionsChanged is
        /// still raised from its finally block. OrdersChangedOnUI is marshalled without waiting for
        /// that work, so it can be handled before positions are recalculated.
        /// </summary>
        public void RaiseOrdersChanged(bool recalculatePositions)
        {
            FireSynchronously(BeforeOrdersChanged, null);

            ThreadPool.QueueUserWorkItem(e =>
            {
                try
                {
                    if (recalculatePositions)
                    {
                        // One calculation session covers every account and position and is
                        // disposed only after the last Update.
                        using (var session = this.databaseCalculationService.StartCalculation())
                        {
                            foreach (var account in this.accountDatabaseService.GetAllNonVirtual())
                            {
                                foreach (var position in account.Positions)
                                {
                                    // For each position, stop and target are computed first, then
                                    // initial and current risk. The position is saved after all
                                    // four calculations.
                                    this.positionCalculationService.CalculateStopAndTarget(position);
                                    this.positionCalculationService.CalculateInitialRisk(position);
                                    this.positionCalculationService.CalculateCurrentRisk(position);

                                    this.positionDatabaseService.Update(position);
                                }
                            }
                        }
                    }
                }
                catch (Exception exc)
                {
                    // Exceptions are not rethrown from the pool thread; they are shown to the user
                    // and the loop stops at the failing position.
                    this.uiFeedbackService.ShowExceptionMessage(exc);
                }
                finally
                {
                    // Runs on success, on failure and when no recalculation was asked for, so
                    // subscribers always get a full refresh.
                    this.RaisePositionsChanged();
                }
            });

            Fire(OrdersChangedOnUI); //UI
        }

        public void RaiseCashTransactionsChanged()
        {
            RaiseCashTransactionsChanged(true);
        }

        /// <summary>
        /// With recalculate false, equity offsets are not recomputed and no PositionsChanged
        /// follows. CashTransactionsChanged is marshalled right away either way.
        /// </summary>
        public void RaiseCashTransactionsChanged(bool recalculate)
        {
            FireSynchronously(BeforeCashTransactionsChanged, null);
            if (recalculate)
                ThreadPool.QueueUserWorkItem(RecalculateEquity);
            Fire(CashTransactionsChanged);
        }

        /// <summary>
        /// Both the Before and the main event run inside the marshalled call here, with this as
        /// sender. Each event gets its own set holding the one ID.
        /// </summary>
        public void RaisePositionChanged(PositionChangeReason reason, long positionId)
        {
            this.uiFeedbackService.MarshallToUIThread(() =>
            {
                BeforePositionsChanged?.Invoke(this, new PositionsChangedEventArgs { Type = reason, PositionIds = new HashSet<long> { positionId } });
                PositionsChanged?.Invoke(this, new PositionsChangedEventArgs { Type = reason, PositionIds = new HashSet<long> { positionId } });
            });
        }

        /// <summary>
        /// Before handlers run on the caller's thread; only PositionsChanged is marshalled. A fresh
        /// HashSet is built for each event, which drops duplicates: IDs [5, 5, 7] arrive as {5, 7}.
        /// </summary>
        public void RaisePositionChangedMultiple(PositionChangeReason reason, long[] positionId)
        {
            if (BeforePositionsChanged != null)
                BeforePositionsChanged(this, new PositionsChangedEventArgs { Type = reason, PositionIds = new HashSet<long>(positionId) });

            this.uiFeedbackService.MarshallToUIThread(() =>
            {
                // Reads the event field once, so the null check and the call use the same
                // delegate.
                var handler = PositionsChanged;
                if (handler == null)
                {
                    return;
                }

                handler(this, new PositionsChangedEventArgs { Type = reason, PositionIds = new HashSet<long>(positionId) });
            });
        }

        public void RaisePositionsChanged()
        {
            // Type All with no IDs tells handlers to treat every position as changed.
            FireSynchronously(BeforePositionsChanged, new PositionsChangedEventArgs { Type = PositionChangeReason.All });
            Fire(PositionsChanged, new PositionsChangedEventArgs { Type = PositionChangeReason.All });
        }

        public void RaiseEquityChanged()
        {
            RaiseEquityChanged(true);
        }

        /// <summary>
        /// With recalculate true, the queued work recomputes current and initial risk, then raises
        /// PositionsChanged.
        /// </summary>
        public void RaiseEquityChanged(bool recalculate)
        {
            FireSynchronously(BeforeEquityChanged, null);
            if (recalculate)
                ThreadPool.QueueUserWorkItem(RecalculatePositions);
            Fire(EquityChanged);
        }

        /// <summary>
        /// If nobody is subscribed when this is called, nothing is marshalled. If either array is
        /// given, All is false and a missing array becomes an empty set. For example, updated [3,
        /// 3] and deleted null give UpdatedIds {3} and DeletedIds {}. If both are null, All is
        /// true.
        /// </summary>
        public void RaiseInstrumentsChanged(long[] updatedIDs = null, long[] deletedIDs = null)
        {
            if (this.InstrumentsChanged != null)
            {
                InstrumentChangedEventArgs eventArgs;
                if (updatedIDs != null || deletedIDs != null)
                {
                    var updatedIds = updatedIDs != null ? new HashSet<long>(updatedIDs.Distinct()) : new HashSet<long>();
                    var deletedIds = deletedIDs != null ? new HashSet<long>(deletedIDs.Distinct()) : new HashSet<long>();
                    eventArgs = new InstrumentChangedEventArgs { All = false, UpdatedIds = updatedIds, DeletedIds = deletedIds };
                }
                else
                {
                    eventArgs = new InstrumentChangedEventArgs { All = true };
                }

                this.uiFeedbackService.MarshallToUIThread(() =>
                {
                    // Reads the event field again when the UI thread runs this, so a subscriber
                    // removed in between is not called. If none remain, nothing is called.
                    InstrumentsChanged?.Invoke(null, eventArgs);
                });
            }
        }

        public void RaiseFilterChanged()
        {
            Fire(FiltersChanged);
        }

        public void RaiseSettingsChanged()
        {
            Fire(SettingsChangedOnUI);
        }

        public void RaiseAssignedDocChanged()
        {
            Fire(AssignedDocsChanged);
        }

        /// <summary>
        /// Sends EventArgs.Empty for the parameterless events.
        /// </summary>
        private void Fire(EventHandler<EventArgs> e)
        {
            Fire(e, EventArgs.Empty);
        }

        /// <summary>
        /// The delegate passed in is captured when Fire is called. A subscriber added before the UI
        /// thread runs the call is not included; one removed in that gap is still called.
        /// </summary>
        private void Fire<T>(EventHandler<T> e, T t)
        {
            if (e != null)
            {
                this.uiFeedbackService.MarshallToUIThread(() =>
                {
                    e(null, t);
                });
            }
        }

        /// <summary>
        /// Calls the handlers inline on the current thread and returns after they finish. The class
        /// constraint lets callers pass null arguments.
        /// </summary>
        private void FireSynchronously<T>(EventHandler<T> e, T t) where T : class
        {
            if (e != null)
                e(null, t);
        }

        /// <summary>
        /// Queued as a thread-pool callback; state is not used. Virtual accounts are filtered here
        /// with a check on each account, while the other recalculations ask the service for
        /// non-virtual accounts. Only offsets are recalculated.
        /// </summary>
        private void RecalculateEquity(object state)
        {
            try
            {
                using (var session = this.databaseCalculationService.StartCalculation())
                {
                    foreach (var account in this.accountDatabaseService.GetAll())
                    {
                        if (account.Virtual) continue;
                        foreach (var position in account.Positions)
                        {
                            this.positionCalculationService.CalculateOffsets(position);
                            this.positionDatabaseService.Update(position);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                this.uiFeedbackService.ShowExceptionMessage(exc);
            }
            finally
            {
                this.RaisePositionsChanged();
            }
        }

        /// <summary>
        /// Same session, error and finally handling as the order recalculation. Here current risk
        /// is computed before initial risk, and stop and target are left as they are.
        /// </summary>
        private void RecalculatePositions(object state)
        {
            try
            {
                using (var session = this.databaseCalculationService.StartCalculation())
                {
                    foreach (var account in this.accountDatabaseService.GetAllNonVirtual())
                    {
                        foreach (var position in account.Positions)
                        {
                            this.positionCalculationService.CalculateCurrentRisk(position);
                            this.positionCalculationService.CalculateInitialRisk(position);

                            this.positionDatabaseService.Update(position);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                this.uiFeedbackService.ShowExceptionMessage(exc);
            }
            finally
            {
                this.RaisePositionsChanged();
            }
        }
    }
}
