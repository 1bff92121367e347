/*
 * Builds the navigator tree shown in a dock panel and opens the matching view when the user
 * double-clicks an entry. The constructor fills the DevExpress TreeList with three top-level
 * groups. Their tag-less group nodes contain leaf nodes, and each leaf's Tag holds one of the
 * string constants declared in the partial class. treeList_DoubleClick reads the focused node's
 * Tag and switches on it. It calls one of the AppState.DockingService Show methods with the node's
 * image, and falls back to toggling expansion for group nodes. Every image index is routed through
 * OffsetImage, so indexes written in the base numbering of imageCollection1 are converted by
 * AppState.ScaleOffset before the tree uses them.
 */
using System;
using System.Windows.Forms;
using PriraTor.DockSuite.Charts;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList.Columns;
using DevExpress.Utils;
using DevExpress.Data;
using System.Drawing;

namespace PriraTor.DockSuite
{
    public partial class NavigatorDockControl : NavigatorDockControlDesignable
    {
        public NavigatorDockControl()
        {
            // InitializeComponent creates treeList, its single navigator column, imageCollection1
            // and the double-click and help handlers, so it must run before any line below touches
            // those fields.
            InitializeComponent();

            // The designer code appends three empty placeholder nodes. Clearing them here means
            // only the nodes built below appear, and the first root is the views group.
            treeList.Nodes.Clear();

            // A null parent makes this a top-level node. AppendNode gets null data, so the visible
            // text is set afterwards with SetValue on treeListColumnNavigator, the tree's only
            // column. Every node below follows the same pattern.
            TreeListNode nodeRoot = treeList.AppendNode(null, null);
            nodeRoot.SetValue(this.treeListColumnNavigator, StringResources.GetNgViews());
            // Only this first root starts expanded. The reports and tax roots appended later stay
            // collapsed until the user toggles them.
            nodeRoot.Expanded = true;
            // Images come in adjacent pairs in imageCollection1: a .png key for the normal state
            // followed by its .pngsh key for the selected state. For example, 22 and 23 are
            // windows.png and windows.pngsh. Both members of a pair are converted with
            // OffsetImage.
            nodeRoot.ImageIndex = OffsetImage(22);
            nodeRoot.SelectImageIndex = OffsetImage(23);

            // A group node gets no Tag, so a double-click on it reaches the default branch of the
            // switch and only toggles expansion. Children are appended after existing siblings, so
            // the order of these blocks is the order the user sees.
            TreeListNode nodeData = treeList.AppendNode(null, nodeRoot);
            nodeData.SetValue(this.treeListColumnNavigator, StringResources.GetNgInstruments());
            nodeData.ImageIndex = OffsetImage(62);
            nodeData.SelectImageIndex = OffsetImage(63);

            // A leaf node carries a Tag constant that must match a case label in
            // treeList_DoubleClick. A tag without a matching case behaves like a group and only
            // toggles expansion.
            TreeListNode nodeInstruments = treeList.AppendNode(null, nodeData);
            nodeInstruments.SetValue(this.treeListColumnNavigator, StringResources.GetNgAll());
            nodeInstruments.ImageIndex = OffsetImage(62);
            // Tag is set on the node object only. Changing a constant's string value is safe as
            // long as both this assignment and the switch use the same constant.
            nodeInstruments.Tag = CINSTRUMENTS;
            nodeInstruments.SelectImageIndex = OffsetImage(63);

            TreeListNode nodeInstrumentsVertical = treeList.AppendNode(null, nodeData);
            nodeInstrumentsVertical.SetValue(this.treeListColumnNavigator, StringResources.GetNgStockChartsView());
            nodeInstrumentsVertical.ImageIndex = OffsetImage(8);
            nodeInstrumentsVertical.Tag = CINSTRUMENTSVERTICAL;
            nodeInstrumentsVertical.SelectImageIndex = OffsetImage(9);

            TreeListNode nodeInstrumentsBenchmarks = treeList.AppendNode(null, nodeData);
            nodeInstrumentsBenchmarks.SetValue(this.treeListColumnNavigator, StringResources.GetNgBenchmarks());
            nodeInstrumentsBenchmarks.ImageIndex = OffsetImage(58);
            nodeInstrumentsBenchmarks.Tag = CINSTRUMENTSBENCHMARKS;
            nodeInstrumentsBenchmarks.SelectImageIndex = OffsetImage(59);

            TreeListNode nodeInstrumentsWatchlist = treeList.AppendNode(null, nodeData);
            nodeInstrumentsWatchlist.SetValue(this.treeListColumnNavigator, StringResources.GetNgWatchlist());
            nodeInstrumentsWatchlist.ImageIndex = OffsetImage(56);
            nodeInstrumentsWatchlist.Tag = CINSTRUMENTSWATCHLIST;
            nodeInstrumentsWatchlist.SelectImageIndex = OffsetImage(57);

            // nodeData is reused for the next child of the root. The previous node stays in the
            // tree because the tree keeps it, not the variable.
            nodeData = treeList.AppendNode(null, nodeRoot);
            nodeData.SetValue(this.treeListColumnNavigator, StringResources.GetNgTrades());
            // Trades is a leaf placed directly under the root rather than inside a group, so it
            // has a Tag of its own.
            nodeData.Tag = CTRADES;
            nodeData.ImageIndex = OffsetImage(6);
            nodeData.SelectImageIndex = OffsetImage(7);

            nodeData = treeList.AppendNode(null, nodeRoot);
            nodeData.SetValue(this.treeListColumnNavigator, StringResources.GetNgPositions());
            nodeData.ImageIndex = OffsetImage(12);
            nodeData.SelectImageIndex = OffsetImage(13);

            // The "All" leaf under Positions reuses the group's image pair 12/13 and uses the same
            // GetNgAll text as the instruments "All" leaf. The two differ only by their tags.
            TreeListNode nodeAllPositions = treeList.AppendNode(null, nodeData);
            nodeAllPositions.SetValue(this.treeListColumnNavigator, StringResources.GetNgAll());
            nodeAllPositions.ImageIndex = OffsetImage(12);
            nodeAllPositions.SelectImageIndex = OffsetImage(13);
            nodeAllPositions.Tag = CPOSITIONS;

            TreeListNode nodeOpenPositions = treeList.AppendNode(null, nodeData);
            nodeOpenPositions.SetValue(this.treeListColumnNavigator, StringResources.GetNgOpenPositions());
            nodeOpenPositions.ImageIndex = OffsetImage(14);
            nodeOpenPositions.Tag = COPENPOSITIONS;
            nodeOpenPositions.SelectImageIndex = OffsetImage(15);

            TreeListNode nodePositionsGantt = treeList.AppendNode(null, nodeData);
            nodePositionsGantt.SetValue(this.treeListColumnNavigator, StringResources.GetNgPositionsGantt());
            nodePositionsGantt.Tag = CPOSITIONSGANTT;
            nodePositionsGantt.ImageIndex = OffsetImage(54);
            nodePositionsGantt.SelectImageIndex = OffsetImage(55);

            // This Equity leaf opens the equity list. A separate tag-less Equity group with the
            // same text is built under the reports root.
            nodeData = treeList.AppendNode(null, nodeRoot);
            nodeData.SetValue(this.treeListColumnNavigator, StringResources.GetNgEquity());
            nodeData.Tag = CEQUITYLIST;
            nodeData.ImageIndex = OffsetImage(28);
            nodeData.SelectImageIndex = OffsetImage(29);

            nodeData = treeList.AppendNode(null, nodeRoot);
            nodeData.SetValue(this.treeListColumnNavigator, StringResources.GetNgCashTransactions());
            nodeData.Tag = CASHTRANSACTIONS;
            nodeData.ImageIndex = OffsetImage(64);
            nodeData.SelectImageIndex = OffsetImage(65);

            nodeData = treeList.AppendNode(null, nodeRoot);
            nodeData.SetValue(this.treeListColumnNavigator, StringResources.GetNgJournal());
            nodeData.Tag = MASTERJOURNAL;
            nodeData.ImageIndex = OffsetImage(66);
            nodeData.SelectImageIndex = OffsetImage(67);

            nodeData = treeList.AppendNode(null, nodeRoot);
            nodeData.SetValue(this.treeListColumnNavigator, StringResources.GetNgTradingPlans());
            nodeData.Tag = CTRADINGPLAN;
            nodeData.ImageIndex = OffsetImage(68);
            nodeData.SelectImageIndex = OffsetImage(69);

            nodeData = treeList.AppendNode(null, nodeRoot);
            nodeData.SetValue(this.treeListColumnNavigator, StringResources.GetNgPositionSizeCalculator());
            nodeData.Tag = POSITIONSIZER;
            nodeData.ImageIndex = OffsetImage(76);
            nodeData.SelectImageIndex = OffsetImage(77);

            // The new report page tag is handled by ShowNewChartContainer, which takes no generic
            // dock content type, unlike the other leaves.
            nodeData = treeList.AppendNode(null, nodeRoot);
            nodeData.SetValue(this.treeListColumnNavigator, StringResources.GetNgNewReportPage());
            nodeData.Tag = CNEWCHARTCONTAINER;
            nodeData.ImageIndex = OffsetImage(8);
            nodeData.SelectImageIndex = OffsetImage(9);

            // Second top-level root, holding the report groups. It has no Tag, so a double-click
            // toggles it.
            TreeListNode nodeCharts = treeList.AppendNode(null, null);
            nodeCharts.SetValue(this.treeListColumnNavigator, StringResources.GetNgReports());
            nodeCharts.ImageIndex = OffsetImage(8);
            nodeCharts.SelectImageIndex = OffsetImage(9);

            // Statistics group under the reports root. Its leaves open chart dock contents through
            // ShowChartDockContent.
            TreeListNode nodePerformance = treeList.AppendNode(null, nodeCharts);
            nodePerformance.SetValue(this.treeListColumnNavigator, StringResources.GetNgStatistics());
            nodePerformance.ImageIndex = OffsetImage(26);
            nodePerformance.SelectImageIndex = OffsetImage(27);

            nodeData = treeList.AppendNode(null, nodePerformance);
            nodeData.SetValue(this.treeListColumnNavigator, StringResources.GetNgPerformance());
            nodeData.ImageIndex = OffsetImage(40);
            nodeData.Tag = CPERFORMANCE;
            nodeData.SelectImageIndex = OffsetImage(41);

            nodeData = treeList.AppendNode(null, nodePerformance);
            nodeData.SetValue(this.treeListColumnNavigator, StringResources.GetNgTimeOfOpenPositions());
            nodeData.ImageIndex = OffsetImage(20);
            nodeData.Tag = CTIMEOFOPENPOISITONS;
            nodeData.SelectImageIndex = OffsetImage(21);

            TreeListNode nodePivotGrid = treeList.AppendNode(null, nodePerformance);
            nodePivotGrid.SetValue(this.treeListColumnNavigator, StringResources.GetNgPivotGrid());
            nodePivotGrid.Tag = CPIVOTGRID;
            nodePivotGrid.ImageIndex = OffsetImage(72);
            nodePivotGrid.SelectImageIndex = OffsetImage(73);

            TreeListNode nodeNumberOfPositions = treeList.AppendNode(null, nodePerformance);
            nodeNumberOfPositions.SetValue(this.treeListColumnNavigator, StringResources.GetChNumberOfPositions());
            nodeNumberOfPositions.Tag = CNUMBEROFPOSITIONS;
            nodeNumberOfPositions.ImageIndex = OffsetImage(78);
            nodeNumberOfPositions.SelectImageIndex = OffsetImage(79);

            TreeListNode nodeTracker = treeList.AppendNode(null, nodePerformance);
            nodeTracker.SetValue(this.treeListColumnNavigator, StringResources.GetNgTracker());
            nodeTracker.Tag = CTRACKER;
            // Normal and selected images share index 84 because key 84
            // (BottomLeftHorizontalOutside.png) has no .pngsh partner in the collection.
            nodeTracker.ImageIndex = OffsetImage(84);
            nodeTracker.SelectImageIndex = OffsetImage(84);

            TreeListNode nodeDividends = treeList.AppendNode(null, nodePerformance);
            nodeDividends.SetValue(this.treeListColumnNavigator, StringResources.GetNgDividends());
            nodeDividends.Tag = CDIVIDENDS;
            // Index 85 is the "exponential" gallery image inserted by the designer. Like 84, it
            // has no selected-state partner, so the same index serves both states.
            nodeDividends.ImageIndex = OffsetImage(85);
            nodeDividends.SelectImageIndex = OffsetImage(85);

            // Group for equity-over-time charts. The variable nodePerformanceOverTime is
            // reassigned below for each following report group.
            TreeListNode nodePerformanceOverTime = treeList.AppendNode(null, nodeCharts);
            nodePerformanceOverTime.SetValue(this.treeListColumnNavigator, StringResources.GetNgEquity());
            nodePerformanceOverTime.ImageIndex = OffsetImage(26);
            nodePerformanceOverTime.SelectImageIndex = OffsetImage(27);

            nodeData = treeList.AppendNode(null, nodePerformanceOverTime);
            nodeData.SetValue(this.treeListColumnNavigator, StringResources.GetNgEquityHistory());
            nodeData.ImageIndex = OffsetImage(28);
            nodeData.Tag = CTOTALEQUITY;
            nodeData.SelectImageIndex = OffsetImage(29);

            nodeData = treeList.AppendNode(null, nodePerformanceOverTime);
            nodeData.SetValue(this.treeListColumnNavigator, StringResources.GetNgEquityGainOrLoss());
            nodeData.Tag = CEQUITYGAINORLOSS;
            nodeData.ImageIndex = OffsetImage(34);
            nodeData.SelectImageIndex = OffsetImage(35);

            nodeData = treeList.AppendNode(null, nodePerformanceOverTime);
            nodeData.SetValue(this.treeListColumnNavigator, StringResources.GetNgEquityPivotTable());
            nodeData.Tag = CEQUITYPIVOT;
            nodeData.ImageIndex = OffsetImage(74);
            nodeData.SelectImageIndex = OffsetImage(75);

            nodeData = treeList.AppendNode(null, nodePerformanceOverTime);
            nodeData.SetValue(this.treeListColumnNavigator, StringResources.GetNgLeverage());
            nodeData.Tag = CLEVERAGE;
            nodeData.ImageIndex = OffsetImage(0);
            nodeData.SelectImageIndex = OffsetImage(1);

            nodeData = treeList.AppendNode(null, nodePerformanceOverTime);
            nodeData.SetValue(this.treeListColumnNavigator, StringResources.GetNgDrawdown());
            nodeData.Tag = CDRAWDOWN;
            nodeData.ImageIndex = OffsetImage(38);
            nodeData.SelectImageIndex = OffsetImage(39);

            // nodePerformanceOverTime now points at the P&L group. The Equity group built above
            // keeps its children.
            nodePerformanceOverTime = treeList.AppendNode(null, nodeCharts);
            nodePerformanceOverTime.SetValue(this.treeListColumnNavigator, StringResources.GetNgPl());
            nodePerformanceOverTime.ImageIndex = OffsetImage(26);
            nodePerformanceOverTime.SelectImageIndex = OffsetImage(27);

            nodeData = treeList.AppendNode(null, nodePerformanceOverTime);
            nodeData.SetValue(this.treeListColumnNavigator, StringResources.GetNgCumulative());
            nodeData.Tag = CCUMULATIVE;
            nodeData.ImageIndex = OffsetImage(30);
            nodeData.SelectImageIndex = OffsetImage(31);

            nodeData = treeList.AppendNode(null, nodePerformanceOverTime);
            nodeData.SetValue(this.treeListColumnNavigator, StringResources.GetNgCumulativeCount());
            nodeData.Tag = CCUMULATIVE_N;
            nodeData.ImageIndex = OffsetImage(30);
            nodeData.SelectImageIndex = OffsetImage(31);

            nodeData = treeList.AppendNode(null, nodePerformanceOverTime);
            nodeData.SetValue(this.treeListColumnNavigator, StringResources.GetNgDistribution());
            nodeData.Tag = CDISTRIBUTION;
            nodeData.ImageIndex = OffsetImage(32);
            nodeData.SelectImageIndex = OffsetImage(33);

            nodeData = treeList.AppendNode(null, nodePerformanceOverTime);
            nodeData.SetValue(this.treeListColumnNavigator, StringResources.GetNgTimeDistribution());
            nodeData.Tag = CTIMEDISTRIBUTION;
            nodeData.ImageIndex = OffsetImage(20);
            nodeData.SelectImageIndex = OffsetImage(21);

            nodeData = treeList.AppendNode(null, nodePerformanceOverTime);
            nodeData.SetValue(this.treeListColumnNavigator, StringResources.GetNgInstrumentDistribution());
            nodeData.Tag = CPRODUCTDISTRIBUTION;
            nodeData.ImageIndex = OffsetImage(42);
            nodeData.SelectImageIndex = OffsetImage(43);

            nodeData = treeList.AppendNode(null, nodePerformanceOverTime);
            nodeData.SetValue(this.treeListColumnNavigator, StringResources.GetNgFilterDistribution());
            nodeData.Tag = CFILTERDISTRIBUTION;
            nodeData.ImageIndex = OffsetImage(50);
            nodeData.SelectImageIndex = OffsetImage(51);

            nodeData = treeList.AppendNode(null, nodePerformanceOverTime);
            nodeData.SetValue(this.treeListColumnNavigator, StringResources.GetNgPointDistribution());
            nodeData.Tag = CPNLPOINTS;
            nodeData.ImageIndex = OffsetImage(20);
            nodeData.SelectImageIndex = OffsetImage(21);

            nodeData = treeList.AppendNode(null, nodePerformanceOverTime);
            nodeData.SetValue(this.treeListColumnNavigator, StringResources.GetChBySpreadType());
            nodeData.Tag = CSPREADTYPE;
            nodeData.ImageIndex = OffsetImage(62);
            nodeData.SelectImageIndex = OffsetImage(63);

            // Price action group holding the MAE and MFE versus trade outcome leaves.
            nodePerformanceOverTime = treeList.AppendNode(null, nodeCharts);
            nodePerformanceOverTime.SetValue(this.treeListColumnNavigator, StringResources.GetNgPriceAction());
            nodePerformanceOverTime.ImageIndex = OffsetImage(26);
            nodePerformanceOverTime.SelectImageIndex = OffsetImage(27);

            nodeData = treeList.AppendNode(null, nodePerformanceOverTime);
            nodeData.SetValue(this.treeListColumnNavigator, StringResources.GetChMaeVsTradeOutcome());
            nodeData.Tag = CMAE_Outcome;
            nodeData.ImageIndex = OffsetImage(82);
            nodeData.SelectImageIndex = OffsetImage(83);

            nodeData = treeList.AppendNode(null, nodePerformanceOverTime);
            nodeData.SetValue(this.treeListColumnNavigator, StringResources.GetChMfeVsTradeOutcome());
            nodeData.Tag = CMFE_Outcome;
            nodeData.ImageIndex = OffsetImage(80);
            nodeData.SelectImageIndex = OffsetImage(81);

            nodePerformanceOverTime = treeList.AppendNode(null, nodeCharts);
            nodePerformanceOverTime.SetValue(this.treeListColumnNavigator, StringResources.GetNgDiversification());
            nodePerformanceOverTime.ImageIndex = OffsetImage(26);
            nodePerformanceOverTime.SelectImageIndex = OffsetImage(27);

            nodeData = treeList.AppendNode(null, nodePerformanceOverTime);
            nodeData.SetValue(this.treeListColumnNavigator, StringResources.GetNgPositionTotalEquity());
            nodeData.Tag = CPOSITIONSTOTOTALEQUITY;
            nodeData.ImageIndex = OffsetImage(36);
            nodeData.SelectImageIndex = OffsetImage(37);

            nodeData = treeList.AppendNode(null, nodePerformanceOverTime);
            nodeData.SetValue(this.treeListColumnNavigator, StringResources.GetNgPositionEachOther());
            nodeData.Tag = CPOSITIONSTOEACHOTHER;
            nodeData.ImageIndex = OffsetImage(2);
            nodeData.SelectImageIndex = OffsetImage(3);

            nodePerformanceOverTime = treeList.AppendNode(null, nodeCharts);
            nodePerformanceOverTime.SetValue(this.treeListColumnNavigator, StringResources.GetNgRisk());
            nodePerformanceOverTime.ImageIndex = OffsetImage(26);
            nodePerformanceOverTime.SelectImageIndex = OffsetImage(27);

            nodeData = treeList.AppendNode(null, nodePerformanceOverTime);
            nodeData.SetValue(this.treeListColumnNavigator, StringResources.GetNgAnalysis());
            nodeData.Tag = CRISKANALYSIS;
            nodeData.ImageIndex = OffsetImage(60);
            nodeData.SelectImageIndex = OffsetImage(61);

            nodeData = treeList.AppendNode(null, nodePerformanceOverTime);
            nodeData.SetValue(this.treeListColumnNavigator, StringResources.GetNgRMultipleDistribution());
            nodeData.Tag = CRMULTIPLEDISTRIBUTION;
            nodeData.ImageIndex = OffsetImage(48);
            nodeData.SelectImageIndex = OffsetImage(49);

            nodeData = treeList.AppendNode(null, nodePerformanceOverTime);
            nodeData.SetValue(this.treeListColumnNavigator, StringResources.GetNgRMultipleCumulative());
            nodeData.Tag = CRMULTIPLECUMLATIVE;
            nodeData.ImageIndex = OffsetImage(52);
            nodeData.SelectImageIndex = OffsetImage(53);

            nodePerformanceOverTime = treeList.AppendNode(null, nodeCharts);
            nodePerformanceOverTime.SetValue(this.treeListColumnNavigator, StringResources.GetNgPositionJournals());
            nodePerformanceOverTime.ImageIndex = OffsetImage(26);
            nodePerformanceOverTime.SelectImageIndex = OffsetImage(27);

            nodeData = treeList.AppendNode(null, nodePerformanceOverTime);
            nodeData.SetValue(this.treeListColumnNavigator, StringResources.GetNgCombined());
            nodeData.Tag = CCOMBINEDJOURNAL;
            nodeData.ImageIndex = OffsetImage(74);
            nodeData.SelectImageIndex = OffsetImage(75);

            // nodeCharts is reused for the third top-level root, the tax group, which is appended
            // after the reports root and so appears last.
            nodeCharts = treeList.AppendNode(null, null);
            nodeCharts.SetValue(this.treeListColumnNavigator, StringResources.GetNgTax());
            nodeCharts.ImageIndex = OffsetImage(44);
            nodeCharts.SelectImageIndex = OffsetImage(45);

            nodeData = treeList.AppendNode(null, nodeCharts);
            nodeData.SetValue(this.treeListColumnNavigator, StringResources.GetNgTaxReport());
            // The tax report leaf is opened with ShowDocumentDockContent in the switch, not with
            // ShowChartDockContent.
            nodeData.Tag = CADVANCEDTAXREPORT;
            nodeData.ImageIndex = OffsetImage(46);
            nodeData.SelectImageIndex = OffsetImage(47);
        }

        /// <summary>
        /// Attached to HelpRequested in the designer code. It passes this control and a fixed topic
        /// string to AppState.ShowHelpForControl.
        /// </summary>
        void NavigatorDockContent_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            AppState.ShowHelpForControl(this, "Navigator window");
        }

        private void EnsureActiveSubPanel()
        {
        }

        /// <summary>
        /// The panel title is fetched from StringResources on every read, so it always reflects the
        /// current resource lookup rather than a stored value.
        /// </summary>
        public override String PanelText
        {
            get
            {
                return StringResources.GetNgNavigator();
            }
        }

        /// <summary>
        /// Attached to treeList.DoubleClick in the designer code. It acts on the focused node, not
        /// on a hit test of the mouse position, and chooses the action purely from that node's Tag.
        /// </summary>
        private void treeList_DoubleClick(object sender, EventArgs e)
        {
            // FocusedNode is null when nothing is focused, for example on an empty tree. Returning
            // early keeps the image lookup below from dereferencing null.
            TreeListNode selectedNode = treeList.FocusedNode;
            if (selectedNode == null)
                return;
            DeOffsetImage(selectedNode.ImageIndex);
            // The node's ImageIndex was stored already converted by OffsetImage. Indexing
            // imageCollection1 with it therefore yields the image the tree displays for that node,
            // and this image is handed to whichever Show call runs below.
            Image selectedImage = this.imageCollection1.Images[selectedNode.ImageIndex];

            if (selectedNode != null)
            {
                // Every Tag assigned in the constructor is either a string constant or null, so
                // the cast succeeds. A switch on a null string matches no case label, which sends
                // tag-less group nodes to default. Matching is exact, case-sensitive string
                // equality against the constants.
                switch ((string)selectedNode.Tag)
                {
                    #region Data
                    // Each case selects the dock content type through the generic argument of a
                    // DockingService method. Which of the Show methods a tag uses is fixed here,
                    // so adding a navigator entry needs a node with a new Tag and a case here.
                    case CTRADES:
                        AppState.DockingService.ShowDockContent<TradeListDockContent>(selectedImage);
                        break;
                    case CPOSITIONS:
                        // Positions and open positions use ShowDocumentDockContent, as does the
                        // tax report. The other data entries use ShowDockContent.
                        AppState.DockingService.ShowDocumentDockContent<PositionListDockContent>(selectedImage);
                        break;
                    case CPOSITIONSGANTT:
                        AppState.DockingService.ShowDockContent<PositionGanttDockContent>(selectedImage);
                        break;
                    case COPENPOSITIONS:
                        AppState.DockingService.ShowDocumentDockContent<OpenPositionListDockContent>(selectedImage);
                        break;
                    case CNEWCHARTCONTAINER:
                        // The only branch that passes no content type; DockingService decides what
                        // container to create from the image alone.
                        AppState.DockingService.ShowNewChartContainer(selectedImage);
                        break;
                    case CINSTRUMENTS:
                        AppState.DockingService.ShowDockContent<InstrumentListDockContent>(selectedImage);
                        break;
                    case CINSTRUMENTSVERTICAL:
                        AppState.DockingService.ShowDockContent<VerticalInstrumentsViewDockPanel>(selectedImage);
                        break;
                    case CINSTRUMENTSWATCHLIST:
                        AppState.DockingService.ShowDockContent<WatchListDockContent>(selectedImage);
                        break;
                    case CINSTRUMENTSBENCHMARKS:
                        AppState.DockingService.ShowDockContent<BenchmarksDockContent>(selectedImage);
                        break;
                    case CEQUITYLIST:
                        AppState.DockingService.ShowDockContent<EquityListDockContent>(selectedImage);
                        break;
                    case CASHTRANSACTIONS:
                        AppState.DockingService.ShowDockContent<CashTransactionsDockContent>(selectedImage);
                        break;
                    case RISK_DASHBOARD:
                        AppState.DockingService.ShowDockContent<RiskDashboardDockContent>(selectedImage);
                        break;
                    case MASTERJOURNAL:
                        AppState.DockingService.ShowDockContent<JournalDockContent>(selectedImage);
                        break;
                    case CTRADINGPLAN:
                        AppState.DockingService.ShowDockContent<TradingPlanDockContent>(selectedImage);
                        break;
                    case POSITIONSIZER:
                        AppState.DockingService.ShowDockContent<PositionSizerDockContent>(selectedImage);
                        break;
                    #endregion
                    #region Performance over time charts
                    // Statistics and chart entries from here on go through ShowChartDockContent
                    // with the chart dock content type as generic argument.
                    case CPIVOTGRID:
                        AppState.DockingService.ShowChartDockContent<PivotGridChartDockContent>(selectedImage);
                        break;
                    case CPERFORMANCE:
                        AppState.DockingService.ShowChartDockContent<PerformanceDockContent>(selectedImage);
                        break;
                    case CTRACKER:
                        AppState.DockingService.ShowChartDockContent<TrackerChartDockContent>(selectedImage);
                        break;
                    case CDIVIDENDS:
                        AppState.DockingService.ShowChartDockContent<DividendsChartDockContent>(selectedImage);
                        break;
                    case CTIMEOFOPENPOISITONS:
                        AppState.DockingService.ShowChartDockContent<TradeLenghtDistributionXtraChartDockContent>(selectedImage);
                        break;
                    case CNUMBEROFPOSITIONS:
                        AppState.DockingService.ShowChartDockContent<NumberOfPositionsXtraChartDockContent>(selectedImage);
                        break;
                    #endregion
                    #region Account equity
                    case CCAPITALGAINSN:
                        AppState.DockingService.ShowChartDockContent<CapitalGainsDockContentXtra>(selectedImage);
                        break;
                    case CDIVIDENDREPORT:
                        AppState.DockingService.ShowChartDockContent<DividendsAndInterestsDockContentXtra>(selectedImage);
                        break;
                    case CADVANCEDTAXREPORT:
                        // The tax report is the one entry in this region shown with
                        // ShowDocumentDockContent instead of ShowChartDockContent.
                        AppState.DockingService.ShowDocumentDockContent<AdvancedTaxReportDockContent>(selectedImage);
                        break;
                    case CTOTALEQUITY:
                        AppState.DockingService.ShowChartDockContent<TotalEquityXtraChartDockContent>(selectedImage);
                        break;
                    case CEQUITYGAINORLOSS:
                        AppState.DockingService.ShowChartDockContent<EquityGainOrLossXtraChartDockContent>(selectedImage);
                        break;
                    case CEQUITYPIVOT:
                        AppState.DockingService.ShowChartDockContent<EquityPivotGridChartDockContent>(selectedImage);
                        break;
                    case CLEVERAGE:
                        AppState.DockingService.ShowChartDockContent<LeverageXtraChartDockContent>(selectedImage);
                        break;
                    case CDRAWDOWN:
                        AppState.DockingService.ShowChartDockContent<DrawdownXtraChartDockContent>(selectedImage);
                        break;
                    #endregion
                    #region Distribution
                    case CCUMULATIVE:
                        AppState.DockingService.ShowChartDockContent<CumulativePnLXtraChartDockContent>(selectedImage);
                        break;
                    case CCUMULATIVE_N:
                        AppState.DockingService.ShowChartDockContent<CumulativePnLNumberXtraChartDockContent>(selectedImage);
                        break;
                    case CDISTRIBUTION:
                        AppState.DockingService.ShowChartDockContent<ProfitDistributionXtraChartDockContent>(selectedImage);
                        break;
                    case CTIMEDISTRIBUTION:
                        AppState.DockingService.ShowChartDockContent<PnLTimeDistributionXtraChartDockContent>(selectedImage);
                        break;
                    case CSPREADTYPE:
                        AppState.DockingService.ShowChartDockContent<SpreadTypeDistributionXtraChartDockContent>(selectedImage);
                        break;
                    case CPRODUCTDISTRIBUTION:
                        AppState.DockingService.ShowChartDockContent<InstrumentDistributionXtraChartDockContent>(selectedImage);
                        break;
                    case CFILTERDISTRIBUTION:
                        AppState.DockingService.ShowChartDockContent<FilterDistributionXtraChartDockContent>(selectedImage);
                        break;
                    case CPNLPOINTS:
                        AppState.DockingService.ShowChartDockContent<PointDistributionXtraChartDockContent>(selectedImage);
                        break;
                    #endregion
                    #region Win/loss
                    case CMAE_Outcome:
                        AppState.DockingService.ShowChartDockContent<MaeVsTradeOutcomeXtraChartDockContent>(selectedImage);
                        break;
                    case CMFE_Outcome:
                        AppState.DockingService.ShowChartDockContent<MfeVsTradeOutcomeXtraChartDockContent>(selectedImage);
                        break;
                    #endregion
                    #region Positions
                    case CPOSITIONSTOTOTALEQUITY:
                        AppState.DockingService.ShowChartDockContent<PositionsToTotalEquityXtraChartDockContent>(selectedImage);
                        break;
                    case CPOSITIONSTOEACHOTHER:
                        AppState.DockingService.ShowChartDockContent<PositionsToEachOtherXtraChartDockContent>(selectedImage);
                        break;
                    #endregion
                    #region Risk analysis
                    case CRMULTIPLEDISTRIBUTION:
                        AppState.DockingService.ShowChartDockContent<RMultipleDistributionXtraChartDockContent>(selectedImage);
                        break;
                    case CRMULTIPLECUMLATIVE:
                        AppState.DockingService.ShowChartDockContent<RMultipleCumulativeXtraChartDockContent>(selectedImage);
                        break;
                    case CRISKANALYSIS:
                        AppState.DockingService.ShowChartDockContent<RiskAnalysisDockContent>(selectedImage);
                        break;
                    #endregion
                    #region Combined Journal
                    case CCOMBINEDJOURNAL:
                        // The combined journal leaf sits under the reports root and is also shown
                        // through ShowChartDockContent.
                        AppState.DockingService.ShowChartDockContent<CombinedPositionDocuments>(selectedImage);
                        break;
                    #endregion
                    // Reached by group nodes, whose Tag is null, and by any tag without a case.
                    // The designer turns off OptionsBehavior.AllowExpandOnDblClick, so this manual
                    // toggle is the only way a double-click expands or collapses a node.
                    default:
                        // Flips the current state: a collapsed group opens and an expanded one
                        // closes on each double-click.
                        selectedNode.Expanded = !selectedNode.Expanded;
                        break;
                }
            }
        }

        /// <summary>
        /// Converts an index written in the base numbering of imageCollection1 (keys 0 to 85) into
        /// the index the tree should use. The designer fills keys 0 to 257 in three blocks of 86:
        /// base names, _144DPI names and _192DPI names, in the same order.
        /// </summary>
        private int OffsetImage(int imageIndex)
        {
            // The collection's current count (258 with the designer's keys) and 3 are passed along
            // with the base index. Any change to the block layout in the collection must keep
            // these arguments consistent with AppState.ScaleOffset.
            return AppState.ScaleOffset(imageIndex, imageCollection1.Images.Count, 3);
        }

        /// <summary>
        /// Reverses OffsetImage by removing whatever AppState.ScaleOffset yields for base index 0
        /// with the same count and 3.
        /// </summary>
        private int DeOffsetImage(int imageIndex)
        {
            // For example, if ScaleOffset(0, 258, 3) returned 86 and a node's stored index were
            // 94, this would return 8, the base index of chart.png.
            return imageIndex - AppState.ScaleOffset(0, imageCollection1.Images.Count, 3);
        }
    }
}
