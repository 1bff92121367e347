/*
 * Adds a rebuild-positions command to the right-click menu of a trade grid. The constructor
 * creates the menu item, registers it with the popup menu's bar manager, links it into the menu
 * and hooks the grid view's PopupMenuShowing event, so the menu opens only over a data row.
 * Clicking the item takes the focused row of the grid control's main view, rebuilds that
 * instrument's positions through the position assignment service and then raises the
 * trades-changed notification.
 */
using DevExpress.XtraBars;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.PositionAssignment;
using PriraTor.ServiceModel;
using PriraTor.View;

namespace PriraTor.DockSuite
{
    /// <summary>
    /// Context menu of the trades shown under an instrument: rebuilds the positions of that
    /// instrument from its trades.
    /// </summary>
    internal class TradeViewExtension
    {
        private readonly GridControl _GridControl;
        private readonly GridView _GridView;
        private readonly PopupMenu _PopupMenu;
        private readonly IPositionAssignmentService _PositionAssignmentService;
        private readonly IUpdateService _UpdateService;

        public TradeViewExtension(GridControl gridControl, GridView gridView, PopupMenu popupMenu, IPositionAssignmentService positionAssignmentService,
            ISplitEventDatabaseService splitEventDatabaseService, IUpdateService updateService)
        {
            _GridControl = gridControl;
            _GridView = gridView;
            _PopupMenu = popupMenu;
            _PositionAssignmentService = positionAssignmentService;
            _UpdateService = updateService;

            // The item is first added to the manager's Items and then linked into the menu; the
            // link is what places it in this popup.
            var rebuildItem = new BarButtonItem { Caption = StringResources.GetMfRebuildPositions() };
            rebuildItem.ItemClick += RebuildItem_ItemClick;
            popupMenu.Manager.Items.Add(rebuildItem);
            popupMenu.ItemLinks.Add(rebuildItem);
            gridView.PopupMenuShowing += GridView_PopupMenuShowing;
        }

        private void GridView_PopupMenuShowing(object sender, PopupMenuShowingEventArgs e)
        {
            // Only a hit inside a row opens the menu, at the current mouse position; headers and
            // empty space do nothing here.
            if (_GridView.CalcHitInfo(e.Point).InRow)
                _PopupMenu.ShowPopup(System.Windows.Forms.Control.MousePosition);
        }

        private void RebuildItem_ItemClick(object sender, ItemClickEventArgs e)
        {
            // This reads the focused row of the grid control's main view, not of _GridView. If
            // that view is not a GridView, or the row is not an InstrumentView, the chain yields
            // null and the click does nothing.
            var instrument = ((_GridControl.MainView as GridView)?.GetFocusedRow() as InstrumentView)?.GetInstrument();
            if (instrument == null)
                return;
            // Positions are rebuilt before the trades-changed event is raised, so any view that
            // reloads on that event sees the new positions.
            _PositionAssignmentService.RepartitionPositions(true, instrument);
            _UpdateService.RaiseTradesChanged();
        }
    }
}
