/*
 * Turns change notifications for trades, orders, cash, equity, instruments, positions and other
 * journal data into events, usually as a synchronous Before event on the caller's thread followed
 * by the main event marshalled to the user-interface thread through the feedback service. Order,
 * cash and equity changes can also queue a thread-pool job. That job walks every non-virtual
 * account's positions inside a calculation scope, recomputes stored values through the position
 * calculation service and writes each position back. Every such job ends, even on failure, by
 * raising a full positions notification so views reload the new data. All events are raised with a
 * null sender.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using PriraTor.Framework.DbServices;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Common.Feedback;
using PriraTor.Framework.ServiceModel;
using PriraTor.Framework.ModelExtension;

//-----PriraTor.ServiceModel----

namespace PriraTor.ServiceModel
{
  /// <summary>
  /// Holds no mutable state besides the event subscriber lists; the feedback service is used both
  /// from the caller's thread and from thread-pool threads, and the calculation and database
  /// services only from thread-pool jobs.
  /// </summary>
  public class UpdateService : IUpdateService
  {
    #region Properties

    private readonly IPositionDatabaseService _positionDatabaseService;

    private readonly IAccountDatabaseService _accountDatabaseService;

    private readonly IDatabaseCalculationService _databaseCalculationService;

    private readonly IUIFeedbackService _uiFeedbackService;

    private readonly IPositionCalculationService _positionCalculationService;

    #endregion

    #region Constructor

    public UpdateService(IPositionDatabaseService positionDatabaseService, IAccountDatabaseService accountDatabaseService, IDatabaseCalculationService databaseCalculationService, IPositionCalculationService positionCalculationService, IUIFeedbackService uiFeedbackService)
    {
      _positionDatabaseService = positionDatabaseService;
      _accountDatabaseService = accountDatabaseService;
      _databaseCalculationService = databaseCalculationService;
      _positionCalculationService = positionCalculationService;
      _uiFeedbackService = uiFeedbackService;
    }

    #endregion

    #region Events

    /// <summary>User's interface refreshing.</summary>
    public event EventHandler<EventArgs> TradesChanged;

    /// <summary>User's interface refreshing. (Before recalculating positions)</summary>
    public event EventHandler<EventArgs> OrdersChangedOnUI;

    /// <summary>User's interface refreshing.</summary>
    public event EventHandler<EventArgs> CashTransactionsChanged;

    /// <summary>User's interface refreshing. (On equity history change)</summary>
    public event EventHandler<EventArgs> EquityChanged;

    /// <summary>User's interface refreshing.</summary>
    public event EventHandler<InstrumentChangedEventArgs> InstrumentsChanged;

    /// <summary>User's interface refreshing.</summary>
    public event EventHandler<PositionsChangedEventArgs> PositionsChanged;

    /// <summary>User's interface refreshing.</summary>
    public event EventHandler<EventArgs> FiltersChanged;

    /// <summary>User's interface refreshing</summary>
    public event EventHandler<EventArgs> SettingsChangedOnUI;

    /// <summary>User's interface refreshing</summary>
    public event EventHandler<EventArgs> AccountsChangedOnUI;

    /// <summary>User's interface refreshing</summary>
    public event EventHandler<EventArgs> AssignedDocsChanged;

    /// <summary>Development purpose. (Launched when Trades modifying)</summary>
    public event EventHandler<EventArgs> BeforeTradesChanged;

    /// <summary>Development purpose. (Launched when Orders modifying)</summary>
    public event EventHandler<EventArgs> BeforeOrdersChanged;

    /// <summary>Development purpose. (Launched when CashTransactions modifying)</summary>
    public event EventHandler<EventArgs> BeforeCashTransactionsChanged;

    /// <summary>Development purpose. (Launched when Equity modifying)</summary>
    public event EventHandler<EventArgs> BeforeEquityChanged;

    /// <summary>Development purpose. (Launched when Instruments modifying)</summary>
    public event EventHandler<EventArgs> BeforeInstrumentsChanged; 
    
    /// <summary>Development purpose. (Launched when Positions modifying)</summary>
    public event EventHandler<PositionsChangedEventArgs> BeforePositionsChanged; 
    
    /// <summary>Development purpose. (Launched when Filters modifying)</summary>
    public event EventHandler<EventArgs> BeforeFiltersChanged;

    /// <summary>Development purpose. (Launched when DiarySettings modifying)</summary>
    public event EventHandler<EventArgs> BeforeSettingsChanged;

    /// <summary>Development purpose. (Launched when Accounts modifying)</summary>
    public event EventHandler<EventArgs> BeforeAccountsChanged;

    #endregion

    #region Methods

    /// <summary>Notifies the user's interface that the trades has changed.</summary>
    public void RaiseTradesChanged()
    {
      // Trades affect positions, so a full positions notification is sent between the synchronous
      // Before event and the marshalled TradesChanged; no background recalculation is queued here.
      RaiseEvent(BeforeTradesChanged, null);
      RaisePositionsChanged();
      RaiseEvent(TradesChanged);
    }

    /// <summary>Notifies the user's interface that the accounts have changed.</summary>
    public void RaiseAccountsChanged()
    {
      RaiseEvent(BeforeAccountsChanged, null);
      RaiseEvent(AccountsChangedOnUI);
    }

    /// <summary>Notifies the user's interface that the orders has changed.</summary>
    /// <remarks>Launches recalculation of positions.</remarks>
    public void RaiseOrdersChanged()
    {
      RaiseOrdersChanged(true);
    }

    /// <summary>Notifies the user's interface that the orders has changed.</summary>
    public void RaiseOrdersChanged(bool recalculatePositions)
    {
      RaiseEvent(BeforeOrdersChanged, null);
      // The flag travels as the work-item state and is tested inside ThreadFunc_RecalcRisks; with
      // false the job recalculates nothing but still raises a full positions notification from its
      // finally block. The job is queued before OrdersChangedOnUI is marshalled, so it may already
      // be running while that event is pending.
      ThreadPool.QueueUserWorkItem(ThreadFunc_RecalcRisks, recalculatePositions);
      RaiseEvent(OrdersChangedOnUI);
    }

    /// <summary>Notifies the user's interface that the cash transacionts have changed.</summary>
    /// <remarks>Launches recalculation of all positions.</remarks>
    public void RaiseCashTransactionsChanged()
    {
      RaiseCashTransactionsChanged(true);
    }

    /// <summary>Notifies the user's interface that the cash transacionts have changed.</summary>
    public void RaiseCashTransactionsChanged(bool recalculate)
    {
      RaiseEvent(BeforeCashTransactionsChanged, null);
      // Unlike the order path, false queues no job at all, so no later positions notification
      // follows.
      if(recalculate)
        ThreadPool.QueueUserWorkItem(ThreadFunc_RecalcPositions);
      RaiseEvent(CashTransactionsChanged);
    }
    
    /// <summary>Notifies the user's interface that positions were changed.</summary>
    public void RaisePositionChanged(PositionChangeReason reason, long positionId)
    {
      // Both events are marshalled together, so here even BeforePositionsChanged runs on the
      // user-interface thread; each event gets its own one-element set, so a handler changing its
      // set does not affect the other.
      _uiFeedbackService.MarshallToUIThread(() =>
      {
        BeforePositionsChanged?.Invoke(this, new PositionsChangedEventArgs()
        {
          Type = reason,
          PositionIds = new HashSet<long> {positionId}
        });
        PositionsChanged?.Invoke(this, new PositionsChangedEventArgs()
        {
          Type = reason,
          PositionIds = new HashSet<long> {positionId}
        });
      });
    }

    /// <summary>Notifies the user's interface that positions were changed.</summary>
    public void RaisePositionChangedMultiple(PositionChangeReason reason, long[] positionId)
    {
      // BeforePositionsChanged runs synchronously on the caller's thread, unlike in
      // RaisePositionChanged; only PositionsChanged is marshalled. Duplicate ids collapse in the
      // sets, e.g. {4, 4, 9} becomes {4, 9}. A null array makes the HashSet constructor throw
      // ArgumentNullException only when a handler is attached, because ?. skips building the
      // arguments otherwise.
      BeforePositionsChanged?.Invoke(this, new PositionsChangedEventArgs()
      {
        Type = reason,
        PositionIds = new HashSet<long>(positionId)
      });
      _uiFeedbackService.MarshallToUIThread(() =>
      {
        PositionsChanged?.Invoke(this, new PositionsChangedEventArgs()
        {
          Type = reason,
          PositionIds = new HashSet<long>(positionId)
        });
      });
    }

    public void RaisePositionsChanged()
    {
      // PositionChangeReason.All is sent without setting any ids, so handlers treat every position
      // as changed; the Before event runs on whatever thread calls this, which for the background
      // jobs is a thread-pool thread.
      RaiseEvent(BeforePositionsChanged, new PositionsChangedEventArgs() { Type = PositionChangeReason.All });
      RaiseEventOnUIThread(PositionsChanged, new PositionsChangedEventArgs() { Type = PositionChangeReason.All });
    }

    /// <summary>Notifies the user's interface that the equity has changed.</summary>
    public void RaiseEquityChanged()
    {
      RaiseEquityChanged(true);
    }

    /// <summary>
    /// With false only the two events are raised; with true ThreadFunc_RecalcOffsets is queued
    /// between them.
    /// </summary>
    public void RaiseEquityChanged(bool recalculate)
    {
      RaiseEvent(BeforeEquityChanged, null);
      if(recalculate)
        ThreadPool.QueueUserWorkItem(ThreadFunc_RecalcOffsets);
      RaiseEvent(EquityChanged);
    }

    /// <summary>Notifies the user's interface that instruments were changed.</summary>
    /// <param name="updatedIDs"></param>
    /// <param name="deletedIDs"></param>
    public void RaiseInstrumentsChanged(long[] updatedIDs = null, long[] deletedIDs = null)
    {
      // Nothing is built or marshalled when no handler is attached.
      if (InstrumentsChanged != null)
      {
        /* Collects ids */
        InstrumentChangedEventArgs arguments;
        // Passing either array switches to a partial update: e.g. updatedIDs {3, 3, 7} with
        // deletedIDs null gives All = false, UpdatedIds {3, 7} and an empty DeletedIds; only when
        // both are null is All = true sent without id sets.
        if (updatedIDs != null || deletedIDs != null)
        {
          HashSet<long> uIds = updatedIDs != null ? new HashSet<long>(updatedIDs.Distinct()) : new HashSet<long>();
          HashSet<long> rIds = deletedIDs != null ? new HashSet<long>(deletedIDs.Distinct()) : new HashSet<long>();
          arguments = new InstrumentChangedEventArgs { All = false, UpdatedIds = uIds, DeletedIds = rIds };
        }
        else
          arguments = new InstrumentChangedEventArgs { All = true };

        // The arguments are built on the caller's thread and captured by the lambda, which reads
        // the InstrumentsChanged field again when it runs on the user-interface thread.
        _uiFeedbackService.MarshallToUIThread(() => InstrumentsChanged?.Invoke(null, arguments));
      }
    }

    public void RaiseFilterChanged()
    {
      RaiseEvent(FiltersChanged);
    }

    public void RaiseSettingsChanged()
    {
      RaiseEvent(SettingsChangedOnUI);
    }

    public void RaiseAssignedDocChanged()
    {
      RaiseEvent(AssignedDocsChanged);
    }

    /// <summary>
    /// This one-argument overload marshals to the user-interface thread, while the two-argument
    /// generic RaiseEvent runs handlers synchronously on the calling thread; calls like
    /// RaiseEvent(BeforeTradesChanged, null) resolve to the latter with T as EventArgs, so Before
    /// events receive null arguments.
    /// </summary>
    private void RaiseEvent(EventHandler<EventArgs> e)
    {
      RaiseEventOnUIThread(e, EventArgs.Empty);
    }

    private void RaiseEventOnUIThread<T>(EventHandler<T> e, T t)
    {
      // The delegate is read when this method runs, so handlers subscribed after the call but
      // before the lambda runs on the user-interface thread are not invoked.
      if(e != null)
        _uiFeedbackService.MarshallToUIThread(()=> e(null, t));
    }

    private void RaiseEvent<T>(EventHandler<T> e, T t) where T : class
    {
      if (e != null) e(null, t);
    }

    /// <summary>Recalculates values and updates position variable columns: RF, RT, Cost, Pof, Mae, Mfe, Duration etc. positions.</summary>
    private void ThreadFunc_RecalcPositions(object sender)
    {
      // Exceptions are caught and shown because an unhandled exception on a thread-pool thread
      // ends the process; the finally block sends the positions notification whether or not the
      // loop finished.
      try
      {
        // The scope returned by StartCalculation is disposed when the loop ends or throws.
        using (_databaseCalculationService.StartCalculation())
        {
          // This job reads all accounts and skips virtual ones itself, while the other two jobs
          // ask for non-virtual accounts directly; each position's offsets are calculated and then
          // saved one at a time.
          foreach (AccountExt a in _accountDatabaseService.GetAll())
            if (!a.Virtual)
              foreach (PositionExt position in a.Positions)
              {
                _positionCalculationService.CalculateOffsets(position);
                _positionDatabaseService.Update(position);
              }
        }
      }
      catch (Exception e)
      {
        _uiFeedbackService.ShowExceptionMessage(e);
      }
      finally
      {
        RaisePositionsChanged();
      }
    }

    private void ThreadFunc_RecalcOffsets(object state)
    {
      try
      {
        using (_databaseCalculationService.StartCalculation())
        {
          // For each position, current risk is calculated before initial risk, then the position
          // is saved.
          AccountExt[] accounts = _accountDatabaseService.GetAllNonVirtual();
          for (int i = 0; i < accounts.Length; i++)
            foreach (PositionExt position in accounts[i].Positions)
            {
                _positionCalculationService.CalculateCurrentRisk(position);
                _positionCalculationService.CalculateInitialRisk(position);
                _positionDatabaseService.Update(position);
            }
        }
      }
      catch (Exception e)
      {
        _uiFeedbackService.ShowExceptionMessage(e);
      }
      finally
      {
        RaisePositionsChanged();
      }
    }

    /// <summary>Recalculates values and updates position variable columns: RCN, RPN, RDN, P%N etc.</summary>
    private void ThreadFunc_RecalcRisks(object sender)
    {
      try
      {
        // The pattern test also handles a state that is not a boxed bool; such a state, or false,
        // skips straight to the finally block.
        if(sender is bool b && b)
        {
          using (_databaseCalculationService.StartCalculation())
          {
            foreach (AccountExt a in _accountDatabaseService.GetAllNonVirtual())
              foreach (PositionExt position in a.Positions)
              {
                // Stop and target are calculated before both risks, and the position is saved only
                // after all three calculations.
                _positionCalculationService.CalculateStopAndTarget(position);
                _positionCalculationService.CalculateInitialRisk(position);
                _positionCalculationService.CalculateCurrentRisk(position);
                _positionDatabaseService.Update(position);
              }
          }
        }
      }
      catch (Exception e)
      {
        _uiFeedbackService.ShowExceptionMessage(e);
      }
      finally
      {
        RaisePositionsChanged();
      }
    }
    #endregion
  }
}
