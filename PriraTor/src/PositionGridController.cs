/*
 * Connects a DevExpress position grid, an optional nested order grid and a popup menu to the
 * position, order, account and strategy services. The constructor subscribes grid handlers and
 * builds the fixed menu items once. Each time the menu opens, BeforePopup decides from the current
 * selection which items to show and rebuilds the strategy and virtual-portfolio submenus. Clicks
 * then run strategy, split, rollover, MAE/MFE or virtual-portfolio work, much of it on background
 * threads, and most end by raising notifications through the update service. BeforePopup leaves
 * state that later clicks read: the underlying positions and adjustable row used by the adjust
 * item, and the spin editor's Tag that carries the free-entry request.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using PriraTor.Common;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework.Calculation;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.ModelExtension;
using PriraTor.Framework.PositionAssignment;
using PriraTor.Framework.ServiceModel;
using PriraTor.Framework.StrategyRecognition;
using PriraTor.ServiceModel;
using PriraTor.StrategyRecognition;
using PriraTor.View;

/// <summary>
/// Holds no grid data of its own; rows are read from the grid views on demand and cast to
/// IPositionView or OrderView.
/// </summary>
public sealed class PositionGridController
{
    /// <summary>
    /// Set while the order grid's ShowingEditor writes the shared date editor's limits and cleared
    /// again there and in ShownEditor; while it is true, ShowingEditor returns early.
    /// </summary>
    private bool _switcher;
    
    private readonly GridView _gridViewOrder;
    private readonly GridView _gridViewPosition;
    
    private readonly RepositoryItemDateEdit _repositoryItemDateEdit;
    /// <summary>
    /// Filled by BeforePopup when a single future-spread row is selected, and handed to
    /// OptionsAdjustmentForm by the adjust click, so it holds whatever the last such popup found.
    /// </summary>
    private PositionExt[] _allUnderlyingPositions;
    
    private readonly IStrategyAssigner _strategyAssigner;
    private readonly IPositionAssignmentService _positionAssignmentService;
    private readonly IPositionCalculationService _positionCalculationService;
    private readonly IPositionDatabaseService _positionDatabaseService;
    private readonly IMaeMfeCalculator _maeMfeCalculator;
    private readonly IOrderDatabaseService _orderDatabaseService;
    private readonly IAccountDatabaseService _accountDatabaseService;
    private readonly ISplitEventDatabaseService _splitEventDatabaseService;
    private readonly IUpdateService _updateService;

    private Dictionary<long, AccountExt> _cachedAccounts = new Dictionary<long, AccountExt>();
    /// <summary>
    /// The row the adjust item acts on; BeforePopup sets it only when underlying positions were
    /// found for a future-spread row.
    /// </summary>
    private IPositionView _adjustablePosition;
    private readonly PopupMenu _contextMenu;
    private BarButtonItem _barButtonItemFuturesRollOver;
    private BarButtonItem _barButtonItemDestroySpecialPosition;
    private BarButtonItem _barButtonItemAdjustStrategy;
    private BarButtonItem _barButtonItemUnassignStrategy;
    private BarButtonItem _barButtonItemRecalculateMaeMfe;
    private BarSubItem _barButtonItemAssignStrategy;
    private BarSubItem barSubItemAssingToPortfolio;
    private RepositoryItemSpinEdit _spinPortfolioPercentage;
    /// <summary>
    /// True after the position grid refused an edit of SpreadType or Ticker, and cleared by the
    /// next CellValueChanged.
    /// </summary>
    private bool _cellEditPending;
    /// <summary>
    /// TaskScheduler.FromCurrentSynchronizationContext throws when the constructing thread has no
    /// synchronization context, so the controller must be created on a thread that has one, such as
    /// the WinForms UI thread.
    /// </summary>
    private TaskScheduler _scheduler = TaskScheduler.FromCurrentSynchronizationContext();

    public PositionGridController(GridView positionGridView, GridView orderGridView, RepositoryItemDateEdit repoDateEdit, PopupMenu contextMenu,
        IStrategyAssigner strategyAssigner, IPositionAssignmentService positionAssignmentService, 
        IPositionCalculationService positionCalculationService, IMaeMfeCalculator maeMfeCalculator,
        IPositionDatabaseService positionDatabaseService, IOrderDatabaseService orderDatabaseService,
        IAccountDatabaseService accountDatabaseService,
        ISplitEventDatabaseService splitEventDatabaseService,
        IUpdateService updateService)
    {
        _strategyAssigner = strategyAssigner;
        _positionCalculationService = positionCalculationService;
        _positionAssignmentService = positionAssignmentService;
        _orderDatabaseService = orderDatabaseService;
        _accountDatabaseService = accountDatabaseService;
        _splitEventDatabaseService = splitEventDatabaseService;
        this._gridViewPosition = positionGridView;
        // Several menu actions read all selected rows, so the position grid allows selecting
        // multiple whole rows.
        this._gridViewPosition.OptionsSelection.MultiSelect = true;
        this._gridViewPosition.OptionsSelection.MultiSelectMode = GridMultiSelectMode.RowSelect;
        this._maeMfeCalculator = maeMfeCalculator;
        this._positionDatabaseService = positionDatabaseService;
        
        _contextMenu = contextMenu;
        _updateService = updateService;

        _repositoryItemDateEdit = repoDateEdit;
        // The order grid is optional; without it no order handlers are attached and
        // ReplaceOrderGridHandlers skips that part.
        if (orderGridView != null)
        {
            _gridViewOrder = orderGridView;
            _gridViewOrder.InitNewRow += _gridViewOrder_InitNewRow;
            _gridViewOrder.ShowingEditor += _gridViewOrder_ShowingEditor;
            _gridViewOrder.ValidateRow += _gridViewOrder_ValidateRow;
            _gridViewOrder.ShownEditor += _gridViewOrder_ShownEditor;
            _gridViewOrder.KeyDown += _gridViewOrder_KeyDown;
        }
        if (contextMenu != null)
        {
            _contextMenu.BeforePopup += contextMenuPosition_BeforePopup;
        }

        // Menu items are created once here; BeforePopup only toggles their visibility and rebuilds
        // submenu contents.
        CreateContextMenu();

        _gridViewPosition.ShowingEditor += _gridViewPosition_ShowingEditor;
        _gridViewPosition.CellValueChanged += _gridViewPosition_CellValueChanged;
    }

	/// <summary>
	/// Lets callers see that a SpreadType or Ticker edit was refused and no cell value has changed
	/// since.
	/// </summary>
	public bool IsCellEditPending()
	{
	    return this._cellEditPending;
	}

	private void ChangeEditMode(bool value)
	{
	    this._cellEditPending = value;
	}

	private void _gridViewPosition_CellValueChanged(object sender, CellValueChangedEventArgs e)
	{
	    // The position is taken from the first selected row rather than from the event's row
	    // handle.
	    var selectedRowHandles = this._gridViewPosition.GetSelectedRows();

	    IPositionView position = null;
	    if (selectedRowHandles.Length > 0)
	    {
	        position = this._gridViewPosition.GetRow(selectedRowHandles[0]) as IPositionView;
	    }

	    if (position != null)
	    {
	        // A Ticker change is reported as an instrument change for that position's instrument;
	        // a SpreadType change is reported as a StrategyModified change of that position.
	        if (e.Column.FieldName == "Ticker")
	        {
	            this._updateService.RaiseInstrumentsChanged(new [] { position.Instrument.ID}, null);
	        }
            if (e.Column.FieldName == "SpreadType")
            {
                this._updateService.RaisePositionChanged(PositionChangeReason.StrategyModified, position.Position.ID);
            }
	    }


	    // Any cell value change, in any column and even with no selected position, clears the
	    // pending flag.
	    this.ChangeEditMode(false);
	}

	private void _gridViewPosition_ShowingEditor(object sender, CancelEventArgs e)
	{
	    var currentView = sender as GridView;

	    var selectedRowHandles = this._gridViewPosition.GetSelectedRows();

	    // With no selected rows the handler returns without touching e.Cancel, so the grid's own
	    // decision stands.
	    if (selectedRowHandles.Length == 0)
	    {
	        return;
	    }

	    // Only the SpreadType and Ticker columns are gated; every other column is left to the
	    // grid.
	    if (currentView.FocusedColumn.FieldName == "SpreadType" || currentView.FocusedColumn.FieldName == "Ticker")
	    {
	        var position = currentView.GetRow(currentView.FocusedRowHandle) as IPositionView;

	        // Those two columns are editable only on future-spread rows; on any other row the
	        // editor is cancelled and the pending flag is set.
	        if (position != null && position.Position.Instrument.Type == InstrumentType.FutureSpread)
	        {
	            e.Cancel = false;
	            return;
	        }

	        e.Cancel = true;
	        this.ChangeEditMode(true);
	    }
	}

	/// <summary>
	/// Only the rollover item is linked through ItemLinks.Add; the others are linked through
	/// LinksPersistInfo with the beginGroup flag set, so each starts a new group. Every item is
	/// hidden or shown later by BeforePopup.
	/// </summary>
	public void CreateContextMenu()
    {
        this._barButtonItemFuturesRollOver = new BarButtonItem();

        this._barButtonItemFuturesRollOver.Caption = StringResources.GetGeFuturesRollover();
        this._barButtonItemFuturesRollOver.Id = 100;
        this._barButtonItemFuturesRollOver.Name = "barButtonItemFuturesRollOver";
        this._barButtonItemFuturesRollOver.ItemClick += barButtonItemFuturesRollOver_ItemClick;
        this._contextMenu.ItemLinks.Add(this._barButtonItemFuturesRollOver);
        this._contextMenu.Manager.Items.Add(this._barButtonItemFuturesRollOver);

        this._barButtonItemAdjustStrategy = new BarButtonItem();
        this._barButtonItemAdjustStrategy.Caption = StringResources.GetGeAdjust();
        this._barButtonItemAdjustStrategy.Id = 19999;
        this._barButtonItemAdjustStrategy.Name = "barButtonItemAdjustStrategy";
        this._barButtonItemAdjustStrategy.ItemClick += barButtonItemAdjustStrategy_ItemClick;

        this._barButtonItemDestroySpecialPosition = new BarButtonItem();
        this._barButtonItemDestroySpecialPosition.Caption = StringResources.GetGeDestroySpecialPosition();
        this._barButtonItemDestroySpecialPosition.Id = 20000;
        this._barButtonItemDestroySpecialPosition.Name = "barButtonItemDestroySpecialPosition";
        this._barButtonItemDestroySpecialPosition.ItemClick += barButtonItemDestroySpecialPosition_ItemClick;

        _barButtonItemUnassignStrategy = new BarButtonItem();
        _barButtonItemUnassignStrategy.Caption = StringResources.GetGeBrakeUpStrategy();
        _barButtonItemUnassignStrategy.Id = 20002;
        _barButtonItemUnassignStrategy.Name = "barButtonItemUnassignStrategy";
        _barButtonItemUnassignStrategy.ItemClick += barButtonItemUnassignStrategy_ItemClick;

        _barButtonItemAssignStrategy = new BarSubItem();
        _barButtonItemAssignStrategy.Caption = StringResources.GetGeAssignstrategy();
        _barButtonItemAssignStrategy.Id = 20001;
        _barButtonItemAssignStrategy.Name = "barButtonItemAssignStrategy";

        this.barSubItemAssingToPortfolio = new BarSubItem();
        this.barSubItemAssingToPortfolio.Caption = StringResources.GetGeAssignToPortfolio();
        this.barSubItemAssingToPortfolio.Id = 20003;
        this.barSubItemAssingToPortfolio.Name = "barSubItemAssingToPortfolio";

        // The spin editor is shared by every account's free-entry item; its value is a percent up
        // to 100, which the change handler divides by 100.
        this._spinPortfolioPercentage = new RepositoryItemSpinEdit();
        this._spinPortfolioPercentage.AutoHeight = false;
        this._spinPortfolioPercentage.MaxValue = 100;
        this._spinPortfolioPercentage.Name = "repositoryItemSpinEdit1";
        this._spinPortfolioPercentage.EditValueChangedDelay = 400;
        this._spinPortfolioPercentage.EditValueChanged += _spinPortfolioPercentage_EditValueChanged;
        // Registering the editor in the manager's RepositoryItems makes it usable by the
        // BarEditItems built per account.
        this._contextMenu.Manager.RepositoryItems.Add(_spinPortfolioPercentage);

        this._barButtonItemRecalculateMaeMfe = new BarButtonItem();
        this._barButtonItemRecalculateMaeMfe.Caption = StringResources.GetGeRecalculateMaeMfe();
        this._barButtonItemRecalculateMaeMfe.Id = 20001;
        this._barButtonItemRecalculateMaeMfe.Name = "barButtonItemRecalculateMaeMfe";
        this._barButtonItemRecalculateMaeMfe.ItemClick += barButtonItemRecalculateMaeMfe_ItemClick;

        this._contextMenu.LinksPersistInfo.AddRange(new[] {
                                                      new LinkPersistInfo(this._barButtonItemAdjustStrategy, true), 
                                                      new LinkPersistInfo(this._barButtonItemDestroySpecialPosition, true), 
                                                      new LinkPersistInfo(this._barButtonItemAssignStrategy, true), 
                                                      new LinkPersistInfo(_barButtonItemUnassignStrategy, true), 
                                                      new LinkPersistInfo(this.barSubItemAssingToPortfolio, true), 
                                                      new LinkPersistInfo(this._barButtonItemRecalculateMaeMfe, true) 
                                                  });
    }

	/// <summary>
	/// Rows are read into a list on the UI thread, then every position is recalculated on a Task;
	/// the notification is raised once after the loop with the IDs of all recalculated positions.
	/// </summary>
	private void barButtonItemRecalculateMaeMfe_ItemClick(object sender, ItemClickEventArgs e)
	{
		var selectedRowHandles = this._gridViewPosition.GetSelectedRows();
		var list = new List<PositionExt>();
		foreach (int i in selectedRowHandles)
		{
			var item = this._gridViewPosition.GetRow(i);
			if (item != null)
			{
				var positionView = item as IPositionView;
				if (positionView != null)
				{
					list.Add(positionView.GetPosition());
				}
			}
		}
        Task.Factory.StartNew(() =>
        {
            foreach (var position in list)
            {
                _maeMfeCalculator.Calculate(position, true, true);
            }

            _updateService.RaisePositionChangedMultiple(PositionChangeReason.MaeMfeRecalculated, list.Select(position => position.ID).ToArray());
        });

	}

	/// <summary>
	/// The item's Tag is the PositionExt array stored by BeforePopup for the custom strategy entry;
	/// the strategy is assigned, the complex positions are created from the result, and then a
	/// general positions-changed notification is raised.
	/// </summary>
	private void barButtonItemCreateSpecialPosition_ItemClick(object sender, ItemClickEventArgs e)
	{

	    var barItem = e.Item as BarButtonItem;

        if (barItem != null)
		{
		    Task.Factory.StartNew(() =>
		    {
		        var customStrategyPosition =
		            this._strategyAssigner.AssignCustomStrategy((PositionExt[]) barItem.Tag);

		        this._strategyAssigner.CreateComplexPositions(customStrategyPosition);

		        _updateService.RaisePositionsChanged();
		    });
		}
	}

	/// <summary>
	/// Relies on the underlying positions and adjustable row stored by the last BeforePopup, since
	/// this item is shown only after they were set.
	/// </summary>
	private void barButtonItemAdjustStrategy_ItemClick(object sender, ItemClickEventArgs e)
	{
		using (var strategyAdjustmentForm = new OptionsAdjustmentForm(this._allUnderlyingPositions))
		{
			if (strategyAdjustmentForm.ShowDialog() == DialogResult.OK)
			{
			    // The adjusted positions are copied into an array before the task starts because
			    // the form is disposed when the using block ends, which can happen before the task
			    // runs.
			    var adjustedPositions = strategyAdjustmentForm.GetAdjustPositions().ToArray();
			    Task.Factory.StartNew(() =>
			    {
                    _strategyAssigner.AdjustComplexPosition(_adjustablePosition.Position, adjustedPositions);
                    this._updateService.RaisePositionsChanged();
                });

			}
		}
	}

    /// <summary>
    /// Despite the name, this detaches the order grid handlers and attaches the position grid
    /// handlers again. The constructor already attached the position handlers, so they are detached
    /// first to keep a single subscription.
    /// </summary>
    public void ReplaceOrderGridHandlers()
    {
        // Removing a handler that is not attached does nothing, so repeated calls leave exactly
        // one subscription on the position grid.
        if (_gridViewOrder != null)
        {
            _gridViewOrder.InitNewRow -= _gridViewOrder_InitNewRow;
            _gridViewOrder.ShowingEditor -= _gridViewOrder_ShowingEditor;
            _gridViewOrder.ValidateRow -= _gridViewOrder_ValidateRow;
            _gridViewOrder.ShownEditor -= _gridViewOrder_ShownEditor;
            _gridViewOrder.KeyDown -= _gridViewOrder_KeyDown;
        }

        if (_gridViewPosition != null)
        {
            _gridViewPosition.ShowingEditor -= _gridViewPosition_ShowingEditor;
            _gridViewPosition.CellValueChanged -= _gridViewPosition_CellValueChanged;
            _gridViewPosition.ShowingEditor += _gridViewPosition_ShowingEditor;
            _gridViewPosition.CellValueChanged += _gridViewPosition_CellValueChanged;
        }
    }

    private void _gridViewOrder_InitNewRow(object sender, InitNewRowEventArgs e)
    {
        var view = sender as GridView;
        // SourceRow of the detail order view is the parent position row, and the new order is the
        // focused row.
        var positionView = (sender as GridView).SourceRow as IPositionView;
        var orderView = view.GetFocusedRow() as OrderView;

        if (positionView == null)
        {
            return;
        }

        // The new order is linked to its position in the database before its default values are
        // filled in.
        _positionDatabaseService.AssignOrder(positionView.GetPosition(), orderView.GetOrder());
        // The date is set only when the parent position has an entry date.
        if (positionView.EntryDate.HasValue)
            orderView.Date = positionView.EntryDate.Value.AddMinutes(5);
        orderView.AccountID = positionView.AccountID;

        // Default price is 1% below the average price for a long position and 1% above for a short
        // one; with an average of 50.00 this gives 49.50 or 50.50.
        if (positionView.LongOrShort == PositionDirection.Long)
        {
            orderView.Price = positionView.AveragePrice * 0.99m;
            return;
        }

        orderView.Price = positionView.AveragePrice * 1.01m;
    }

    /// <summary>
    /// Limits the shared date editor to the parent position's entry and exit dates so an order date
    /// is picked inside the position's lifetime.
    /// </summary>
    private void _gridViewOrder_ShowingEditor(object sender, CancelEventArgs e)
    {
        var positionView = (sender as GridView).SourceRow as IPositionView;

        if (positionView == null || _switcher)
        {
            return;
        }

        _switcher = true;

        if (positionView.EntryDate.HasValue)
        {
            _repositoryItemDateEdit.MinValue = positionView.EntryDate.Value;
        }

        // When the position has no exit date, MaxValue is not changed and keeps the value set for
        // an earlier position.
        if (positionView.ExitDate.HasValue)
        {
            _repositoryItemDateEdit.MaxValue = positionView.ExitDate.Value;
        }

        _switcher = false;
    }

    /// <summary>
    /// Row is invalid until every check passes. The order is written to the database only after
    /// validation passes.
    /// </summary>
    private void _gridViewOrder_ValidateRow(object sender, ValidateRowEventArgs e)
    {
        var view = sender as GridView;
        e.Valid = false;

        var orderView = e.Row as OrderView;
        var positionView = view.SourceRow as IPositionView;

        // Price rules apply only to non-spread instruments; future-spread orders go straight to
        // the date check.
        if (positionView.Instrument.Type != InstrumentType.FutureSpread)
        {
            if (orderView.Price <= 0)
            {
                e.ErrorText = StringResources.GetSlPriceMustBePositiveValue();
                return;
            }

            // A stop is checked only while the position has at most one order, comparing it with
            // the first trade's price: for a long entered at 100 a stop of 101 is rejected, for a
            // short a stop below entry is rejected.
            if (orderView.OrderType == OrdrType.Stop)
            {
                if (positionView.Orders.Count <= 1)
                {
                    if (positionView.LongOrShort == PositionDirection.Long && positionView.Trades[0].Price < orderView.Price)
                    {
                        e.ErrorText = StringResources.GetGeInitialStopHigher();
                        return;
                    }

                    if (positionView.LongOrShort == PositionDirection.Short && positionView.Trades[0].Price > orderView.Price)
                    {
                        e.ErrorText = StringResources.GetGeInitialStopLower();
                        return;
                    }
                }
            }
            else
            {
                // Every non-stop order is checked as a target: for a long entered at 100 a target
                // of 99 is rejected, for a short a target above entry is rejected.
                if (positionView.LongOrShort == PositionDirection.Long && positionView.Trades[0].Price > orderView.Price)
                {
                    e.ErrorText = StringResources.GetGeTargetPriceLower();
                    return;
                }

                if (positionView.LongOrShort == PositionDirection.Short && positionView.Trades[0].Price < orderView.Price)
                {
                    e.ErrorText = StringResources.GetGeTargetPriceHigher();
                    return;
                }
            }
        }

        // Order dates must lie within the entry and exit dates, both ends inclusive; a missing
        // date leaves that side open.
        if ((positionView.EntryDate.HasValue && positionView.EntryDate.Value > orderView.Date) ||
            (positionView.ExitDate.HasValue && positionView.ExitDate.Value < orderView.Date))
        {
            e.ErrorText = StringResources.GetSlOrderMustBeBetweenDateValues();
            return;
        }

        // Only a fully valid row reaches here: the order is saved, the position recomputes from
        // its orders and the position grid repaints.
        _orderDatabaseService.Update(orderView.Entity);

        positionView.OrdersChanged();
        _gridViewPosition.Invalidate();
        e.Valid = true;
        e.ErrorText = "";
    }

    private void _gridViewOrder_ShownEditor(object sender, EventArgs e)
    {
        _switcher = false;
    }

    private void _gridViewOrder_KeyDown(object sender, KeyEventArgs e)
    {
        if (e.KeyCode != Keys.Delete)
        {
            return;
        }

        // Delete removes the selected order rows only after the user answers Yes.
        if (XtraMessageBox.Show(StringResources.GetOvDeleteOrder(), StringResources.GetCtConfirmation(), MessageBoxButtons.YesNo) != DialogResult.Yes)
        {
            return;
        }

        (sender as GridView).DeleteSelectedRows();
    }

	/// <summary>
	/// Acts only when exactly one row is selected; BeforePopup shows this item only for a single
	/// future-spread row.
	/// </summary>
	private void barButtonItemUnassignStrategy_ItemClick(object sender, ItemClickEventArgs e)
	{
		var selectedRowHandles = this._gridViewPosition.GetSelectedRows();
		if (selectedRowHandles.Count() != 1)
		{
			return;
		}

	    var item = this._gridViewPosition.GetRow(selectedRowHandles[0]);
	    if (item != null)
	    {
	        var iPositionView = item as IPositionView;
	        if (iPositionView != null)
	        {
	            var position = iPositionView.GetPosition();
                // The break-up and the notification run on a thread pool thread, after the
                // position was read from the grid on the UI thread.
                ThreadPool.QueueUserWorkItem(state =>
                {
                    _strategyAssigner.BreakUpComplexPosition(position);

                    _updateService.RaisePositionsChanged();
                });
            }
	    }
    }

	/// <summary>
	/// Acts only when exactly one row is selected; the row is read on the UI thread, while the cast
	/// and database work run on a thread pool thread.
	/// </summary>
	private void barButtonItemDestroySpecialPosition_ItemClick(object sender, ItemClickEventArgs e)
	{
		var selectedRowHandles = this._gridViewPosition.GetSelectedRows();
		if (selectedRowHandles.Count() != 1)
		{
			return;
		}
		var item = this._gridViewPosition.GetRow(selectedRowHandles[0]);
	    ThreadPool.QueueUserWorkItem(state =>
	    {
	        var view = item as IPositionView;
	        var position = view.GetPosition();
	        var splitPositionID = position.SplitPositionID;
	        // Only positions with a SplitPositionID are changed: their split events are deleted
	        // and all positions of that instrument are repartitioned, then listeners are told.
	        if (splitPositionID != null)
	        {
	            this._splitEventDatabaseService.DeleteBySplitPositionID(splitPositionID.Value);
	            this._positionAssignmentService.RepartitionPositions(true, position.Instrument);
	            this._updateService.RaisePositionsChanged();
	        }
	    });
	}

    /// <summary>
    /// BeforePopup shows this item only when exactly two future rows are selected, so indexes 0 and
    /// 1 exist; the first selected row is taken as the current contract and the second as the next
    /// one.
    /// </summary>
    private void barButtonItemFuturesRollOver_ItemClick(object sender, ItemClickEventArgs e)
    {
    
        PositionExt currentContract = null;
        PositionExt nextContract = null;

        var rowHandles = _gridViewPosition.GetSelectedRows();

        // The cast is to the concrete PositionView, so a row of another IPositionView type gives
        // null for that contract.
        var currentContractView = _gridViewPosition.GetRow(rowHandles[0]) as PositionView;
        if (currentContractView != null)
        {
            currentContract = currentContractView.GetPosition();
        }

        currentContractView = _gridViewPosition.GetRow(rowHandles[1]) as PositionView;
        if (currentContractView != null)
        {
            nextContract = currentContractView.GetPosition();
        }
       
        _positionCalculationService.RolloverFuturesPair(currentContract, nextContract);
    }

	private void contextMenuPosition_BeforePopup(object sender, CancelEventArgs e)
	{
        // Dynamic submenu items get IDs counting up from 30000, above the fixed IDs used in
        // CreateContextMenu.
        var id = 30000;
		// Every selection-dependent item is hidden first and re-shown only when its case matches;
		// the MAE/MFE item is not in this list, so its visibility is left unchanged.
		this._barButtonItemFuturesRollOver.Visibility = BarItemVisibility.Never;
		this._barButtonItemDestroySpecialPosition.Visibility = BarItemVisibility.Never;
		this._barButtonItemAssignStrategy.Visibility = BarItemVisibility.Never;
		this._barButtonItemUnassignStrategy.Visibility = BarItemVisibility.Never;
        this.barSubItemAssingToPortfolio.Visibility = BarItemVisibility.Never;
		this._barButtonItemAdjustStrategy.Visibility = BarItemVisibility.Never;
	    var selectedRowHandles = this._gridViewPosition.GetSelectedRows();

        if (selectedRowHandles.Count() == 0)
        {
            return;
        }

        var allPositions = new List<PositionExt>();

        // The multi-row branch collects every selected row that is an IPositionView.
        if (selectedRowHandles.Count() != 1)
        {
            foreach (var i in selectedRowHandles)
            {
                var positionView = this._gridViewPosition.GetRow(i) as IPositionView;
                if (positionView != null)
                {
                    allPositions.Add(positionView.GetPosition());
                }
            }

            if (selectedRowHandles.Count() == 2 && allPositions.Count == 2 &&
                allPositions.All(p => p.Instrument.Type == InstrumentType.Future))
            {
                this._barButtonItemFuturesRollOver.Visibility = BarItemVisibility.Always;
            }

            // Candidates are returned only when all selected positions share one account and one
            // underlying symbol.
            var complexList = this.GetComplexPositions(allPositions);

            // The assign-strategy submenu is shown for any multi-row selection and its old
            // sub-items are cleared, even when no candidate is found.
            _barButtonItemAssignStrategy.Visibility = BarItemVisibility.Always;
            this._barButtonItemAssignStrategy.Reset();
            _barButtonItemAssignStrategy.ItemLinks.Clear();

            if (complexList.Count > 0)
            {
                // Strategy names are padded to the longest name so the tickers line up; with
                // "Strangle" and "Iron Condor", "Strangle" is padded to 11 characters before " =>
                // ".
                var maxLen = (from ComplexPositionHelper helper in complexList 
                              select helper.StrategyHelper.StrategyName.Length).Max();
                foreach (var reportComplexPositionInfo in complexList)
                {
                    var subItem = new BarButtonItem();
                    subItem.Caption = string.Format("{0} => {1}", reportComplexPositionInfo.StrategyHelper.StrategyName.PadRight(maxLen), reportComplexPositionInfo.Ticker);
                    subItem.Id = ++id;
                    this._barButtonItemAssignStrategy.AddItem(subItem);
                    _contextMenu.Manager.Items.Add(subItem);

                    // The Tag carries the candidate helper that subItem_ItemClick converts.
                    subItem.Tag = reportComplexPositionInfo;
                    subItem.ItemClick += subItem_ItemClick;
                }
            }

            // If any candidate already covers as many positions as were selected, the custom
            // strategy entry is not offered.
            var areAllCandidatesComplex = complexList.Any(helper => helper.StrategyHelper.GetPositions().Count() == allPositions.Count);

            if (!areAllCandidatesComplex && StrategyAssigner.CheckCustomStrategyEligibility(allPositions))
            {
                var subItem = new BarButtonItem();
                subItem.Caption = StringResources.GetGeCustomStrategy();
                subItem.Id = ++id;
                _barButtonItemAssignStrategy.AddItem(subItem);
                _contextMenu.Manager.Items.Add(subItem);

                subItem.Tag = allPositions.ToArray();
                // Clicking the custom entry passes the selected positions through the Tag to
                // barButtonItemCreateSpecialPosition_ItemClick.
                subItem.ItemClick += barButtonItemCreateSpecialPosition_ItemClick;
            }
        }
        else
        {
            var iPositionView = this._gridViewPosition.GetRow(selectedRowHandles[0]) as IPositionView;
            // With one row, the position is added only when the row is an IPositionView.
            if (iPositionView != null)
            {
                allPositions.Add(iPositionView.GetPosition());
                // The destroy item is shown only for a split position.
                this._barButtonItemDestroySpecialPosition.Visibility = iPositionView.GetPosition().IsSplitPosition ? BarItemVisibility.Always : BarItemVisibility.Never;
            }

            // A single future-spread row offers break-up, and offers adjustment only if other
            // positions of the same underlying exist in its time span.
            if (iPositionView != null && iPositionView.GetPosition().Instrument.Type == InstrumentType.FutureSpread)
            {
                this._barButtonItemUnassignStrategy.Visibility = BarItemVisibility.Always;

                var futureSpreadPosition = iPositionView.GetPosition();
                var allSubPositionStartDate = futureSpreadPosition.StartDate;
                // An open spread uses the current time as the end of the span searched for
                // underlying positions.
                var allSubPositionEndDate = futureSpreadPosition.IsClosed ? futureSpreadPosition.EndDate.Value : DateTime.Now;

                // This database query runs on the UI thread every time the menu opens on a
                // future-spread row.
                this._allUnderlyingPositions =
                    _positionDatabaseService.GetAllPositionsAfterDateForAnUnderlyingSymbol(
                        allSubPositionStartDate, allSubPositionEndDate,
                        futureSpreadPosition.Instrument.UnderlyingSymbol).ToArray();

                if (this._allUnderlyingPositions.Length > 0)
                {
                    this._adjustablePosition = iPositionView;
                    this._barButtonItemAdjustStrategy.Visibility = BarItemVisibility.Always;
                }
            }
        }

        // The portfolio submenu needs at least one collected position and at least one virtual
        // account; its items are rebuilt on every popup.
        if (allPositions.Any() && this._accountDatabaseService.GetAllVirtual().Length > 0)
        {
            this.barSubItemAssingToPortfolio.Visibility = BarItemVisibility.Always;
            this.barSubItemAssingToPortfolio.Reset();
            this.barSubItemAssingToPortfolio.ItemLinks.Clear();

            foreach (var account in this._accountDatabaseService.GetAllVirtual())
            {
                this.BuildAssignToVirtualPortfolioAccountMenu(this.barSubItemAssingToPortfolio, account, allPositions.ToArray(), ref id);
            }
        }
	}

    /// <summary>
    /// Builds one account's submenu: an optional Clear item, preset percentage items, a checked
    /// item for the saved share, and a free-entry spin editor. The id counter is passed by
    /// reference so IDs keep counting across accounts.
    /// </summary>
    private void BuildAssignToVirtualPortfolioAccountMenu(BarSubItem parentItem, AccountExt account, PositionExt[] positions, ref int id)
    {
        var accountSubItem = new BarSubItem();
	    accountSubItem.Id = ++id;
        accountSubItem.Caption = account.Name;
        parentItem.AddItem(accountSubItem);

        _contextMenu.Manager.Items.Add(accountSubItem);

        IVirtualAccount_X_Positions savedPercentage = null;

        // A saved share is looked up only for a single position; with several positions
        // savedPercentage stays null, so every item creates new records.
        if (positions.Count() == 1)
            savedPercentage = _accountDatabaseService.LoadVirtualPositionByOpenTradeID(account.ID, positions[0].OpenTradeID); 
        
        // An existing share gets a Clear item whose request removes it.
        if (savedPercentage != null)
        {
            var removeRequest = new VirtualPositionRequest();
            removeRequest.SetAccount(account);
            removeRequest.SetPositions(positions);
            removeRequest.SetRemoval(true);
            removeRequest.SetPercentage(0m);
            removeRequest.SetVirtualPosition(savedPercentage);
            BuildAssignToVirtualPortfolioItem(accountSubItem, removeRequest, ref id);
        }

        // Presets 0.25, 0.5, 0.75 and 1 are joined by up to three recent custom values, skipped
        // when zero, and sorted; a recent value equal to a preset appears twice.
        List<decimal>  limitsToPut = new List<decimal>();
        limitsToPut.Add((decimal)0.25);
        limitsToPut.Add((decimal)0.5);
        limitsToPut.Add((decimal)0.75);
        limitsToPut.Add((decimal)1);
        if (PriraTor.Properties.Settings.Default.LastPortfolioSetValue1 != 0)
            limitsToPut.Add(PriraTor.Properties.Settings.Default.LastPortfolioSetValue1);
        if (PriraTor.Properties.Settings.Default.LastPortfolioSetValue2 != 0)
            limitsToPut.Add(PriraTor.Properties.Settings.Default.LastPortfolioSetValue2);
        if (PriraTor.Properties.Settings.Default.LastPortfolioSetValue3 != 0)
            limitsToPut.Add(PriraTor.Properties.Settings.Default.LastPortfolioSetValue3);

        limitsToPut.Sort();

        //  MAKE THE PREDEFIND DROP DOWNS
        decimal prev = 0;
        foreach (var item in limitsToPut)
        {
            BarItemLink itemLink = null;

            // The saved share is shown as a checked item in the slot whose range (prev, item]
            // holds it; with presets only and a saved 0.6, it appears just before the 0.75 item.
            if (savedPercentage != null && savedPercentage.Percentage <= item && savedPercentage.Percentage > prev)
            {
                itemLink = addBarButtonItemFixToCheckBox(accountSubItem, savedPercentage, ref id);
            }
            
            // A preset equal to the saved share is not offered again, because the checked item
            // already stands for it.
            if (savedPercentage == null || savedPercentage.Percentage != item)
            {
                var request = new VirtualPositionRequest();
                request.SetAccount(account);
                request.SetPositions(positions);
                request.SetRemoval(false);
                request.SetPercentage(item);
                request.SetVirtualPosition(savedPercentage);
                itemLink = this.BuildAssignToVirtualPortfolioItem(accountSubItem, request, ref id);
            }

            // On the first pass prev is 0, so the first percentage link starts a group, separating
            // it from the Clear item.
            if(prev==0 && itemLink!=null)
                itemLink.BeginGroup = true;
            prev = item;
        }

       // MAKE THE FREE ENTRY
        var minItem = new BarEditItem();
        minItem.Caption = StringResources.GetPveCustomValue();
        minItem.Edit = this._spinPortfolioPercentage;
        minItem.Id = ++id;
        var freeEntryRequest = new VirtualPositionRequest();
        freeEntryRequest.SetAccount(account);
        freeEntryRequest.SetPositions(positions);
        freeEntryRequest.SetRemoval(false);
        freeEntryRequest.SetPercentage(null);
        freeEntryRequest.SetVirtualPosition(savedPercentage);
        // The spin editor is shared by every account submenu, so its Tag is pointed at this
        // account's request whenever this account's submenu opens.
        this._spinPortfolioPercentage.Tag = freeEntryRequest;
        accountSubItem.Popup += (s, args) => this._spinPortfolioPercentage.Tag = freeEntryRequest;
     
        minItem.Name = "BarEditItem";
        accountSubItem.AddItem(minItem).BeginGroup = true;
        _contextMenu.Manager.Items.Add(minItem);
    }

    private void _spinPortfolioPercentage_EditValueChanged(object sender, EventArgs e)
    {
        // The editor value is a percent, so 40 is stored as 0.40.
        var spinEdit = (SpinEdit)sender;
        var request = _spinPortfolioPercentage.Tag as VirtualPositionRequest;

        if (request != null)
        {
            foreach (var position in request.GetPositions())
            {
                // Each position either gets a new record or has its existing record updated; only
                // the update path publishes a change notification, once per position.
                if (request.GetVirtualPosition() == null)
                {
                    _accountDatabaseService.CreateVirtualPosition(position.OpenTradeID, request.GetAccount().ID, spinEdit.Value / 100);
                }
                else
                {
                    request.GetVirtualPosition().Percentage = spinEdit.Value / 100;
                    _accountDatabaseService.UpdateVirtualPosition(request.GetVirtualPosition());
                    PublishVirtualChangeUpdate();
                }
            }
        }

        // The entered value is stored as the most recent custom value even when the editor's Tag
        // is not a request.
        MoveThePercentageUp(spinEdit.Value / 100);
    }

    /// <summary>
    /// Shows the saved share as a checked item formatted as a percentage with two decimals; no
    /// click handler is attached to it.
    /// </summary>
    private BarItemLink addBarButtonItemFixToCheckBox(BarSubItem accountSubItem, IVirtualAccount_X_Positions selection, ref int id)
    {
        var checkedSelection = new BarCheckItem();
        checkedSelection.Caption = selection.Percentage.ToString("P2");
        checkedSelection.Id = ++id;
        checkedSelection.Checked = true;
        _contextMenu.Manager.Items.Add(checkedSelection);
        return accountSubItem.AddItem(checkedSelection);
    }

    /// <summary>
    /// Caption is Clear for a removal request, otherwise the percentage with two decimals; a
    /// request with neither gets no caption.
    /// </summary>
    private BarItemLink BuildAssignToVirtualPortfolioItem(BarSubItem accountSubItem, VirtualPositionRequest TagToPass, ref int id)
    {
        var barButtonItem = new BarButtonItem();


        if (TagToPass.IsRemoval())
        {
            barButtonItem.Caption = StringResources.GetPeClear();
        }
        else if (TagToPass.GetPercentage().HasValue)
        {
            barButtonItem.Caption = TagToPass.GetPercentage().Value.ToString("P2");
        }

        barButtonItem.Tag = TagToPass;

        barButtonItem.ItemClick += assignPositionToVirtualPortfolio_ItemClick;
        _contextMenu.Manager.Items.Add(barButtonItem);
        return accountSubItem.AddItem(barButtonItem);
    }

    /// <summary>
    /// For every position in the request it deletes the existing record on removal, creates a
    /// record when none was saved, or updates the saved one. A single notification follows, raised
    /// even when the Tag is not a request.
    /// </summary>
    void assignPositionToVirtualPortfolio_ItemClick(object sender, ItemClickEventArgs e)
    {
        var request = e.Item.Tag as VirtualPositionRequest;
        if (request != null)
        {
            foreach (var position in request.GetPositions())
            {
                if (request.IsRemoval())
                {
                    if (request.GetVirtualPosition() != null)
                    {
                        _accountDatabaseService.DeleteVirtualPosition(request.GetVirtualPosition());
                    }
                }
                else if (request.GetVirtualPosition() == null)
                {
                    _accountDatabaseService.CreateVirtualPosition(position.OpenTradeID, request.GetAccount().ID, request.GetPercentage().Value);
                }
                else
                {
                    request.GetVirtualPosition().Percentage = request.GetPercentage().Value;
                    _accountDatabaseService.UpdateVirtualPosition(request.GetVirtualPosition());
                }
            }
        }
        PublishVirtualChangeUpdate();
    }

    /// <summary>
    /// Shifts the three recent values down one place and saves the settings; with 0.4, 0.3 and 0.2
    /// stored, entering 0.6 leaves 0.6, 0.4 and 0.3.
    /// </summary>
    private void MoveThePercentageUp(decimal value)
    {
        PriraTor.Properties.Settings.Default.LastPortfolioSetValue3 = PriraTor.Properties.Settings.Default.LastPortfolioSetValue2;
        PriraTor.Properties.Settings.Default.LastPortfolioSetValue2 = PriraTor.Properties.Settings.Default.LastPortfolioSetValue1;
        PriraTor.Properties.Settings.Default.LastPortfolioSetValue1 = value;
        PriraTor.Properties.Settings.Default.Save();
    }

    void subItem_ItemClick(object sender, ItemClickEventArgs e)
    {
        var barButtonItem = e.Item as BarButtonItem;
        if (barButtonItem != null)
        {
            var reportComplexPositionInfo = barButtonItem.Tag as ComplexPositionHelper;
            if (reportComplexPositionInfo != null)
            {
                // Convert is set on the helper on the UI thread before the worker creates the
                // complex position from it.
                reportComplexPositionInfo.Convert = true;
                ThreadPool.QueueUserWorkItem(state =>
                {
                    var complexPosition = this._strategyAssigner.CreateComplexPosition(reportComplexPositionInfo);

                    this._updateService.RaisePositionsChanged();
                });
            }
        }
    }

    /// <summary>
    /// The first position sets the reference account and underlying; any later position that
    /// differs makes the method return the empty list before candidates are asked for.
    /// </summary>
    private List<ComplexPositionHelper> GetComplexPositions(List<PositionExt> positions)
    {
        var result = new  List<ComplexPositionHelper>();
        long? accountID = null;
        string underlying = "";
        foreach (var positionView in positions)
        {
            if (accountID == null){
                accountID = positionView.AccountID;
                underlying = positionView.Instrument.UnderlyingSymbol;
            }
            else if( !(accountID == positionView.AccountID && underlying == positionView.Instrument.UnderlyingSymbol))
            {
                return result;
            }
        }

        result.AddRange(this._strategyAssigner.GetStrategyCandidates(underlying, positions, accountID.Value));
        return result;
    }

    private void PublishVirtualChangeUpdate()
    {
        _updateService.RaisePositionsChanged();
    }

    /// <summary>
    /// Describes what one portfolio menu item does: the account, the positions, the target
    /// percentage (null for free entry), whether it removes, and the saved record, if any, that it
    /// updates or deletes.
    /// </summary>
    private sealed class VirtualPositionRequest
    {
        private AccountExt _account;
        private PositionExt[] _positions;
        private decimal? _percentage;
        private bool _isRemoval;
        private IVirtualAccount_X_Positions _virtualPosition;

        public AccountExt GetAccount()
        {
            return _account;
        }

        public void SetAccount(AccountExt account)
        {
            _account = account;
        }

        public PositionExt[] GetPositions()
        {
            return _positions;
        }

        public void SetPositions(PositionExt[] positions)
        {
            _positions = positions;
        }

        public decimal? GetPercentage()
        {
            return _percentage;
        }

        public void SetPercentage(decimal? percentage)
        {
            _percentage = percentage;
        }

        public bool IsRemoval()
        {
            return _isRemoval;
        }

        public void SetRemoval(bool isRemoval)
        {
            _isRemoval = isRemoval;
        }

        public IVirtualAccount_X_Positions GetVirtualPosition()
        {
            return _virtualPosition;
        }

        public void SetVirtualPosition(IVirtualAccount_X_Positions virtualPosition)
        {
            _virtualPosition = virtualPosition;
        }
    }

    /// <summary>
    /// Pairs two positions through get and set methods; neither value is checked.
    /// </summary>
    internal sealed class PositionPair
    {
        private PositionExt _first;
        private PositionExt _second;

        public PositionExt GetFirst()
        {
            return _first;
        }

        public void SetFirst(PositionExt first)
        {
            _first = first;
        }

        public PositionExt GetSecond()
        {
            return _second;
        }

        public void SetSecond(PositionExt second)
        {
            _second = second;
        }
    }
}
