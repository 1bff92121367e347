/*
 * Lays out a DevExpress report of rows from the CapitalGains table of a CapitalGainsDataSet,
 * grouped by the LongTerm field. Each group and the whole report end with summaries of sales
 * price, cost basis and gain or loss. The constructor builds the layout, then stores the caller's
 * date range in two hidden parameters shown in the report header. The held tax settings decide,
 * once printing begins, whether detail rows are also sorted by acquisition date.
 */
#region

using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using DevExpress.Utils;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.Parameters;
using DevExpress.XtraReports.UI;
using PriraTor.Configuration.AppSettings;

#endregion

public sealed class CapitalGainsReport : XtraReport
{
    /// <summary>
    /// Dereferenced in the BeforePrint handler, so it must be non-null by the time the report
    /// prints.
    /// </summary>
    private readonly TaxSettings m_taxSettings;
    private IContainer components;
    private CapitalGainsDataSet capitalGainsDataSet1;
    private DetailBand Detail;
    private FormattingRule formattingRule1;
    private XRControlStyle EvenStyle;
    private XRControlStyle OddStyle;
    private PageHeaderBand pageHeaderBand1;
    private XRLine xrLine1;
    private XRLine xrLine2;
    private GroupHeaderBand groupHeaderBand1;
    private XRLabel xrLabel8;
    private GroupFooterBand groupFooterBand1;
    private XRLabel xrLabel9;
    private XRLabel xrLabel10;
    private XRLabel xrLabel11;
    private PageFooterBand pageFooterBand1;
    private XRPageInfo xrPageInfo1;
    private XRPageInfo xrPageInfo2;
    private ReportHeaderBand reportHeaderBand1;
    private XRLabel xrLabel19;
    private XRLine xrLine3;
    private ReportFooterBand reportFooterBand1;
    private XRLabel xrLabel20;
    private XRLabel xrLabel21;
    private XRLabel xrLabel22;
    private XRLabel xrLabel23;
    private XRControlStyle Title;
    private XRControlStyle FieldCaption;
    private XRControlStyle PageInfo;
    private XRControlStyle DataField;
    private TopMarginBand topMarginBand1;
    private BottomMarginBand bottomMarginBand1;
    private XRLabel xrLabel24;
    private XRTable xrTable1;
    private XRTableRow xrTableRow1;
    private XRTableCell xrTableCell4;
    private XRTableCell xrTableCell6;
    private XRTableCell xrTableCell5;
    private XRTableCell xrTableCell1;
    private XRTableCell xrTableCell2;
    private XRTableCell xrTableCell3;
    private XRLabel xrLabel1;
    private XRTable xrTable2;
    private XRTableRow xrTableRow2;
    private XRTableCell xrTableCell10;
    private XRTableCell xrTableCell7;
    private XRTableCell xrTableCell11;
    private XRTableCell xrTableCell8;
    private XRTableCell xrTableCell12;
    private XRTableCell xrTableCell9;
    private XRLabel xrLabel15;
    private XRLabel xrLabel13;
    private XRLabel xrLabel16;
    private XRLabel xrLabel14;
    /// <summary>
    /// Hidden and never prompted for, because RequestParameters is false, so its value comes only
    /// from the constructor.
    /// </summary>
    private Parameter StartDate;
    private Parameter EndDate;

    /// <summary>
    ///     Initializes a new instance of this class.
    /// </summary>
    public CapitalGainsReport(DateTime startDate, DateTime endDate, TaxSettings taxSettings)
    {
        // Must run first, because it creates the StartDate and EndDate parameter objects that the
        // next two lines assign.
        InitializeComponent();
        StartDate.Value = startDate;
        EndDate.Value = endDate;
        m_taxSettings = taxSettings;
    }

    /// <summary>
    /// Rows are already grouped by LongTerm in ascending order, so this sort orders rows by
    /// DateAcquired within each group.
    /// </summary>
    private void ReportCapitalGains_BeforePrint(object sender, PrintEventArgs e)
    {
        if (m_taxSettings.SortByAcquiredDate)
        {
            Detail.SortFields.AddRange(new[] { new GroupField("DateAcquired") });
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Most sizes and texts come from the resource file. Summary labels in the group footer reset
    /// per LongTerm group, and those in the report footer run over the whole report.
    /// </summary>
    private void InitializeComponent()
    {
        var resources = new ComponentResourceManager(typeof(CapitalGainsReport));
        var xrSummary1 = new XRSummary();
        var xrSummary2 = new XRSummary();
        var xrSummary3 = new XRSummary();
        var xrSummary4 = new XRSummary();
        var xrSummary5 = new XRSummary();
        var xrSummary6 = new XRSummary();
        capitalGainsDataSet1 = new CapitalGainsDataSet();
        Detail = new DetailBand();
        xrTable1 = new XRTable();
        xrTableRow1 = new XRTableRow();
        xrTableCell4 = new XRTableCell();
        xrTableCell6 = new XRTableCell();
        xrTableCell5 = new XRTableCell();
        xrTableCell1 = new XRTableCell();
        xrTableCell2 = new XRTableCell();
        xrTableCell3 = new XRTableCell();
        formattingRule1 = new FormattingRule();
        EvenStyle = new XRControlStyle();
        OddStyle = new XRControlStyle();
        pageHeaderBand1 = new PageHeaderBand();
        xrTable2 = new XRTable();
        xrTableRow2 = new XRTableRow();
        xrTableCell10 = new XRTableCell();
        xrTableCell7 = new XRTableCell();
        xrTableCell11 = new XRTableCell();
        xrTableCell8 = new XRTableCell();
        xrTableCell12 = new XRTableCell();
        xrTableCell9 = new XRTableCell();
        xrLabel1 = new XRLabel();
        xrLine1 = new XRLine();
        xrLine2 = new XRLine();
        groupHeaderBand1 = new GroupHeaderBand();
        xrLabel8 = new XRLabel();
        groupFooterBand1 = new GroupFooterBand();
        xrLabel24 = new XRLabel();
        xrLabel9 = new XRLabel();
        xrLabel10 = new XRLabel();
        xrLabel11 = new XRLabel();
        pageFooterBand1 = new PageFooterBand();
        xrPageInfo1 = new XRPageInfo();
        xrPageInfo2 = new XRPageInfo();
        reportHeaderBand1 = new ReportHeaderBand();
        xrLabel15 = new XRLabel();
        xrLabel13 = new XRLabel();
        StartDate = new Parameter();
        xrLabel16 = new XRLabel();
        xrLabel14 = new XRLabel();
        EndDate = new Parameter();
        xrLabel19 = new XRLabel();
        xrLine3 = new XRLine();
        reportFooterBand1 = new ReportFooterBand();
        xrLabel20 = new XRLabel();
        xrLabel21 = new XRLabel();
        xrLabel22 = new XRLabel();
        xrLabel23 = new XRLabel();
        Title = new XRControlStyle();
        FieldCaption = new XRControlStyle();
        PageInfo = new XRControlStyle();
        DataField = new XRControlStyle();
        topMarginBand1 = new TopMarginBand();
        bottomMarginBand1 = new BottomMarginBand();
        ((ISupportInitialize)capitalGainsDataSet1).BeginInit();
        ((ISupportInitialize)xrTable1).BeginInit();
        ((ISupportInitialize)xrTable2).BeginInit();
        ((ISupportInitialize)this).BeginInit();
        //
        // capitalGainsDataSet1
        //
        capitalGainsDataSet1.DataSetName = "CapitalGainsDataSet";
        capitalGainsDataSet1.SchemaSerializationMode = SchemaSerializationMode.IncludeSchema;
        //
        // Detail
        //
        Detail.Controls.AddRange(new XRControl[] { xrTable1 });
        resources.ApplyResources(Detail, "Detail");
        Detail.Name = "Detail";
        Detail.Padding = new PaddingInfo(0, 0, 0, 0, 100F);
        Detail.StyleName = "DataField";
        //
        // xrTable1
        //
        resources.ApplyResources(xrTable1, "xrTable1");
        xrTable1.Borders = BorderSide.All;
        xrTable1.Name = "xrTable1";
        xrTable1.Rows.AddRange(new[] { xrTableRow1 });
        xrTable1.StylePriority.UseBackColor = false;
        xrTable1.StylePriority.UseBorderColor = false;
        xrTable1.StylePriority.UseBorders = false;
        xrTable1.StylePriority.UseFont = false;
        //
        // xrTableRow1
        //
        xrTableRow1.Cells.AddRange(new[] { xrTableCell4, xrTableCell6, xrTableCell5, xrTableCell1, xrTableCell2, xrTableCell3 });
        resources.ApplyResources(xrTableRow1, "xrTableRow1");
        xrTableRow1.Name = "xrTableRow1";
        //
        // xrTableCell4
        //
        xrTableCell4.DataBindings.AddRange(new[] { new XRBinding("Text", null, "CapitalGains.Description") });
        resources.ApplyResources(xrTableCell4, "xrTableCell4");
        xrTableCell4.Name = "xrTableCell4";
        xrTableCell4.StylePriority.UseFont = false;
        xrTableCell4.StylePriority.UseTextAlignment = false;
        //
        // xrTableCell6
        //
        xrTableCell6.DataBindings.AddRange(new[] { new XRBinding("Text", null, "CapitalGains.DateAcquired") });
        resources.ApplyResources(xrTableCell6, "xrTableCell6");
        xrTableCell6.Name = "xrTableCell6";
        xrTableCell6.StylePriority.UseFont = false;
        xrTableCell6.StylePriority.UseTextAlignment = false;
        //
        // xrTableCell5
        //
        xrTableCell5.DataBindings.AddRange(new[] { new XRBinding("Text", null, "CapitalGains.DateSold") });
        resources.ApplyResources(xrTableCell5, "xrTableCell5");
        xrTableCell5.Name = "xrTableCell5";
        xrTableCell5.StylePriority.UseFont = false;
        xrTableCell5.StylePriority.UseTextAlignment = false;
        //
        // xrTableCell1
        //
        xrTableCell1.DataBindings.AddRange(new[] { new XRBinding("Text", null, "CapitalGains.SalesPrice", "{0:c2}") });
        resources.ApplyResources(xrTableCell1, "xrTableCell1");
        xrTableCell1.Name = "xrTableCell1";
        xrTableCell1.StylePriority.UseFont = false;
        xrTableCell1.StylePriority.UseTextAlignment = false;
        //
        // xrTableCell2
        //
        xrTableCell2.DataBindings.AddRange(new[] { new XRBinding("Text", null, "CapitalGains.CostBasis", "{0:c2}") });
        resources.ApplyResources(xrTableCell2, "xrTableCell2");
        xrTableCell2.Name = "xrTableCell2";
        xrTableCell2.StylePriority.UseFont = false;
        xrTableCell2.StylePriority.UseTextAlignment = false;
        //
        // xrTableCell3
        //
        xrTableCell3.DataBindings.AddRange(new[] { new XRBinding("Text", null, "CapitalGains.GainOrLoss", "{0:c2}") });
        resources.ApplyResources(xrTableCell3, "xrTableCell3");
        xrTableCell3.Name = "xrTableCell3";
        xrTableCell3.StylePriority.UseFont = false;
        xrTableCell3.StylePriority.UseTextAlignment = false;
        //
        // formattingRule1
        //
        formattingRule1.Condition = "([DataSource.CurrentRowIndex] % [Parameters.MaxRowCountParameter]  == 0) And ([DataSource.CurrentRowIndex] != 0)";
        formattingRule1.DataMember = "OrderDetails";
        formattingRule1.Formatting.Visible = DefaultBoolean.True;
        formattingRule1.Name = "formattingRule1";
        //
        // EvenStyle
        //
        EvenStyle.BackColor = Color.FromArgb(250, 250, 240);
        EvenStyle.BorderColor = Color.FromArgb(196, 207, 189);
        EvenStyle.Borders = BorderSide.Left | BorderSide.Right | BorderSide.Bottom;
        EvenStyle.BorderWidth = 1F;
        EvenStyle.Font = new Font("Tahoma", 8.25F);
        EvenStyle.ForeColor = Color.Black;
        EvenStyle.Name = "EvenStyle";
        //
        // OddStyle
        //
        OddStyle.BackColor = Color.FromArgb(225, 232, 220);
        OddStyle.BorderColor = Color.FromArgb(196, 207, 189);
        OddStyle.Borders = BorderSide.Left | BorderSide.Right | BorderSide.Bottom;
        OddStyle.BorderWidth = 1F;
        OddStyle.Font = new Font("Tahoma", 8.25F);
        OddStyle.ForeColor = Color.Black;
        OddStyle.Name = "OddStyle";
        //
        // pageHeaderBand1
        //
        pageHeaderBand1.Controls.AddRange(new XRControl[] { xrTable2, xrLabel1, xrLine1, xrLine2 });
        resources.ApplyResources(pageHeaderBand1, "pageHeaderBand1");
        pageHeaderBand1.Name = "pageHeaderBand1";
        //
        // xrTable2
        //
        resources.ApplyResources(xrTable2, "xrTable2");
        xrTable2.Name = "xrTable2";
        xrTable2.Rows.AddRange(new[] { xrTableRow2 });
        xrTable2.StylePriority.UseBackColor = false;
        //
        // xrTableRow2
        //
        xrTableRow2.Cells.AddRange(new[] { xrTableCell10, xrTableCell7, xrTableCell11, xrTableCell8, xrTableCell12, xrTableCell9 });
        resources.ApplyResources(xrTableRow2, "xrTableRow2");
        xrTableRow2.Name = "xrTableRow2";
        //
        // xrTableCell10
        //
        resources.ApplyResources(xrTableCell10, "xrTableCell10");
        xrTableCell10.Name = "xrTableCell10";
        xrTableCell10.StylePriority.UseFont = false;
        xrTableCell10.StylePriority.UseForeColor = false;
        xrTableCell10.StylePriority.UseTextAlignment = false;
        //
        // xrTableCell7
        //
        resources.ApplyResources(xrTableCell7, "xrTableCell7");
        xrTableCell7.Multiline = true;
        xrTableCell7.Name = "xrTableCell7";
        xrTableCell7.StylePriority.UseFont = false;
        xrTableCell7.StylePriority.UseForeColor = false;
        xrTableCell7.StylePriority.UseTextAlignment = false;
        //
        // xrTableCell11
        //
        resources.ApplyResources(xrTableCell11, "xrTableCell11");
        xrTableCell11.Name = "xrTableCell11";
        xrTableCell11.StylePriority.UseFont = false;
        xrTableCell11.StylePriority.UseForeColor = false;
        xrTableCell11.StylePriority.UseTextAlignment = false;
        //
        // xrTableCell8
        //
        resources.ApplyResources(xrTableCell8, "xrTableCell8");
        xrTableCell8.Name = "xrTableCell8";
        xrTableCell8.StylePriority.UseFont = false;
        xrTableCell8.StylePriority.UseForeColor = false;
        xrTableCell8.StylePriority.UseTextAlignment = false;
        //
        // xrTableCell12
        //
        resources.ApplyResources(xrTableCell12, "xrTableCell12");
        xrTableCell12.Name = "xrTableCell12";
        xrTableCell12.StylePriority.UseFont = false;
        xrTableCell12.StylePriority.UseForeColor = false;
        xrTableCell12.StylePriority.UseTextAlignment = false;
        //
        // xrTableCell9
        //
        resources.ApplyResources(xrTableCell9, "xrTableCell9");
        xrTableCell9.Name = "xrTableCell9";
        xrTableCell9.StylePriority.UseFont = false;
        xrTableCell9.StylePriority.UseForeColor = false;
        xrTableCell9.StylePriority.UseTextAlignment = false;
        //
        // xrLabel1
        //
        resources.ApplyResources(xrLabel1, "xrLabel1");
        xrLabel1.Name = "xrLabel1";
        xrLabel1.Padding = new PaddingInfo(2, 2, 0, 0, 100F);
        xrLabel1.StyleName = "FieldCaption";
        xrLabel1.StylePriority.UseBackColor = false;
        xrLabel1.StylePriority.UseForeColor = false;
        //
        // xrLine1
        //
        resources.ApplyResources(xrLine1, "xrLine1");
        xrLine1.Name = "xrLine1";
        //
        // xrLine2
        //
        resources.ApplyResources(xrLine2, "xrLine2");
        xrLine2.Name = "xrLine2";
        //
        // groupHeaderBand1
        //
        groupHeaderBand1.Controls.AddRange(new XRControl[] { xrLabel8 });
        resources.ApplyResources(groupHeaderBand1, "groupHeaderBand1");
        groupHeaderBand1.GroupFields.AddRange(new[] { new GroupField("LongTerm", XRColumnSortOrder.Ascending) });
        groupHeaderBand1.Name = "groupHeaderBand1";
        groupHeaderBand1.StyleName = "DataField";
        //
        // xrLabel8
        //
        xrLabel8.DataBindings.AddRange(new[] { new XRBinding("Text", null, "CapitalGains.LongTerm") });
        resources.ApplyResources(xrLabel8, "xrLabel8");
        xrLabel8.Name = "xrLabel8";
        xrLabel8.Padding = new PaddingInfo(2, 2, 0, 0, 100F);
        //
        // groupFooterBand1
        //
        groupFooterBand1.Controls.AddRange(new XRControl[] { xrLabel24, xrLabel9, xrLabel10, xrLabel11 });
        resources.ApplyResources(groupFooterBand1, "groupFooterBand1");
        groupFooterBand1.Name = "groupFooterBand1";
        //
        // xrLabel24
        //
        resources.ApplyResources(xrLabel24, "xrLabel24");
        xrLabel24.DataBindings.AddRange(new[] { new XRBinding("Text", null, "CapitalGains.LongTerm", "Total {0}:") });
        xrLabel24.Name = "xrLabel24";
        xrLabel24.Padding = new PaddingInfo(2, 2, 0, 0, 100F);
        xrLabel24.StylePriority.UseBackColor = false;
        xrLabel24.StylePriority.UseFont = false;
        //
        // xrLabel9
        //
        xrLabel9.DataBindings.AddRange(new[] { new XRBinding("Text", null, "CapitalGains.SalesPrice", "{0:C2}") });
        resources.ApplyResources(xrLabel9, "xrLabel9");
        xrLabel9.Name = "xrLabel9";
        xrLabel9.Padding = new PaddingInfo(2, 2, 0, 0, 100F);
        xrLabel9.StyleName = "FieldCaption";
        xrLabel9.StylePriority.UseFont = false;
        xrLabel9.StylePriority.UseTextAlignment = false;
        resources.ApplyResources(xrSummary1, "xrSummary1");
        xrSummary1.Running = SummaryRunning.Group;
        xrLabel9.Summary = xrSummary1;
        //
        // xrLabel10
        //
        xrLabel10.DataBindings.AddRange(new[] { new XRBinding("Text", null, "CapitalGains.CostBasis", "{0:C2}") });
        resources.ApplyResources(xrLabel10, "xrLabel10");
        xrLabel10.Name = "xrLabel10";
        xrLabel10.Padding = new PaddingInfo(2, 2, 0, 0, 100F);
        xrLabel10.StyleName = "FieldCaption";
        xrLabel10.StylePriority.UseFont = false;
        xrLabel10.StylePriority.UseTextAlignment = false;
        resources.ApplyResources(xrSummary2, "xrSummary2");
        xrSummary2.Running = SummaryRunning.Group;
        xrLabel10.Summary = xrSummary2;
        //
        // xrLabel11
        //
        xrLabel11.DataBindings.AddRange(new[] { new XRBinding("Text", null, "CapitalGains.GainOrLoss", "{0:C2}") });
        resources.ApplyResources(xrLabel11, "xrLabel11");
        xrLabel11.Name = "xrLabel11";
        xrLabel11.Padding = new PaddingInfo(2, 2, 0, 0, 100F);
        xrLabel11.StyleName = "FieldCaption";
        xrLabel11.StylePriority.UseFont = false;
        xrLabel11.StylePriority.UseTextAlignment = false;
        resources.ApplyResources(xrSummary3, "xrSummary3");
        xrSummary3.Running = SummaryRunning.Group;
        xrLabel11.Summary = xrSummary3;
        //
        // pageFooterBand1
        //
        pageFooterBand1.Controls.AddRange(new XRControl[] { xrPageInfo1, xrPageInfo2 });
        resources.ApplyResources(pageFooterBand1, "pageFooterBand1");
        pageFooterBand1.Name = "pageFooterBand1";
        //
        // xrPageInfo1
        //
        resources.ApplyResources(xrPageInfo1, "xrPageInfo1");
        xrPageInfo1.Name = "xrPageInfo1";
        xrPageInfo1.Padding = new PaddingInfo(2, 2, 0, 0, 100F);
        xrPageInfo1.PageInfo = DevExpress.XtraPrinting.PageInfo.DateTime;
        xrPageInfo1.StyleName = "PageInfo";
        //
        // xrPageInfo2
        //
        resources.ApplyResources(xrPageInfo2, "xrPageInfo2");
        xrPageInfo2.Name = "xrPageInfo2";
        xrPageInfo2.Padding = new PaddingInfo(2, 2, 0, 0, 100F);
        xrPageInfo2.StyleName = "PageInfo";
        //
        // reportHeaderBand1
        //
        reportHeaderBand1.Controls.AddRange(new XRControl[] { xrLabel15, xrLabel13, xrLabel16, xrLabel14, xrLabel19, xrLine3 });
        resources.ApplyResources(reportHeaderBand1, "reportHeaderBand1");
        reportHeaderBand1.Name = "reportHeaderBand1";
        //
        // xrLabel15
        //
        resources.ApplyResources(xrLabel15, "xrLabel15");
        xrLabel15.Borders = BorderSide.None;
        xrLabel15.Name = "xrLabel15";
        xrLabel15.Padding = new PaddingInfo(2, 2, 0, 0, 100F);
        xrLabel15.StylePriority.UseBackColor = false;
        xrLabel15.StylePriority.UseBorders = false;
        //
        // xrLabel13
        //
        resources.ApplyResources(xrLabel13, "xrLabel13");
        xrLabel13.Borders = BorderSide.None;
        xrLabel13.DataBindings.AddRange(new[] { new XRBinding(StartDate, "Text", "") });
        xrLabel13.Name = "xrLabel13";
        xrLabel13.Padding = new PaddingInfo(2, 2, 0, 0, 100F);
        xrLabel13.StylePriority.UseBackColor = false;
        xrLabel13.StylePriority.UseBorderColor = false;
        xrLabel13.StylePriority.UseBorders = false;
        xrLabel13.StylePriority.UseTextAlignment = false;
        //
        // StartDate
        //
        resources.ApplyResources(StartDate, "StartDate");
        StartDate.Name = "StartDate";
        StartDate.Type = typeof(DateTime);
        StartDate.ValueInfo = "07/25/2013 22:05:09";
        StartDate.Visible = false;
        //
        // xrLabel16
        //
        resources.ApplyResources(xrLabel16, "xrLabel16");
        xrLabel16.Borders = BorderSide.None;
        xrLabel16.Name = "xrLabel16";
        xrLabel16.Padding = new PaddingInfo(2, 2, 0, 0, 100F);
        xrLabel16.StylePriority.UseBackColor = false;
        xrLabel16.StylePriority.UseBorders = false;
        //
        // xrLabel14
        //
        resources.ApplyResources(xrLabel14, "xrLabel14");
        xrLabel14.Borders = BorderSide.None;
        xrLabel14.DataBindings.AddRange(new[] { new XRBinding(EndDate, "Text", "") });
        xrLabel14.Name = "xrLabel14";
        xrLabel14.Padding = new PaddingInfo(2, 2, 0, 0, 100F);
        xrLabel14.StylePriority.UseBackColor = false;
        xrLabel14.StylePriority.UseBorderColor = false;
        xrLabel14.StylePriority.UseBorders = false;
        xrLabel14.StylePriority.UseTextAlignment = false;
        //
        // EndDate
        //
        resources.ApplyResources(EndDate, "EndDate");
        EndDate.Name = "EndDate";
        EndDate.Type = typeof(DateTime);
        EndDate.ValueInfo = "01/20/2012 00:51:02";
        EndDate.Visible = false;
        //
        // xrLabel19
        //
        resources.ApplyResources(xrLabel19, "xrLabel19");
        xrLabel19.Name = "xrLabel19";
        xrLabel19.Padding = new PaddingInfo(2, 2, 0, 0, 100F);
        xrLabel19.StyleName = "Title";
        xrLabel19.StylePriority.UseFont = false;
        xrLabel19.StylePriority.UseForeColor = false;
        //
        // xrLine3
        //
        resources.ApplyResources(xrLine3, "xrLine3");
        xrLine3.Name = "xrLine3";
        //
        // reportFooterBand1
        //
        reportFooterBand1.Controls.AddRange(new XRControl[] { xrLabel20, xrLabel21, xrLabel22, xrLabel23 });
        resources.ApplyResources(reportFooterBand1, "reportFooterBand1");
        reportFooterBand1.Name = "reportFooterBand1";
        //
        // xrLabel20
        //
        xrLabel20.DataBindings.AddRange(new[] { new XRBinding("Text", null, "CapitalGains.SalesPrice", "{0:C2}") });
        resources.ApplyResources(xrLabel20, "xrLabel20");
        xrLabel20.Name = "xrLabel20";
        xrLabel20.Padding = new PaddingInfo(2, 2, 0, 0, 100F);
        xrLabel20.StyleName = "FieldCaption";
        xrLabel20.StylePriority.UseFont = false;
        xrLabel20.StylePriority.UseTextAlignment = false;
        resources.ApplyResources(xrSummary4, "xrSummary4");
        xrSummary4.Running = SummaryRunning.Report;
        xrLabel20.Summary = xrSummary4;
        //
        // xrLabel21
        //
        xrLabel21.DataBindings.AddRange(new[] { new XRBinding("Text", null, "CapitalGains.CostBasis", "{0:C2}") });
        resources.ApplyResources(xrLabel21, "xrLabel21");
        xrLabel21.Name = "xrLabel21";
        xrLabel21.Padding = new PaddingInfo(2, 2, 0, 0, 100F);
        xrLabel21.StyleName = "FieldCaption";
        xrLabel21.StylePriority.UseFont = false;
        xrLabel21.StylePriority.UseTextAlignment = false;
        resources.ApplyResources(xrSummary5, "xrSummary5");
        xrSummary5.Running = SummaryRunning.Report;
        xrLabel21.Summary = xrSummary5;
        //
        // xrLabel22
        //
        xrLabel22.DataBindings.AddRange(new[] { new XRBinding("Text", null, "CapitalGains.GainOrLoss", "{0:C2}") });
        resources.ApplyResources(xrLabel22, "xrLabel22");
        xrLabel22.Name = "xrLabel22";
        xrLabel22.Padding = new PaddingInfo(2, 2, 0, 0, 100F);
        xrLabel22.StyleName = "FieldCaption";
        xrLabel22.StylePriority.UseFont = false;
        xrLabel22.StylePriority.UseTextAlignment = false;
        resources.ApplyResources(xrSummary6, "xrSummary6");
        xrSummary6.Running = SummaryRunning.Report;
        xrLabel22.Summary = xrSummary6;
        //
        // xrLabel23
        //
        resources.ApplyResources(xrLabel23, "xrLabel23");
        xrLabel23.Name = "xrLabel23";
        xrLabel23.Padding = new PaddingInfo(2, 2, 0, 0, 100F);
        xrLabel23.StyleName = "FieldCaption";
        xrLabel23.StylePriority.UseFont = false;
        //
        // Title
        //
        Title.BackColor = Color.White;
        Title.BorderColor = SystemColors.ControlText;
        Title.Borders = BorderSide.None;
        Title.BorderWidth = 1F;
        Title.Font = new Font("Times New Roman", 20F, FontStyle.Bold);
        Title.ForeColor = Color.Maroon;
        Title.Name = "Title";
        //
        // FieldCaption
        //
        FieldCaption.BackColor = Color.White;
        FieldCaption.BorderColor = SystemColors.ControlText;
        FieldCaption.Borders = BorderSide.None;
        FieldCaption.BorderWidth = 1F;
        FieldCaption.Font = new Font("Arial", 10F, FontStyle.Bold);
        FieldCaption.ForeColor = Color.Maroon;
        FieldCaption.Name = "FieldCaption";
        //
        // PageInfo
        //
        PageInfo.BackColor = Color.White;
        PageInfo.BorderColor = SystemColors.ControlText;
        PageInfo.Borders = BorderSide.None;
        PageInfo.BorderWidth = 1F;
        PageInfo.Font = new Font("Times New Roman", 10F, FontStyle.Bold);
        PageInfo.ForeColor = SystemColors.ControlText;
        PageInfo.Name = "PageInfo";
        //
        // DataField
        //
        DataField.BackColor = Color.White;
        DataField.BorderColor = SystemColors.ControlText;
        DataField.Borders = BorderSide.None;
        DataField.BorderWidth = 1F;
        DataField.Font = new Font("Times New Roman", 10F);
        DataField.ForeColor = SystemColors.ControlText;
        DataField.Name = "DataField";
        DataField.Padding = new PaddingInfo(2, 2, 0, 0, 100F);
        //
        // topMarginBand1
        //
        resources.ApplyResources(topMarginBand1, "topMarginBand1");
        topMarginBand1.Name = "topMarginBand1";
        //
        // bottomMarginBand1
        //
        resources.ApplyResources(bottomMarginBand1, "bottomMarginBand1");
        bottomMarginBand1.Name = "bottomMarginBand1";
        //
        // CapitalGainsReport
        //
        resources.ApplyResources(this, "$this");
        Bands.AddRange(new Band[]
        {
            Detail, pageHeaderBand1, groupHeaderBand1, groupFooterBand1, pageFooterBand1, reportHeaderBand1,
            reportFooterBand1, topMarginBand1, bottomMarginBand1
        });
        DataMember = "CapitalGains";
        DataSource = capitalGainsDataSet1;
        DataSourceSchema = resources.GetString("$this.DataSourceSchema");
        FormattingRuleSheet.AddRange(new[] { formattingRule1 });
        Parameters.AddRange(new[] { StartDate, EndDate });
        ReportPrintOptions.DetailCountAtDesignTime = 7;
        RequestParameters = false;
        StyleSheet.AddRange(new[] { EvenStyle, OddStyle, Title, FieldCaption, PageInfo, DataField });
        StyleSheetPath = "..\\..\\..\\Data\\\\StyleSheetLavender.repss";
        Version = "15.2";
        BeforePrint += ReportCapitalGains_BeforePrint;
        ((ISupportInitialize)capitalGainsDataSet1).EndInit();
        ((ISupportInitialize)xrTable1).EndInit();
        ((ISupportInitialize)xrTable2).EndInit();
        ((ISupportInitialize)this).EndInit();
    }
}
