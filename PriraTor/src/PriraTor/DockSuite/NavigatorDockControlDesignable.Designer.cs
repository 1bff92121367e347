namespace PriraTor.DockSuite
{
    public partial class NavigatorDockControl
    {
        private const string CTRADES = "Trades";
        private const string CPOSITIONS = "Positions";
        private const string CPOSITIONSGANTT = "PositionsGantt";
        private const string COPENPOSITIONS = "OpenPositions";
        private const string CPIVOTGRID = "PivotGrid";
        private const string CNEWCHARTCONTAINER = "NewChartContainer";
        private const string CINSTRUMENTS = "Instruments";
        private const string CINSTRUMENTSVERTICAL = "InstrumentsVertical";
        private const string CINSTRUMENTSBENCHMARKS = "InstrumentsBenchmarks";
        private const string CINSTRUMENTSWATCHLIST = "InstrumentsWatchlist";
        private const string CEQUITYLIST = "Equity";
        private const string CASHTRANSACTIONS = "Cash Transactions";
        private const string RISK_DASHBOARD = "Risk Dashboard";
        private const string MASTERJOURNAL = "Journal";
        private const string CPERFORMANCE = "Performance";
        private const string CTIMEOFOPENPOISITONS = "TimeOfOpenPositions";
        private const string CTRACKER = "Tracker";
        private const string CDIVIDENDS = "Dividends";
        private const string CCAPITALGAINSN = "CapitalGainsN";
        private const string CDIVIDENDREPORT = "Dividend report";
        private const string CADVANCEDTAXREPORT = "AdvancedTaxReport";
        private const string CTOTALEQUITY = "TotalEquity";
        private const string CTOTALEQUITY_XTRA = "TotalEquity_Xtra";
        private const string CEQUITYGAINORLOSS = "EquityGainorLoss";
        private const string CEQUITYPIVOT = "EquityPivot";
        private const string CLEVERAGE = "Leverage";
        private const string CDRAWDOWN = "Drawdown";
        private const string CCUMULATIVE = "Cumulative";
        private const string CCUMULATIVE_N = "Cumulative_N";
        private const string CDISTRIBUTION = "Distribution";
        private const string CTIMEDISTRIBUTION = "TimeDistribution";
        private const string CPRODUCTDISTRIBUTION = "ProductDistribution";
        private const string CFILTERDISTRIBUTION = "FilterDistribution";
        private const string CSPREADTYPE = "SpreadTypeDistribution";
        private const string CPOSITIONSTOTOTALEQUITY = "PositionstoTotalEquity";
        private const string CPOSITIONSTOEACHOTHER = "PositionstoEachOther";
        private const string CRMULTIPLEDISTRIBUTION = "RMultipleDistribution";
        private const string CRMULTIPLECUMLATIVE = "RMultipleCumlative";
        private const string CRISKANALYSIS = "RiskAnalysis";
        private const string CTRADINGPLAN = "TradingPlan";
        private const string CCOMBINEDJOURNAL = "CombinedJournal";
        private const string POSITIONSIZER = "PositionSizer";
        private const string CNUMBEROFPOSITIONS = "NumberOfPositions";
        private const string CPNLPOINTS = "PNLPOINTS";
        private const string CMFE_Outcome = "MFE_OUTCOME";
        private const string CMAE_Outcome = "MAE_OUTCOME";

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NavigatorDockControl));
            this.treeList = new DevExpress.XtraTreeList.TreeList();
            this.treeListColumnNavigator = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.repositoryItemTextEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
            this.imageCollection1 = new DevExpress.Utils.ImageCollection(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.treeList)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.imageCollection1)).BeginInit();
            this.SuspendLayout();
            this.treeList.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.treeList.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
            this.treeListColumnNavigator});
            this.treeList.DataSource = null;
            resources.ApplyResources(this.treeList, "treeList");
            this.treeList.Name = "treeList";
            this.treeList.BeginUnboundLoad();
            this.treeList.AppendNode(new object[] {
            null}, -1);
            this.treeList.AppendNode(new object[] {
            null}, 0);
            this.treeList.AppendNode(new object[] {
            null}, -1);
            this.treeList.EndUnboundLoad();
            this.treeList.OptionsBehavior.AllowExpandOnDblClick = false;
            this.treeList.OptionsBehavior.Editable = false;
            this.treeList.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.treeList.OptionsView.ShowColumns = false;
            this.treeList.OptionsView.ShowHorzLines = false;
            this.treeList.OptionsView.ShowIndicator = false;
            this.treeList.OptionsView.ShowVertLines = false;
            this.treeList.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemTextEdit1});
            this.treeList.SelectImageList = this.imageCollection1;
            this.treeList.DoubleClick += new System.EventHandler(this.treeList_DoubleClick);
            // 
            // treeListColumnNavigator
            // 
            resources.ApplyResources(this.treeListColumnNavigator, "treeListColumnNavigator");
            this.treeListColumnNavigator.ColumnEdit = this.repositoryItemTextEdit1;
            this.treeListColumnNavigator.FieldName = "Navigator";
            this.treeListColumnNavigator.Name = "treeListColumnNavigator";
            this.treeListColumnNavigator.OptionsColumn.AllowFocus = false;
            this.treeListColumnNavigator.OptionsColumn.AllowMove = false;
            this.treeListColumnNavigator.OptionsColumn.AllowMoveToCustomizationForm = false;
            this.treeListColumnNavigator.OptionsColumn.ShowInCustomizationForm = false;
            // 
            // repositoryItemTextEdit1
            // 
            resources.ApplyResources(this.repositoryItemTextEdit1, "repositoryItemTextEdit1");
            this.repositoryItemTextEdit1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.repositoryItemTextEdit1.Name = "repositoryItemTextEdit1";
            // imageCollection1
            // 
            resources.ApplyResources(this.imageCollection1, "imageCollection1");
            this.imageCollection1.ImageStream = ((DevExpress.Utils.ImageCollectionStreamer)(resources.GetObject("imageCollection1.ImageStream")));
            this.imageCollection1.IsDpiAware = DevExpress.Utils.DefaultBoolean.False;
            this.imageCollection1.Images.SetKeyName(0, "percent.png");
            this.imageCollection1.Images.SetKeyName(1, "percent.pngsh");
            this.imageCollection1.Images.SetKeyName(2, "pie-chart.png");
            this.imageCollection1.Images.SetKeyName(3, "pie-chart.pngsh");
            this.imageCollection1.Images.SetKeyName(4, "row.png");
            this.imageCollection1.Images.SetKeyName(5, "row.pngsh");
            this.imageCollection1.Images.SetKeyName(6, "table.png");
            this.imageCollection1.Images.SetKeyName(7, "table.pngsh");
            this.imageCollection1.Images.SetKeyName(8, "chart.png");
            this.imageCollection1.Images.SetKeyName(9, "chart.pngsh");
            this.imageCollection1.Images.SetKeyName(10, "window_gear.png");
            this.imageCollection1.Images.SetKeyName(11, "window_gear.pngsh");
            this.imageCollection1.Images.SetKeyName(12, "table_selection_all.png");
            this.imageCollection1.Images.SetKeyName(13, "table_selection_all.pngsh");
            this.imageCollection1.Images.SetKeyName(14, "table_selection_row.png");
            this.imageCollection1.Images.SetKeyName(15, "table_selection_row.pngsh");
            this.imageCollection1.Images.SetKeyName(16, "moneybag.png");
            this.imageCollection1.Images.SetKeyName(17, "moneybag.pngsh");
            this.imageCollection1.Images.SetKeyName(18, "money2.png");
            this.imageCollection1.Images.SetKeyName(19, "money2.pngsh");
            this.imageCollection1.Images.SetKeyName(20, "dot-chart.png");
            this.imageCollection1.Images.SetKeyName(21, "dot-chart.pngsh");
            this.imageCollection1.Images.SetKeyName(22, "windows.png");
            this.imageCollection1.Images.SetKeyName(23, "windows.pngsh");
            this.imageCollection1.Images.SetKeyName(24, "gear_view.png");
            this.imageCollection1.Images.SetKeyName(25, "gear_view.pngsh");
            this.imageCollection1.Images.SetKeyName(26, "gears.png");
            this.imageCollection1.Images.SetKeyName(27, "gears.pngsh");
            this.imageCollection1.Images.SetKeyName(28, "money.png");
            this.imageCollection1.Images.SetKeyName(29, "money.pngsh");
            this.imageCollection1.Images.SetKeyName(30, "hand_money.png");
            this.imageCollection1.Images.SetKeyName(31, "hand_money.pngsh");
            this.imageCollection1.Images.SetKeyName(32, "chart_percent.png");
            this.imageCollection1.Images.SetKeyName(33, "chart_percent.pngsh");
            this.imageCollection1.Images.SetKeyName(34, "column-chart.png");
            this.imageCollection1.Images.SetKeyName(35, "column-chart.pngsh");
            this.imageCollection1.Images.SetKeyName(36, "column-chart_progress.png");
            this.imageCollection1.Images.SetKeyName(37, "column-chart_progress.pngsh");
            this.imageCollection1.Images.SetKeyName(38, "down_minus.png");
            this.imageCollection1.Images.SetKeyName(39, "down_minus.pngsh");
            this.imageCollection1.Images.SetKeyName(40, "target3.png");
            this.imageCollection1.Images.SetKeyName(41, "target3.pngsh");
            this.imageCollection1.Images.SetKeyName(42, "column-chart_rotated.png");
            this.imageCollection1.Images.SetKeyName(43, "column-chart-rotated.pngsh");
            this.imageCollection1.Images.SetKeyName(44, "paragraph.png");
            this.imageCollection1.Images.SetKeyName(45, "paragraph.pngsh");
            this.imageCollection1.Images.SetKeyName(46, "money_envelope.png");
            this.imageCollection1.Images.SetKeyName(47, "money_envelope.pngsh");
            this.imageCollection1.Images.SetKeyName(48, "diamond.png");
            this.imageCollection1.Images.SetKeyName(49, "diamond.pngsh");
            this.imageCollection1.Images.SetKeyName(50, "funnel_up.png");
            this.imageCollection1.Images.SetKeyName(51, "funnel_up.pngsh");
            this.imageCollection1.Images.SetKeyName(52, "text_sum.png");
            this.imageCollection1.Images.SetKeyName(53, "text_sum.pngsh");
            this.imageCollection1.Images.SetKeyName(54, "gantt-chart.png");
            this.imageCollection1.Images.SetKeyName(55, "gantt-chart.pngsh");
            this.imageCollection1.Images.SetKeyName(56, "document_chart.png");
            this.imageCollection1.Images.SetKeyName(57, "document_chart.pngsh");
            this.imageCollection1.Images.SetKeyName(58, "environment.png");
            this.imageCollection1.Images.SetKeyName(59, "environment.pngsh");
            this.imageCollection1.Images.SetKeyName(60, "text_formula.png");
            this.imageCollection1.Images.SetKeyName(61, "text_formula.pngsh");
            this.imageCollection1.Images.SetKeyName(62, "cubes.png");
            this.imageCollection1.Images.SetKeyName(63, "cubes.pngsh");
            this.imageCollection1.Images.SetKeyName(64, "currency_dollar.png");
            this.imageCollection1.Images.SetKeyName(65, "currency_dollar.pngsh");
            this.imageCollection1.Images.SetKeyName(66, "edit.png");
            this.imageCollection1.Images.SetKeyName(67, "edit.pngsh");
            this.imageCollection1.Images.SetKeyName(68, "notebook.png");
            this.imageCollection1.Images.SetKeyName(69, "notebook.pngsh");
            this.imageCollection1.Images.SetKeyName(70, "money2_edit.png");
            this.imageCollection1.Images.SetKeyName(71, "money2_edit.pngsh");
            this.imageCollection1.Images.SetKeyName(72, "text_binary.png");
            this.imageCollection1.Images.SetKeyName(73, "text_binary.pngsh");
            this.imageCollection1.Images.SetKeyName(74, "contract.png");
            this.imageCollection1.Images.SetKeyName(75, "contract.pngsh");
            this.imageCollection1.Images.SetKeyName(76, "calculator.png");
            this.imageCollection1.Images.SetKeyName(77, "calculator.pngsh");
            this.imageCollection1.Images.SetKeyName(78, "date-time.png");
            this.imageCollection1.Images.SetKeyName(79, "date-time.pngsh");
            this.imageCollection1.Images.SetKeyName(80, "bullet_ball_glass_green.png");
            this.imageCollection1.Images.SetKeyName(81, "bullet_ball_glass_green.pngsh");
            this.imageCollection1.Images.SetKeyName(82, "bullet_ball_glass_red.png");
            this.imageCollection1.Images.SetKeyName(83, "bullet_ball_glass_red.pngsh");
            this.imageCollection1.Images.SetKeyName(84, "BottomLeftHorizontalOutside.png");
            this.imageCollection1.InsertGalleryImage("exponential", "images/trendlines/exponential_16x16.png", DevExpress.Images.ImageResourceCache.Default.GetImage("images/trendlines/exponential_16x16.png"), 85);
            this.imageCollection1.Images.SetKeyName(85, "exponential");
            this.imageCollection1.Images.SetKeyName(86, "percent.png_144DPI");
            this.imageCollection1.Images.SetKeyName(87, "percent.pngsh_144DPI");
            this.imageCollection1.Images.SetKeyName(88, "pie-chart.png_144DPI");
            this.imageCollection1.Images.SetKeyName(89, "pie-chart.pngsh_144DPI");
            this.imageCollection1.Images.SetKeyName(90, "row.png_144DPI");
            this.imageCollection1.Images.SetKeyName(91, "row.pngsh_144DPI");
            this.imageCollection1.Images.SetKeyName(92, "table.png_144DPI");
            this.imageCollection1.Images.SetKeyName(93, "table.pngsh_144DPI");
            this.imageCollection1.Images.SetKeyName(94, "chart.png_144DPI");
            this.imageCollection1.Images.SetKeyName(95, "chart.pngsh_144DPI");
            this.imageCollection1.Images.SetKeyName(96, "window_gear.png_144DPI");
            this.imageCollection1.Images.SetKeyName(97, "window_gear.pngsh_144DPI");
            this.imageCollection1.Images.SetKeyName(98, "table_selection_all.png_144DPI");
            this.imageCollection1.Images.SetKeyName(99, "table_selection_all.pngsh_144DPI");
            this.imageCollection1.Images.SetKeyName(100, "table_selection_row.png_144DPI");
            this.imageCollection1.Images.SetKeyName(101, "table_selection_row.pngsh_144DPI");
            this.imageCollection1.Images.SetKeyName(102, "moneybag.png_144DPI");
            this.imageCollection1.Images.SetKeyName(103, "moneybag.pngsh_144DPI");
            this.imageCollection1.Images.SetKeyName(104, "money2.png_144DPI");
            this.imageCollection1.Images.SetKeyName(105, "money2.pngsh_144DPI");
            this.imageCollection1.Images.SetKeyName(106, "dot-chart.png_144DPI");
            this.imageCollection1.Images.SetKeyName(107, "dot-chart.pngsh_144DPI");
            this.imageCollection1.Images.SetKeyName(108, "windows.png_144DPI");
            this.imageCollection1.Images.SetKeyName(109, "windows.pngsh_144DPI");
            this.imageCollection1.Images.SetKeyName(110, "gear_view.png_144DPI");
            this.imageCollection1.Images.SetKeyName(111, "gear_view.pngsh_144DPI");
            this.imageCollection1.Images.SetKeyName(112, "gears.png_144DPI");
            this.imageCollection1.Images.SetKeyName(113, "gears.pngsh_144DPI");
            this.imageCollection1.Images.SetKeyName(114, "money.png_144DPI");
            this.imageCollection1.Images.SetKeyName(115, "money.pngsh_144DPI");
            this.imageCollection1.Images.SetKeyName(116, "hand_money.png_144DPI");
            this.imageCollection1.Images.SetKeyName(117, "hand_money.pngsh_144DPI");
            this.imageCollection1.Images.SetKeyName(118, "chart_percent.png_144DPI");
            this.imageCollection1.Images.SetKeyName(119, "chart_percent.pngsh_144DPI");
            this.imageCollection1.Images.SetKeyName(120, "column-chart.png_144DPI");
            this.imageCollection1.Images.SetKeyName(121, "column-chart.pngsh_144DPI");
            this.imageCollection1.Images.SetKeyName(122, "column-chart_progress.png_144DPI");
            this.imageCollection1.Images.SetKeyName(123, "column-chart_progress.pngsh_144DPI");
            this.imageCollection1.Images.SetKeyName(124, "down_minus.png_144DPI");
            this.imageCollection1.Images.SetKeyName(125, "down_minus.pngsh_144DPI");
            this.imageCollection1.Images.SetKeyName(126, "target3.png_144DPI");
            this.imageCollection1.Images.SetKeyName(127, "target3.pngsh_144DPI");
            this.imageCollection1.Images.SetKeyName(128, "column-chart-rotated.png_144DPI");
            this.imageCollection1.Images.SetKeyName(129, "column-chart-rotated.pngsh_144DPI");
            this.imageCollection1.Images.SetKeyName(130, "paragraph.png_144DPI");
            this.imageCollection1.Images.SetKeyName(131, "paragraph.pngsh_144DPI");
            this.imageCollection1.Images.SetKeyName(132, "money_envelope.png_144DPI");
            this.imageCollection1.Images.SetKeyName(133, "money_envelope.pngsh_144DPI");
            this.imageCollection1.Images.SetKeyName(134, "diamond.png_144DPI");
            this.imageCollection1.Images.SetKeyName(135, "diamond.pngsh_144DPI");
            this.imageCollection1.Images.SetKeyName(136, "funnel_up.png_144DPI");
            this.imageCollection1.Images.SetKeyName(137, "funnel_up.pngsh_144DPI");
            this.imageCollection1.Images.SetKeyName(138, "text_sum.png_144DPI");
            this.imageCollection1.Images.SetKeyName(139, "text_sum.pngsh_144DPI");
            this.imageCollection1.Images.SetKeyName(140, "gantt-chart.png_144DPI");
            this.imageCollection1.Images.SetKeyName(141, "gantt-chart.pngsh_144DPI");
            this.imageCollection1.Images.SetKeyName(142, "document_chart.png_144DPI");
            this.imageCollection1.Images.SetKeyName(143, "document_chart.pngsh_144DPI");
            this.imageCollection1.Images.SetKeyName(144, "environment.png_144DPI");
            this.imageCollection1.Images.SetKeyName(145, "environment.pngsh_144DPI");
            this.imageCollection1.Images.SetKeyName(146, "text_formula.png_144DPI");
            this.imageCollection1.Images.SetKeyName(147, "text_formula.pngsh_144DPI");
            this.imageCollection1.Images.SetKeyName(148, "cubes.png_144DPI");
            this.imageCollection1.Images.SetKeyName(149, "cubes.pngsh_144DPI");
            this.imageCollection1.Images.SetKeyName(150, "currency_dollar.png_144DPI");
            this.imageCollection1.Images.SetKeyName(151, "currency_dollar.pngsh_144DPI");
            this.imageCollection1.Images.SetKeyName(152, "edit.png_144DPI");
            this.imageCollection1.Images.SetKeyName(153, "edit.pngsh_144DPI");
            this.imageCollection1.Images.SetKeyName(154, "notebook.png_144DPI");
            this.imageCollection1.Images.SetKeyName(155, "notebook.pngsh_144DPI");
            this.imageCollection1.Images.SetKeyName(156, "money2_edit.png_144DPI");
            this.imageCollection1.Images.SetKeyName(157, "money2_edit.pngsh_144DPI");
            this.imageCollection1.Images.SetKeyName(158, "text_binary.png_144DPI");
            this.imageCollection1.Images.SetKeyName(159, "text_binary.pngsh_144DPI");
            this.imageCollection1.Images.SetKeyName(160, "contract.png_144DPI");
            this.imageCollection1.Images.SetKeyName(161, "contract.pngsh_144DPI");
            this.imageCollection1.Images.SetKeyName(162, "calculator.png_144DPI");
            this.imageCollection1.Images.SetKeyName(163, "calculator.pngsh_144DPI");
            this.imageCollection1.Images.SetKeyName(164, "date-time.png_144DPI");
            this.imageCollection1.Images.SetKeyName(165, "date-time.pngsh_144DPI");
            this.imageCollection1.Images.SetKeyName(166, "bullet_ball_glass_green.png_144DPI");
            this.imageCollection1.Images.SetKeyName(167, "bullet_ball_glass_green.pngsh_144DPI");
            this.imageCollection1.Images.SetKeyName(168, "bullet_ball_glass_red.png_144DPI");
            this.imageCollection1.Images.SetKeyName(169, "bullet_ball_glass_red.pngsh_144DPI");
            this.imageCollection1.Images.SetKeyName(170, "BottomCenterHorizontalOutside_144DPI.png");
            this.imageCollection1.Images.SetKeyName(171, "exponential_144DPI");
            this.imageCollection1.Images.SetKeyName(172, "percent.png_192DPI");
            this.imageCollection1.Images.SetKeyName(173, "percent.pngsh_192DPI");
            this.imageCollection1.Images.SetKeyName(174, "pie-chart.png_192DPI");
            this.imageCollection1.Images.SetKeyName(175, "pie-chart.pngsh_192DPI");
            this.imageCollection1.Images.SetKeyName(176, "row.png_192DPI");
            this.imageCollection1.Images.SetKeyName(177, "row.pngsh_192DPI");
            this.imageCollection1.Images.SetKeyName(178, "table.png_192DPI");
            this.imageCollection1.Images.SetKeyName(179, "table.pngsh_192DPI");
            this.imageCollection1.Images.SetKeyName(180, "chart.png_192DPI");
            this.imageCollection1.Images.SetKeyName(181, "chart.pngsh_192DPI");
            this.imageCollection1.Images.SetKeyName(182, "window_gear.png_192DPI");
            this.imageCollection1.Images.SetKeyName(183, "window_gear.pngsh_192DPI");
            this.imageCollection1.Images.SetKeyName(184, "table_selection_all.png_192DPI");
            this.imageCollection1.Images.SetKeyName(185, "table_selection_all.pngsh_192DPI");
            this.imageCollection1.Images.SetKeyName(186, "table_selection_row.png_192DPI");
            this.imageCollection1.Images.SetKeyName(187, "table_selection_row.pngsh_192DPI");
            this.imageCollection1.Images.SetKeyName(188, "moneybag.png_192DPI");
            this.imageCollection1.Images.SetKeyName(189, "moneybag.pngsh_192DPI");
            this.imageCollection1.Images.SetKeyName(190, "money2.png_192DPI");
            this.imageCollection1.Images.SetKeyName(191, "money2.pngsh_192DPI");
            this.imageCollection1.Images.SetKeyName(192, "dot-chart.png_192DPI");
            this.imageCollection1.Images.SetKeyName(193, "dot-chart.pngsh_192DPI");
            this.imageCollection1.Images.SetKeyName(194, "windows.png_192DPI");
            this.imageCollection1.Images.SetKeyName(195, "windows.pngsh_192DPI");
            this.imageCollection1.Images.SetKeyName(196, "gear_view.png_192DPI");
            this.imageCollection1.Images.SetKeyName(197, "gear_view.pngsh_192DPI");
            this.imageCollection1.Images.SetKeyName(198, "gears.png_192DPI");
            this.imageCollection1.Images.SetKeyName(199, "gears.pngsh_192DPI");
            this.imageCollection1.Images.SetKeyName(200, "money.png_192DPI");
            this.imageCollection1.Images.SetKeyName(201, "money.pngsh_192DPI");
            this.imageCollection1.Images.SetKeyName(202, "hand_money.png_192DPI");
            this.imageCollection1.Images.SetKeyName(203, "hand_money.pngsh_192DPI");
            this.imageCollection1.Images.SetKeyName(204, "chart_percent.png_192DPI");
            this.imageCollection1.Images.SetKeyName(205, "chart_percent.pngsh_192DPI");
            this.imageCollection1.Images.SetKeyName(206, "column-chart.png_192DPI");
            this.imageCollection1.Images.SetKeyName(207, "column-chart.pngsh_192DPI");
            this.imageCollection1.Images.SetKeyName(208, "column-chart_progress.png_192DPI");
            this.imageCollection1.Images.SetKeyName(209, "column-chart_progress.pngsh_192DPI");
            this.imageCollection1.Images.SetKeyName(210, "down_minus.png_192DPI");
            this.imageCollection1.Images.SetKeyName(211, "down_minus.pngsh_192DPI");
            this.imageCollection1.Images.SetKeyName(212, "target3.png_192DPI");
            this.imageCollection1.Images.SetKeyName(213, "target3.pngsh_192DPI");
            this.imageCollection1.Images.SetKeyName(214, "column-chart-rotated.png_192DPI");
            this.imageCollection1.Images.SetKeyName(215, "column-chart-rotated.pngsh_192DPI");
            this.imageCollection1.Images.SetKeyName(216, "paragraph.png_192DPI");
            this.imageCollection1.Images.SetKeyName(217, "paragraph.pngsh_192DPI");
            this.imageCollection1.Images.SetKeyName(218, "money_envelope.png_192DPI");
            this.imageCollection1.Images.SetKeyName(219, "money_envelope.pngsh_192DPI");
            this.imageCollection1.Images.SetKeyName(220, "diamond.png_192DPI");
            this.imageCollection1.Images.SetKeyName(221, "diamond.pngsh_192DPI");
            this.imageCollection1.Images.SetKeyName(222, "funnel_up.png_192DPI");
            this.imageCollection1.Images.SetKeyName(223, "funnel_up.pngsh_192DPI");
            this.imageCollection1.Images.SetKeyName(224, "text_sum.png_192DPI");
            this.imageCollection1.Images.SetKeyName(225, "text_sum.pngsh_192DPI");
            this.imageCollection1.Images.SetKeyName(226, "gantt-chart.png_192DPI");
            this.imageCollection1.Images.SetKeyName(227, "gantt-chart.pngsh_192DPI");
            this.imageCollection1.Images.SetKeyName(228, "document_chart.png_192DPI");
            this.imageCollection1.Images.SetKeyName(229, "document_chart.pngsh_192DPI");
            this.imageCollection1.Images.SetKeyName(230, "environment.png_192DPI");
            this.imageCollection1.Images.SetKeyName(231, "environment.pngsh_192DPI");
            this.imageCollection1.Images.SetKeyName(232, "text_formula.png_192DPI");
            this.imageCollection1.Images.SetKeyName(233, "text_formula.pngsh_192DPI");
            this.imageCollection1.Images.SetKeyName(234, "cubes.png_192DPI");
            this.imageCollection1.Images.SetKeyName(235, "cubes.pngsh_192DPI");
            this.imageCollection1.Images.SetKeyName(236, "currency_dollar.png_192DPI");
            this.imageCollection1.Images.SetKeyName(237, "currency_dollar.pngsh_192DPI");
            this.imageCollection1.Images.SetKeyName(238, "edit.png_192DPI");
            this.imageCollection1.Images.SetKeyName(239, "edit.pngsh_192DPI");
            this.imageCollection1.Images.SetKeyName(240, "notebook.png_192DPI");
            this.imageCollection1.Images.SetKeyName(241, "notebook.pngsh_192DPI");
            this.imageCollection1.Images.SetKeyName(242, "money2_edit.png_192DPI");
            this.imageCollection1.Images.SetKeyName(243, "money2_edit.pngsh_192DPI");
            this.imageCollection1.Images.SetKeyName(244, "text_binary.png_192DPI");
            this.imageCollection1.Images.SetKeyName(245, "text_binary.pngsh_192DPI");
            this.imageCollection1.Images.SetKeyName(246, "contract.png_192DPI");
            this.imageCollection1.Images.SetKeyName(247, "contract.pngsh_192DPI");
            this.imageCollection1.Images.SetKeyName(248, "calculator.png_192DPI");
            this.imageCollection1.Images.SetKeyName(249, "calculator.pngsh_192DPI");
            this.imageCollection1.Images.SetKeyName(250, "date-time.png_192DPI");
            this.imageCollection1.Images.SetKeyName(251, "date-time.pngsh_192DPI");
            this.imageCollection1.Images.SetKeyName(252, "bullet_ball_glass_green.png_192DPI");
            this.imageCollection1.Images.SetKeyName(253, "bullet_ball_glass_green.pngsh_192DPI");
            this.imageCollection1.Images.SetKeyName(254, "bullet_ball_glass_red.png_192DPI");
            this.imageCollection1.Images.SetKeyName(255, "bullet_ball_glass_red.pngsh_192DPI");
            this.imageCollection1.Images.SetKeyName(256, "BottomLeftHorizontalOutside_192DPI.png");
            this.imageCollection1.InsertGalleryImage("exponential_192DPI", "images/trendlines/exponential_32x32.png", DevExpress.Images.ImageResourceCache.Default.GetImage("images/trendlines/exponential_32x32.png"), 257);
            this.imageCollection1.Images.SetKeyName(257, "exponential_192DPI");
            // NavigatorDockControl
            // 
            this.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("NavigatorDockControl.Appearance.Font")));
            this.Appearance.Options.UseFont = true;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.treeList);
            this.Name = "NavigatorDockControl";
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.NavigatorDockContent_HelpRequested);
            ((System.ComponentModel.ISupportInitialize)(this.treeList)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.imageCollection1)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion

        private DevExpress.XtraTreeList.TreeList treeList;
        private DevExpress.XtraTreeList.Columns.TreeListColumn treeListColumnNavigator;
        private DevExpress.XtraEditors.Repository.RepositoryItemTextEdit repositoryItemTextEdit1;
        private DevExpress.Utils.ImageCollection imageCollection1;
    }
}
