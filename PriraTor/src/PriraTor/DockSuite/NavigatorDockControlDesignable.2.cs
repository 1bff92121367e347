/*
 * Overrides the base class's PanelText property so that it reads a readonly field of this class,
 * and the field's value becomes the panel caption.
 */
using System.Windows.Forms;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using PriraTor.DockSuite;
using PriraTor.DockPanels;
using PriraTor.Controls;
using PriraTor.Database;
using DevExpress.XtraPivotGrid;
using PriraTor.Eventing;
using DevExpress.XtraPivotGrid.ViewInfo;
using DevExpress.XtraGrid.Views.Base;
using PriraTor.DataGridViewPatch;
using PriraTor.UserControls;
using PriraTor.MigComHelper;
using PriraTor.Collections;
using PriraTor.Database.Queries;
using PriraTor.Windows;
using PriraTor.Util;
using DevExpress.XtraGrid.Views.Layout;
using DevExpress.XtraGrid.Views.Layout.ViewInfo;
using DevExpress.XtraCharts;
using DevExpress.XtraCharts.Native;
using PriraTor.Forms.Dialogs;

namespace PriraTor.DockSuite
{
    /// <summary>
    /// Dockable navigator panel; the docking layout comes from PriraTorDockBaseUserControl, and
    /// this class only supplies its caption.
    /// </summary>
    public class NavigatorDockControlDesignable : PriraTorDockBaseUserControl
    {
        /// <summary>
        /// Because the field is readonly, only an initializer or a constructor of this class can
        /// set it, and it cannot change afterwards.
        /// </summary>
        readonly string panelText;
        /// <summary>
        /// Each read returns the field's value directly, with no caching, fallback or formatting.
        /// </summary>
        public override string PanelText => panelText;
    }
}
