// Stand-in for DevExpress (DevExpress.XtraReports): a report of bands and controls that renders its data rows, groups and summaries as text lines and exports them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.Parameters;

namespace DevExpress.XtraReports.Parameters
{
	public class Parameter : Component
	{
		public string Name { get; set; }
		public string Description { get; set; }
		public Type Type { get; set; } = typeof(string);
		public object Value { get; set; }
		public string ValueInfo { get { return Convert.ToString(Value, CultureInfo.InvariantCulture); } set { try { Value = Convert.ChangeType(value, Type, CultureInfo.InvariantCulture); } catch (Exception) { Value = value; } } }
		public bool Visible { get; set; } = true;
	}
	public class ParameterCollection : Collection<Parameter>
	{
		public void AddRange(Parameter[] parameters) { foreach (var p in parameters) Add(p); }
		public Parameter this[string name] => this.FirstOrDefault(p => p.Name == name);
	}
}

namespace DevExpress.XtraReports.UI
{
	public enum SummaryRunning { None, Group, Page, Report }
	public enum SummaryFunc { Sum, Avg, Count, Min, Max }
	public enum XRColumnSortOrder { None, Ascending, Descending }
	public enum TextAlignment { TopLeft, TopCenter, TopRight, MiddleLeft, MiddleCenter, MiddleRight, BottomLeft, BottomCenter, BottomRight }

	public class StylePriority
	{
		public bool UseFont { get; set; } = true;
		public bool UseTextAlignment { get; set; } = true;
		public bool UseForeColor { get; set; } = true;
		public bool UseBackColor { get; set; } = true;
		public bool UseBorders { get; set; } = true;
		public bool UseBorderColor { get; set; } = true;
	}
	public class XRControlStyle : Component
	{
		public string Name { get; set; }
		public Color BackColor { get; set; }
		public Color BorderColor { get; set; }
		public Color ForeColor { get; set; }
		public BorderSide Borders { get; set; }
		public float BorderWidth { get; set; }
		public Font Font { get; set; }
		public PaddingInfo Padding { get; set; }
		public TextAlignment TextAlignment { get; set; }
	}
	public class XRControlStyleSheet : Collection<XRControlStyle>
	{
		public void AddRange(XRControlStyle[] styles) { foreach (var s in styles) Add(s); }
	}
	/// <summary>Binds a property of a control to a data column ("Table.Column") or a parameter, with a format string.</summary>
	public class XRBinding
	{
		public XRBinding(string propertyName, object dataSource, string dataMember) : this(propertyName, dataSource, dataMember, "") { }
		public XRBinding(string propertyName, object dataSource, string dataMember, string formatString) { PropertyName = propertyName; DataSource = dataSource; DataMember = dataMember; FormatString = formatString; }
		public XRBinding(Parameter parameter, string propertyName, string formatString) { Parameter = parameter; PropertyName = propertyName; FormatString = formatString; }
		public string PropertyName { get; }
		public object DataSource { get; }
		public string DataMember { get; }
		public string FormatString { get; set; }
		public Parameter Parameter { get; }
		internal object Value(object row)
		{
			if (Parameter != null) return Parameter.Value;
			if (row == null || string.IsNullOrEmpty(DataMember)) return null;
			var col = DataMember.Substring(DataMember.LastIndexOf('.') + 1);
			return TypeDescriptor.GetProperties(row).Find(col, true)?.GetValue(row);
		}
		internal string Format(object v) => string.IsNullOrEmpty(FormatString) ? Convert.ToString(v, CultureInfo.CurrentCulture) : string.Format(CultureInfo.CurrentCulture, FormatString, v);
	}
	public class XRBindingCollection : Collection<XRBinding>
	{
		public void AddRange(XRBinding[] bindings) { foreach (var b in bindings) Add(b); }
		public XRBinding this[string propertyName] => this.FirstOrDefault(b => b.PropertyName == propertyName);
	}
	public class XRSummary
	{
		public SummaryRunning Running { get; set; }
		public SummaryFunc Func { get; set; }
		public string FormatString { get; set; }
	}
	public class XRControlCollection : Collection<XRControl>
	{
		public void AddRange(XRControl[] controls) { foreach (var c in controls) Add(c); }
	}

	/// <summary>A report control: text, bindings, style and children.</summary>
	public class XRControl : Component, ISupportInitialize
	{
		public string Name { get; set; }
		public virtual string Text { get; set; } = "";
		public PaddingInfo Padding { get; set; }
		public string StyleName { get; set; }
		public BorderSide Borders { get; set; }
		public Color BorderColor { get; set; }
		public float BorderWidth { get; set; }
		public Color BackColor { get; set; }
		public Color ForeColor { get; set; }
		public Font Font { get; set; }
		public TextAlignment TextAlignment { get; set; }
		public bool Visible { get; set; } = true;
		public bool Multiline { get; set; }
		public bool WordWrap { get; set; } = true;
		public SizeF SizeF { get; set; }
		public StylePriority StylePriority { get; } = new StylePriority();
		public XRBindingCollection DataBindings { get; } = new XRBindingCollection();
		public XRControlCollection Controls { get; } = new XRControlCollection();
		public XRSummary Summary { get; set; }
		public void BeginInit() { }
		public void EndInit() { }
		/// <summary>The text for one data row, or for a summary over the rows given.</summary>
		internal virtual IEnumerable<string> Render(object row, IList<object> summaryRows)
		{
			var b = DataBindings["Text"];
			if (b == null) return new[] { Text ?? "" };
			// Running is only checked against None here. The summary covers whatever rows the band
			// passes: the group for group bands and all rows for report bands. So a Page summary
			// is not reset per page as in DevExpress, and bands that pass null show the bound
			// value instead.
			if (Summary != null && Summary.Running != SummaryRunning.None && summaryRows != null)
			{
				var vals = summaryRows.Select(r => b.Value(r)).Where(v => v != null && !(v is DBNull)).Select(v => Convert.ToDecimal(v, CultureInfo.InvariantCulture)).ToList();
				object s = Summary.Func == SummaryFunc.Count ? vals.Count : vals.Count == 0 ? 0m : Summary.Func == SummaryFunc.Avg ? vals.Average() : Summary.Func == SummaryFunc.Min ? vals.Min() : Summary.Func == SummaryFunc.Max ? vals.Max() : vals.Sum();
				return new[] { string.IsNullOrEmpty(Summary.FormatString) ? b.Format(s) : string.Format(CultureInfo.CurrentCulture, Summary.FormatString, s) };
			}
			return new[] { b.Format(b.Value(row)) };
		}
	}
	public class XRLabel : XRControl { }
	/// <summary>
	/// Draws no line. It renders sixty dashes as a text line.
	/// </summary>
	public class XRLine : XRControl { internal override IEnumerable<string> Render(object row, IList<object> summaryRows) => new[] { new string('-', 60) }; }
	public class XRPageInfo : XRControl
	{
		public PageInfo PageInfo { get; set; } = PageInfo.NumberOfTotal;
		public string Format { get; set; }
		/// <summary>
		/// Page numbers render as an empty string, which Band.Lines drops, so NumberOfTotal prints
		/// nothing, unlike DevExpress.
		/// </summary>
		internal override IEnumerable<string> Render(object row, IList<object> summaryRows) => new[] { PageInfo == PageInfo.DateTime ? DateTime.Now.ToString(Format ?? "g") : PageInfo == PageInfo.UserName ? Environment.UserName : "" };
	}
	public class XRTableCell : XRControl { }
	public class XRTableCellCollection : Collection<XRTableCell>
	{
		public void AddRange(XRTableCell[] cells) { foreach (var c in cells) Add(c); }
	}
	public class XRTableRow : XRControl
	{
		public XRTableCellCollection Cells { get; } = new XRTableCellCollection();
		internal override IEnumerable<string> Render(object row, IList<object> summaryRows) => new[] { string.Join("\t", Cells.Select(c => c.Render(row, summaryRows).FirstOrDefault())) };
	}
	public class XRTableRowCollection : Collection<XRTableRow>
	{
		public void AddRange(XRTableRow[] rows) { foreach (var r in rows) Add(r); }
	}
	public class XRTable : XRControl
	{
		public XRTableRowCollection Rows { get; } = new XRTableRowCollection();
		internal override IEnumerable<string> Render(object row, IList<object> summaryRows) => Rows.SelectMany(r => r.Render(row, summaryRows));
	}

	public class GroupField
	{
		public GroupField() { }
		public GroupField(string fieldName) { FieldName = fieldName; }
		public GroupField(string fieldName, XRColumnSortOrder sortOrder) { FieldName = fieldName; SortOrder = sortOrder; }
		public string FieldName { get; set; }
		public XRColumnSortOrder SortOrder { get; set; } = XRColumnSortOrder.Ascending;
	}
	public class GroupFieldCollection : Collection<GroupField>
	{
		public void AddRange(GroupField[] fields) { foreach (var f in fields) Add(f); }
	}
	public class FormattingRuleFormatting { public DefaultBoolean Visible { get; set; } }
	public class FormattingRule : Component
	{
		public string Name { get; set; }
		public string Condition { get; set; }
		public string DataMember { get; set; }
		public FormattingRuleFormatting Formatting { get; } = new FormattingRuleFormatting();
	}
	public class FormattingRuleSheet : Collection<FormattingRule>
	{
		public void AddRange(FormattingRule[] rules) { foreach (var r in rules) Add(r); }
	}

	public class Band : XRControl
	{
		public float HeightF { get; set; }
		public int Height { get { return (int)HeightF; } set { HeightF = value; } }
		internal IEnumerable<string> Lines(object row, IList<object> rows) => Controls.Where(c => c.Visible).SelectMany(c => c.Render(row, rows)).Where(l => l.Length > 0);
	}
	public class BandCollection : Collection<Band>
	{
		public void AddRange(Band[] bands) { foreach (var b in bands) Add(b); }
	}
	public class DetailBand : Band { public GroupFieldCollection SortFields { get; } = new GroupFieldCollection(); }
	public class GroupHeaderBand : Band { public GroupFieldCollection GroupFields { get; } = new GroupFieldCollection(); }
	public class GroupFooterBand : Band { }
	public class PageHeaderBand : Band { }
	public class PageFooterBand : Band { }
	public class ReportHeaderBand : Band { }
	public class ReportFooterBand : Band { }
	public class TopMarginBand : Band { }
	public class BottomMarginBand : Band { }
	public class ReportPrintOptions { public int DetailCountAtDesignTime { get; set; } }

	/// <summary>A report: CreateDocument renders the bands over the rows of DataSource/DataMember, grouped and sorted as the bands say.</summary>
	public class XtraReport : Band
	{
		List<string> document;
		public BandCollection Bands { get; } = new BandCollection();
		public object DataSource { get; set; }
		public string DataMember { get; set; }
		public string DataSourceSchema { get; set; }
		public ParameterCollection Parameters { get; } = new ParameterCollection();
		public XRControlStyleSheet StyleSheet { get; } = new XRControlStyleSheet();
		public string StyleSheetPath { get; set; }
		/// <summary>
		/// Rules added here are never evaluated by CreateDocument, and StyleSheet styles are not
		/// applied either.
		/// </summary>
		public FormattingRuleSheet FormattingRuleSheet { get; } = new FormattingRuleSheet();
		public ReportPrintOptions ReportPrintOptions { get; } = new ReportPrintOptions();
		/// <summary>
		/// No parameter prompt is ever shown; parameters keep whatever Value was set in code.
		/// </summary>
		public bool RequestParameters { get; set; } = true;
		public string Version { get; set; }
		public event PrintEventHandler BeforePrint;
		public void CreateDocument()
		{
			BeforePrint?.Invoke(this, new PrintEventArgs());
			var rows = (ListBindingHelper.GetList(DataSource, DataMember) as IEnumerable)?.Cast<object>().ToList() ?? new List<object>();
			var detail = Bands.OfType<DetailBand>().FirstOrDefault();
			// Only the first GroupHeaderBand and GroupFooterBand are used, so several grouping
			// levels, as DevExpress allows, collapse to one.
			var groupHeader = Bands.OfType<GroupHeaderBand>().FirstOrDefault();
			var groupFooter = Bands.OfType<GroupFooterBand>().FirstOrDefault();
			Func<object, string, object> val = (r, f) => TypeDescriptor.GetProperties(r).Find(f, true)?.GetValue(r);
			var order = (groupHeader?.GroupFields ?? new GroupFieldCollection()).Concat(detail?.SortFields ?? new GroupFieldCollection()).Where(f => f.SortOrder != XRColumnSortOrder.None).ToList();
			IOrderedEnumerable<object> sorted = null;
			foreach (var f in order)
			{
				Func<object, object> key = r => val(r, f.FieldName);
				sorted = sorted == null ? (f.SortOrder == XRColumnSortOrder.Descending ? rows.OrderByDescending(key) : rows.OrderBy(key)) : (f.SortOrder == XRColumnSortOrder.Descending ? sorted.ThenByDescending(key) : sorted.ThenBy(key));
			}
			if (sorted != null) rows = sorted.ToList();
			var doc = new List<string>();
			foreach (var b in Bands.OfType<ReportHeaderBand>()) doc.AddRange(b.Lines(rows.FirstOrDefault(), rows));
			// Page headers and footers render once, at the start and end of the whole text, as the
			// output has no pages.
			foreach (var b in Bands.OfType<PageHeaderBand>()) doc.AddRange(b.Lines(null, null));
			var groups = groupHeader == null || groupHeader.GroupFields.Count == 0 ? new List<List<object>> { rows } : rows.GroupBy(r => string.Join("\u0001", groupHeader.GroupFields.Select(f => val(r, f.FieldName)))).Select(g => g.ToList()).ToList();
			foreach (var g in groups.Where(x => x.Count > 0))
			{
				if (groupHeader != null) doc.AddRange(groupHeader.Lines(g[0], g));
				if (detail != null) foreach (var r in g) doc.AddRange(detail.Lines(r, null));
				if (groupFooter != null) doc.AddRange(groupFooter.Lines(g[0], g));
			}
			foreach (var b in Bands.OfType<ReportFooterBand>()) doc.AddRange(b.Lines(rows.LastOrDefault(), rows));
			foreach (var b in Bands.OfType<PageFooterBand>()) doc.AddRange(b.Lines(null, null));
			document = doc;
		}
		List<string> Document { get { if (document == null) CreateDocument(); return document; } }
		/// <summary>
		/// Exports write the rendered text lines, split at tabs for the tabular formats, rather
		/// than laid-out pages.
		/// </summary>
		public void ExportToPdf(string path) { ExportWriter.Pdf(path, Document); }
		public void ExportToText(string path) { System.IO.File.WriteAllLines(path, Document); }
		public void ExportToHtml(string path) { ExportWriter.Html(path, new string[0], Document.Select(l => l.Split('\t'))); }
		public void ExportToRtf(string path) { ExportWriter.Rtf(path, new string[0], Document.Select(l => l.Split('\t'))); }
		public void ExportToXlsx(string path) { ExportWriter.Xlsx(path, new string[0], Document.Select(l => l.Split('\t'))); }
		public void ExportToXls(string path) { ExportWriter.Xls(path, new string[0], Document.Select(l => l.Split('\t'))); }
		/// <summary>
		/// Shows the text lines in a modal, read-only monospace text box rather than a paged print
		/// preview.
		/// </summary>
		public void ShowPreview()
		{
			using (var f = new Form { Text = Name ?? "Report", Width = 800, Height = 600 })
			{
				f.Controls.Add(new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, Dock = DockStyle.Fill, Font = new Font(FontFamily.GenericMonospace, 9), Text = string.Join(Environment.NewLine, Document) });
				f.ShowDialog();
			}
		}
	}
}
