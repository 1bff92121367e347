// Stand-in for dotnetCHARTING's WinForms Chart control: holds the chart model and draws it with GDI+ (see ChartRenderer.cs).
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace dotnetCHARTING.WinForms
{
    public partial class Chart : UserControl, ISupportInitialize
    {
        public Chart()
        {
            FileManager = new FileManager(this);
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw, true);
        }

        public string Application { get; set; }
        public string ApplicationDNC { get; set; }
        public Background Background { get; } = new Background();
        public Annotation Box { get; set; } = new Annotation();
        public ChartArea ChartArea { get; } = new ChartArea();
        public object DataGrid { get; set; }
        public Element DefaultElement { get; } = new Element();
        public Shadow DefaultShadow { get; } = new Shadow();
        public FileManager FileManager { get; private set; }
        public string FileName { get; set; }
        public ImageFormat ImageFormat { get; set; }
        public bool LegacyMode { get; set; }
        public Label NoDataLabel { get; set; } = new Label("No Data");
        public Series Series { get; } = new Series();
        public SeriesCollection SeriesCollection { get; } = new SeriesCollection();
        public ShadingEffectMode ShadingEffectMode { get; set; }
        public DateTime StartDateOfYear { get; set; }
        public string TempDirectory { get; set; }
        public string Title { get; set; }
        public string ToolTipTemplate { get; set; }
        public ChartType Type { get; set; }
        public bool Use3D { get; set; }
        public View3D View3D { get; set; } = new View3D();
        public PieLabelMode PieLabelMode { get; set; }
        public Series DefaultSeries { get; } = new Series();
        public Color[] Palette { get; set; }

        public string NoDataText
        {
            get { return NoDataLabel.Text; }
            set { NoDataLabel.Text = value; }
        }

        public LegendBox LegendBox
        {
            get { return ChartArea.LegendBox; }
        }

        public TitleBox TitleBox
        {
            get { return ChartArea.TitleBox; }
        }

        public Axis XAxis
        {
            get { return ChartArea.XAxis; }
            set { ChartArea.XAxis = value; }
        }

        public Axis YAxis
        {
            get { return ChartArea.YAxis; }
            set { ChartArea.YAxis = value; }
        }

        public void BeginInit() { }

        public void EndInit()
        {
            Invalidate();
        }
    }
}
