/*
 * Builds a fixed navigation tree in the constructor and turns a double-click on one of its entries
 * into a request to open a docked window. Each entry that opens a window carries a string Tag, and
 * OpenWindow matches that Tag against a switch to pick the window type to create. Group entries
 * have no Tag, so double-clicking them does nothing. List windows are handed to
 * Settings.AsyncExecute or AsyncExecuteSingle. Analytics and tax windows first make sure a
 * document host exists through CreateDetailDockContentWhereverNeeded, then go to
 * Settings.AsyncExecuteInContainer, so the host is always requested before the window that goes
 * inside it.
 */
#region using

using System;
using System.Windows.Forms;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using WeifenLuo.WinFormsUI.Docking;
using PriraTor.DockSuite.Charts;

#endregion

namespace PriraTor.DockSuite
{
    /// <summary>
    ///   DockContent to navigate to the windows of the application
    /// </summary>
    public partial class NavigatorDockContent : PriraTorBaseDockContent
    {
        #region Construct

        /// <summary>
        /// Fills the tree by hand after the designer runs, so the tree's shape, labels, icons and
        /// Tags all live here rather than in the designer file. It ends up with three top-level
        /// roots: Home, Analytics and the tax group.
        /// </summary>
        public NavigatorDockContent()
        {
            // Must run first: it creates treeList, treeListColumnNavigator and the image list that
            // every line below uses, and it also appends three placeholder nodes of its own.
            InitializeComponent();
            
            // These variables are reused throughout: whichever one is the current group node, the
            // others are its children, and their roles swap between sections.
            TreeListNode rootNode, node, node1, node2;

            // Removes the placeholder nodes the designer appended, so only the nodes built below
            // are shown.
            treeList.Nodes.Clear();
            // The first argument is the node's data (none), the second is the parent; a null
            // parent makes this a top-level node.
            rootNode = treeList.AppendNode(null, null);
            // The tree has a single column, so this sets the caption the user sees for the node.
            rootNode.SetValue(treeListColumnNavigator, Strings.Home);
            // Only Home is expanded at start; the Analytics and tax roots open collapsed.
            rootNode.Expanded = true;
            // Both indices point into the imageList that the designer assigns as SelectImageList.
            // ImageIndex is shown normally and SelectImageIndex when the node is focused; most
            // entries come in even/odd pairs that hold the same picture.
            rootNode.ImageIndex = 22;
            rootNode.SelectImageIndex = 23;
            // Group node with no Tag; OpenWindow ignores it because of its null-Tag check.
            node = treeList.AppendNode(null, rootNode);
            node.SetValue(treeListColumnNavigator, Strings.DataBase);
            node.ImageIndex = 64;
            node.SelectImageIndex = 65;
            node1 = treeList.AppendNode(null, node);
            node1.SetValue(treeListColumnNavigator, Strings.List);
            node1.ImageIndex = 64;
            // This Tag is the key OpenWindow switches on, so it must equal a case label exactly; a
            // mismatch makes the entry do nothing without any error.
            node1.Tag = "Instruments";
            node1.SelectImageIndex = 64;
            node1 = treeList.AppendNode(null, node);
            node1.SetValue(treeListColumnNavigator, Strings.Benchmarks);
            node1.ImageIndex = 60;
            node1.Tag = "InstrumentsBenchmarks";
            node1.SelectImageIndex = 61;
            node1 = treeList.AppendNode(null, node);
            node1.SetValue(treeListColumnNavigator, Strings.Watchlist);
            node1.ImageIndex = 58;
            node1.Tag = "InstrumentsWatchlist";
            node1.SelectImageIndex = 59;

            // Trades is a top-level entry that opens a window directly instead of acting as a
            // group.
            node = treeList.AppendNode(null, rootNode);
            node.SetValue(treeListColumnNavigator, Strings.Trades);
            node.Tag = "Trades";
            node.ImageIndex = 6;
            node.SelectImageIndex = 7;
            // The Positions group gets no Tag; only its three children open windows.
            node = treeList.AppendNode(null, rootNode);
            node.SetValue(treeListColumnNavigator, Strings.Positions);
            node.ImageIndex = 12;
            node.SelectImageIndex = 13;
            node1 = treeList.AppendNode(null, node);
            node1.SetValue(treeListColumnNavigator, Strings.List);
            node1.ImageIndex = 12;
            node1.SelectImageIndex = 13;
            node1.Tag = "Positions";
            node1 = treeList.AppendNode(null, node);
            node1.SetValue(treeListColumnNavigator, Strings.OpenPositions);
            node1.ImageIndex = 14;
            node1.Tag = "OpenPositions";
            node1.SelectImageIndex = 15;
            node1 = treeList.AppendNode(null, node);
            node1.SetValue(treeListColumnNavigator, Strings.Gantt);
            node1.Tag = "PositionsGantt";
            node1.ImageIndex = 56;
            node1.SelectImageIndex = 57;

            node = treeList.AppendNode(null, rootNode);
            node.SetValue(treeListColumnNavigator, Strings.Equity);
            node.Tag = "Equity";
            node.ImageIndex = 68;
            node.SelectImageIndex = 69;
            node = treeList.AppendNode(null, rootNode);
            node.SetValue(treeListColumnNavigator, Strings.CashTransactions);
            // The space in this Tag is matched verbatim by the "Cash Transactions" case.
            node.Tag = "Cash Transactions";
            node.ImageIndex = 66;
            node.SelectImageIndex = 67;
            node = treeList.AppendNode(null, rootNode);
            node.SetValue(treeListColumnNavigator, Strings.JournalList);
            node.Tag = "Journal";
            node.ImageIndex = 70;
            node.SelectImageIndex = 71;
            node = treeList.AppendNode(null, rootNode);
            node.SetValue(treeListColumnNavigator, Strings.Charts);
            // Unlike the other entries, this one opens a fresh chart host each time it is chosen
            // (see the NewChartContainer case).
            node.Tag = "NewChartContainer";
            node.ImageIndex = 8;
            node.SelectImageIndex = 9;
            // rootNode is reassigned here, so it now points to the second top-level root,
            // Analytics; the Home subtree is already complete.
            rootNode = treeList.AppendNode(null, null);
            rootNode.SetValue(treeListColumnNavigator, Strings.Analytics);
            rootNode.ImageIndex = 8;
            rootNode.SelectImageIndex = 9;
            // In this section node1 is the group and node holds the leaves, the reverse of the
            // Home section.
            node1 = treeList.AppendNode(null, rootNode);
            node1.SetValue(treeListColumnNavigator, Strings.PriceActionAnalysis);
            node1.ImageIndex = 26;
            node1.SelectImageIndex = 27;
            node = treeList.AppendNode(null, node1);
            node.SetValue(treeListColumnNavigator, Strings.Performance);
            node.Tag = "Performance";
            node.ImageIndex = 40;
            node.SelectImageIndex = 41;
            node = treeList.AppendNode(null, node1);
            node.SetValue(treeListColumnNavigator, Strings.TimeOfOpenPositions);
            node.Tag = "TimeOfOpenPositions";
            node.ImageIndex = 42;
            node.SelectImageIndex = 43;
            node = treeList.AppendNode(null, rootNode);
            // The same caption as Home's Equity entry, but this group has no Tag; its children
            // carry distinct Tags, so the two Equity entries open different windows.
            node.SetValue(treeListColumnNavigator, Strings.Equity);
            node.ImageIndex = 26;
            node.SelectImageIndex = 27;
            node1 = treeList.AppendNode(null, node);
            node1.SetValue(treeListColumnNavigator, Strings.TotalEquity);
            node1.ImageIndex = 28;
            node1.Tag = "TotalEquity";
            node1.SelectImageIndex = 29;
            node1 = treeList.AppendNode(null, node);
            node1.SetValue(treeListColumnNavigator, Strings.EquityGainorLoss);
            node1.Tag = "EquityGainorLoss";
            node1.ImageIndex = 34;
            node1.SelectImageIndex = 35;
            node1 = treeList.AppendNode(null, node);
            node1.SetValue(treeListColumnNavigator, Strings.Leverage);
            node1.Tag = "Leverage";
            node1.ImageIndex = 0;
            node1.SelectImageIndex = 1;
            node1 = treeList.AppendNode(null, node);
            node1.SetValue(treeListColumnNavigator, Strings.Drawdown);
            node1.Tag = "Drawdown";
            node1.ImageIndex = 38;
            node1.SelectImageIndex = 39;
            node = treeList.AppendNode(null, rootNode);
            node.SetValue(treeListColumnNavigator, Strings.ProfitLoss);
            node.ImageIndex = 26;
            node.SelectImageIndex = 27;
            node1 = treeList.AppendNode(null, node);
            node1.SetValue(treeListColumnNavigator, Strings.Cumulative);
            node1.Tag = "Cumulative";
            node1.ImageIndex = 30;
            node1.SelectImageIndex = 31;
            node1 = treeList.AppendNode(null, node);
            node1.SetValue(treeListColumnNavigator, Strings.Distribution);
            node1.Tag = "Distribution";
            node1.ImageIndex = 32;
            node1.SelectImageIndex = 33;
            node1 = treeList.AppendNode(null, node);
            node1.SetValue(treeListColumnNavigator, Strings.TimeDistribution);
            node1.Tag = "TimeDistribution";
            node1.ImageIndex = 42;
            node1.SelectImageIndex = 43;
            node1 = treeList.AppendNode(null, node);
            node1.SetValue(treeListColumnNavigator, Strings.ProductDistribution);
            node1.Tag = "ProductDistribution";
            node1.ImageIndex = 44;
            node1.SelectImageIndex = 45;
            node1 = treeList.AppendNode(null, node);
            node1.SetValue(treeListColumnNavigator, Strings.PLFilterDistribution);
            node1.Tag = "FilterDistribution";
            node1.ImageIndex = 52;
            node1.SelectImageIndex = 53;
            node = treeList.AppendNode(null, rootNode);
            node.SetValue(treeListColumnNavigator, Strings.Diversification);
            node.ImageIndex = 26;
            node.SelectImageIndex = 27;
            node1 = treeList.AppendNode(null, node);
            node1.SetValue(treeListColumnNavigator, Strings.PositionstoTotalEquity);
            node1.Tag = "PositionstoTotalEquity";
            node1.ImageIndex = 36;
            node1.SelectImageIndex = 37;
            node1 = treeList.AppendNode(null, node);
            node1.SetValue(treeListColumnNavigator, Strings.PositionstoEachOther);
            node1.Tag = "PositionstoEachOther";
            node1.ImageIndex = 2;
            node1.SelectImageIndex = 3;
            node = treeList.AppendNode(null, rootNode);
            node.SetValue(treeListColumnNavigator, Strings.RiskAnalysis);
            node.ImageIndex = 26;
            node.SelectImageIndex = 27;
            node1 = treeList.AppendNode(null, node);
            // The group above and this leaf share a caption; only the leaf has a Tag, so only
            // double-clicking the leaf opens the window.
            node1.SetValue(treeListColumnNavigator, Strings.RiskAnalysis);
            node1.Tag = "RiskAnalysis";
            node1.ImageIndex = 62;
            node1.SelectImageIndex = 63;
            node1 = treeList.AppendNode(null, node);
            node1.SetValue(treeListColumnNavigator, Strings.RMultipleDistribution);
            node1.Tag = "RMultipleDistribution";
            node1.ImageIndex = 50;
            node1.SelectImageIndex = 51;
            node1 = treeList.AppendNode(null, node);
            node1.SetValue(treeListColumnNavigator, Strings.RMultipleCumulative);
            // OpenWindow matches this Tag exactly as it is spelled here, so the case label at the
            // switch has to stay in step with it.
            node1.Tag = "RMultipleCumlative";
            node1.ImageIndex = 54;
            node1.SelectImageIndex = 55;

            // node2 is the third top-level root, which holds the tax entries.
            node2 = treeList.AppendNode(null, null);
            node2.SetValue(treeListColumnNavigator, Strings.TaxAsssement);
            node2.ImageIndex = 46;
            node2.SelectImageIndex = 47;
            node = treeList.AppendNode(null, node2);
            node.SetValue(treeListColumnNavigator, Strings.taxNJ);
            node.Tag = "CapitalGainsN";
            node.ImageIndex = 48;
            node.SelectImageIndex = 49;
            // The enabled state is read once, after the tree is built; while it is false the tree
            // cannot be double-clicked, so nothing can be opened from it.
            Enabled = Settings.ContentEnabled;
        }

        #endregion

        #region Protected

        /// <summary>
        /// Releases the unmanaged resources used by the control and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // components is the container the designer passes to the ImageList, so disposing it
            // also disposes the icons; the null check covers a dispose that happens before
            // InitializeComponent has run.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // The base class disposes the child controls, which include treeList.
            base.Dispose(disposing);
        }

        #endregion

        #region Private

        #region Figure Out Where To Dock

        /// <summary>
        /// If the Detail DocumentPanel isnt open, open one
        /// </summary>
        private void CreateDetailDockContentWhereverNeeded()
        {
            // Every analytics and tax case calls this just before AsyncExecuteInContainer, so a
            // host is requested first whenever Settings reports there is none. When a host already
            // exists, nothing is queued, so repeated double-clicks do not stack up hosts the way
            // the Charts entry does.
            if (!Settings.HasActiveDocumentSubPanel)
                Settings.AsyncExecute(delegate
                                          {
                                              return new DockPanelHostDockContent();
                                          });
        }

        #endregion
        /// <summary>
        /// Open a window depending on the node in the Navigator
        /// </summary>
        private void OpenWindow(object sender, EventArgs e)
        {
            // Uses the focused node rather than the node under the mouse. A double-click that
            // lands on empty space still acts on whatever node was last focused, and does nothing
            // if no node is focused.
            TreeListNode currentNode = treeList.FocusedNode;
            if (currentNode == null)
                return;

            // The constructor only ever assigns string Tags or leaves them null, so this cast
            // holds for every node built there.
            string currentNodeTag = (string)currentNode.Tag;

            // Group nodes have no Tag, so they stop here.
            if (currentNodeTag == null)
                return;

            // A Tag with no matching case falls through and does nothing.
            switch (currentNodeTag)
            {
                case "Trades":
                    // The explicit type argument and the delegate forms used below end up with the
                    // same kind of call: in the delegate forms, C# infers the type argument from
                    // the returned object.
                    Settings.AsyncExecuteSingle<TradeListDockContent>(() => new TradeListDockContent());
                    break;
                // Positions and OpenPositions use AsyncExecute, while the other list windows use
                // AsyncExecuteSingle.
                case "Positions":
                    Settings.AsyncExecute(delegate
                                              {
                                                  return new PositionListDockContent();
                                              });
                    break;
                case "PositionsGantt":
                    Settings.AsyncExecuteSingle(delegate
                                              {
                                                  return new PositionGanttDockContent();
                                              });
                    break;
                case "OpenPositions":
                    Settings.AsyncExecute(delegate
                                              {
                                                  return new OpenPositionListDockContent();
                                              });
                    break;
                // Always asks for a new DockPanelHostDockContent, with no check like the one in
                // CreateDetailDockContentWhereverNeeded.
                case "NewChartContainer":
                    Settings.AsyncExecute(delegate
                                              {
                                                  return new DockPanelHostDockContent();
                                              });
                    break;
                case "Instruments":
                    Settings.AsyncExecuteSingle(delegate
                                              {
                                                  return new InstrumentListDockContent();
                                              });
                    break;
                case "InstrumentsWatchlist":
                    Settings.AsyncExecuteSingle(delegate
                                              {
                                                  return new WatchListDockContent();
                                              });
                    break;
                case "InstrumentsBenchmarks":
                    Settings.AsyncExecuteSingle(delegate
                                              {
                                                  return new BenchmarksDockContent();
                                              });
                    break;
                case "Equity":
                    Settings.AsyncExecuteSingle(delegate
                                              {
                                                  return new EquityListDockContent();
                                              });
                    break;
                case "Cash Transactions":
                    Settings.AsyncExecuteSingle(delegate
                                              {
                                                  return new CashTransactionsDockContent();
                                              });
                    break;
                case "Journal":
                    Settings.AsyncExecuteSingle(delegate
                                              {
                                                  return new JournalDockContent();
                                              });
                    break;
                // From here to the end, every case follows the same two steps: make sure a host
                // exists, then ask for the window inside a container.
                case "Performance":
                    CreateDetailDockContentWhereverNeeded();
                    Settings.AsyncExecuteInContainer<PerformanceDockContent>(() => new PerformanceDockContent());
                    break;
                case "TimeOfOpenPositions":
                    CreateDetailDockContentWhereverNeeded();
                    Settings.AsyncExecuteInContainer(delegate
                                                         {
                                                             return new TradeLengthDistributionChartDockContent();
                                                         });
                    break;
                // The only entry under the tax root; it follows the same host-first order as the
                // analytics charts.
                case "CapitalGainsN":
                    CreateDetailDockContentWhereverNeeded();
                    Settings.AsyncExecuteInContainer<CapitalGainsDockContentXtra>(() => new CapitalGainsDockContentXtra());
                    break;
                case "TotalEquity":
                    CreateDetailDockContentWhereverNeeded();
                    Settings.AsyncExecuteInContainer<TotalEquityChartDockContent>(() => new TotalEquityChartDockContent());
                    break;
                case "EquityGainorLoss":
                    CreateDetailDockContentWhereverNeeded();
                    Settings.AsyncExecuteInContainer<EquityGainOrLossChartDockContent>(() => new EquityGainOrLossChartDockContent());
                    break;
                case "Leverage":
                    CreateDetailDockContentWhereverNeeded();
                    Settings.AsyncExecuteInContainer(delegate
                                                         {
                                                             return new LeverageChartDockContent();
                                                         });
                    break;
                case "Drawdown":
                    CreateDetailDockContentWhereverNeeded();
                    Settings.AsyncExecuteInContainer(delegate
                                                         {
                                                             return new DrawDownChartDockContent();
                                                         });
                    break;
                case "Cumulative":
                    CreateDetailDockContentWhereverNeeded();
                    Settings.AsyncExecuteInContainer<ProfitLossCummulativeChartDockContent>(() => new ProfitLossCummulativeChartDockContent());
                    break;
                case "Distribution":
                    CreateDetailDockContentWhereverNeeded();
                    Settings.AsyncExecuteInContainer<ProfitDistributionChartDockContent>(() => new ProfitDistributionChartDockContent());
                    break;
                case "TimeDistribution":
                    CreateDetailDockContentWhereverNeeded();
                    Settings.AsyncExecuteInContainer(delegate
                                                         {
                                                             return new PLTimeDistributionChartDockContent();
                                                         });
                    break;
                case "ProductDistribution":
                    CreateDetailDockContentWhereverNeeded();
                    Settings.AsyncExecuteInContainer<PLProductDistribution>(() => new PLProductDistribution());
                    break;
                case "FilterDistribution":
                    CreateDetailDockContentWhereverNeeded();
                    Settings.AsyncExecuteInContainer<PLFilterDistributionChartDockContent>(() => new PLFilterDistributionChartDockContent());
                    break;
                case "PositionstoTotalEquity":
                    CreateDetailDockContentWhereverNeeded();
                    Settings.AsyncExecuteInContainer(delegate
                                                         {
                                                             return new PositionsToTotalEquityChartDockContent();
                                                         });
                    break;
                case "PositionstoEachOther":
                    CreateDetailDockContentWhereverNeeded();
                    Settings.AsyncExecuteInContainer(delegate
                                                         {
                                                             return new DiversificationPositionsToEachOtherDockContent();
                                                         });
                    break;
                case "RMultipleDistribution":
                    CreateDetailDockContentWhereverNeeded();
                    Settings.AsyncExecuteInContainer<RMultipleNormalDistributionChartdockContent>(() => new RMultipleNormalDistributionChartdockContent());
                    break;
                // This label has to match the Tag set on the R-multiple cumulative node character
                // for character.
                case "RMultipleCumlative":
                    CreateDetailDockContentWhereverNeeded();
                    Settings.AsyncExecuteInContainer(delegate
                                                         {
                                                             return new RMultipleCumulativeChartDockContent();
                                                         });
                    break;
                case "RiskAnalysis":
                    CreateDetailDockContentWhereverNeeded();
                    Settings.AsyncExecuteInContainer<RiskAnalysisDockContent>(() => new RiskAnalysisDockContent());
                    break;
            }
        }

        #endregion
    }
}
