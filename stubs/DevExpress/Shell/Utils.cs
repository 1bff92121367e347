// Stand-in for DevExpress (DevExpress.Utils): appearance, formats and image lists kept as plain values for Windows Forms.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace DevExpress.Utils
{
	public enum DefaultBoolean { True, False, Default }
	public enum FormatType { None, Numeric, DateTime, Custom }
	public enum HorzAlignment { Default, Near, Center, Far }
	public enum VertAlignment { Default, Top, Center, Bottom }
	public enum WordWrap { Default, Wrap, NoWrap }
	public enum Locations { Default, Left, Top, Right, Bottom }
	public enum EditorShowMode { Default, MouseDown, MouseUp, Click, MouseDownFocused }

	public class FormatInfo
	{
		public FormatType FormatType { get; set; }
		public string FormatString { get; set; } = "";
		public IFormatProvider Format { get; set; }

		public virtual string GetDisplayText(object val)
		{
			if (val == null || val is DBNull) return "";
			string f = FormatString;
			if (FormatType == FormatType.None || string.IsNullOrEmpty(f)) return Convert.ToString(val, CultureInfo.CurrentCulture);
			if (FormatType == FormatType.DateTime && !(val is DateTime) && !(val is IFormattable)) return val.ToString();
			try { return f.Contains("{") ? string.Format(Format ?? CultureInfo.CurrentCulture, f, val) : (val is IFormattable fv ? fv.ToString(f, Format ?? CultureInfo.CurrentCulture) : val.ToString()); }
			catch (FormatException) { return val.ToString(); }
		}

		public void Assign(FormatInfo info) { FormatType = info.FormatType; FormatString = info.FormatString; Format = info.Format; }
		public override string ToString() => FormatString;
	}

	public class AppearanceOptions
	{
		public bool UseBackColor { get; set; }
		public bool UseForeColor { get; set; }
		public bool UseFont { get; set; }
		public bool UseTextOptions { get; set; }
		public bool UseBorderColor { get; set; }
	}

	public class TextOptions
	{
		public HorzAlignment HAlignment { get; set; }
		public VertAlignment VAlignment { get; set; }
		public WordWrap WordWrap { get; set; }
	}

	/// <summary>Colors and font of a control part; the setters turn on the matching Use... option.</summary>
	public class AppearanceObject
	{
		static Font defaultFont = Control.DefaultFont, defaultMenuFont = SystemFonts.MenuFont ?? Control.DefaultFont;
		public static Font DefaultFont { get { return defaultFont; } set { defaultFont = value ?? Control.DefaultFont; } }
		public static Font DefaultMenuFont { get { return defaultMenuFont; } set { defaultMenuFont = value ?? Control.DefaultFont; } }
		public event EventHandler Changed;
		Color backColor = Color.Empty, foreColor = Color.Empty, borderColor = Color.Empty;
		Font font;
		public AppearanceOptions Options { get; } = new AppearanceOptions();
		public TextOptions TextOptions { get; } = new TextOptions();
		public Color BackColor { get { return backColor; } set { backColor = value; Options.UseBackColor = !value.IsEmpty; OnChanged(); } }
		public Color BackColor2 { get; set; }
		public Color ForeColor { get { return foreColor; } set { foreColor = value; Options.UseForeColor = !value.IsEmpty; OnChanged(); } }
		public Color BorderColor { get { return borderColor; } set { borderColor = value; Options.UseBorderColor = !value.IsEmpty; OnChanged(); } }
		public Font Font { get { return font ?? DefaultFont; } set { font = value; Options.UseFont = value != null; OnChanged(); } }
		public int FontSizeDelta { get; set; }
		public FontStyle FontStyleDelta { get; set; }
		public System.Drawing.Drawing2D.LinearGradientMode GradientMode { get; set; }
		public Image Image { get; set; }
		protected void OnChanged() { Changed?.Invoke(this, EventArgs.Empty); }
		/// <summary>
		/// Copies only the back color, fore color, font and their three Use options, unlike
		/// DevExpress, which copies every appearance setting; BorderColor, BackColor2, TextOptions,
		/// Image, gradient and font deltas keep their own values.
		/// </summary>
		public virtual void Assign(AppearanceObject a) { backColor = a.backColor; foreColor = a.foreColor; font = a.font; Options.UseBackColor = a.Options.UseBackColor; Options.UseForeColor = a.Options.UseForeColor; Options.UseFont = a.Options.UseFont; OnChanged(); }
		/// <summary>
		/// Clears only the back color, fore color and font, unlike DevExpress, which resets every
		/// setting; the Use options stay on, and ApplyTo skips the empty values only because it
		/// also checks for them.
		/// </summary>
		public void Reset() { backColor = foreColor = Color.Empty; font = null; OnChanged(); }
		/// <summary>Puts the set values on a Windows Forms control.</summary>
		public void ApplyTo(Control c)
		{
			if (c == null) return;
			if (Options.UseBackColor && !backColor.IsEmpty) c.BackColor = backColor;
			if (Options.UseForeColor && !foreColor.IsEmpty) c.ForeColor = foreColor;
			if (Options.UseFont && font != null) c.Font = font;
		}
	}

	public class AppearanceObjectEx : AppearanceObject { }

	public class ImageInfo
	{
		public string Name { get; set; }
		public Image Image { get; set; }
	}

	/// <summary>The images of an ImageCollection; SetKeyName past the end adds blank placeholders.</summary>
	public class Images : List<Image>
	{
		internal Size size = new Size(16, 16);
		readonly List<string> keys = new List<string>();
		public List<ImageInfo> InnerImages
		{
			get { var r = new List<ImageInfo>(); for (int i = 0; i < Count; i++) r.Add(new ImageInfo { Name = i < keys.Count ? keys[i] : "", Image = this[i] }); return r; }
		}
		public string[] Keys => keys.ToArray();
		public void SetKeyName(int index, string name)
		{
			while (Count <= index) Add(new Bitmap(size.Width, size.Height));
			while (keys.Count <= index) keys.Add("");
			keys[index] = name;
		}
		public void Add(Image image, string key) { Add(image); while (keys.Count < Count - 1) keys.Add(""); keys.Add(key); }
		public Image this[string key] { get { int i = keys.IndexOf(key); return i >= 0 && i < Count ? this[i] : null; } }
	}

	[Serializable]
	public class ImageCollectionStreamer
	{
		readonly List<Image> images = new List<Image>();
		[NonSerialized] ImageCollection collection;
		public ImageCollectionStreamer() { }
		public ImageCollectionStreamer(ImageCollection c) { images.AddRange(c.Images); collection = c; }
		public ImageCollection Collection
		{
			get { if (collection == null) { collection = new ImageCollection(); collection.Images.AddRange(images); } return collection; }
		}
	}

	public class ImageCollection : Component, ISupportInitialize
	{
		public void BeginInit() { }
		public void EndInit() { }
		public ImageCollection() { }
		public ImageCollection(IContainer container) { container?.Add(this); }
		public Images Images { get; } = new Images();
		public Size ImageSize { get { return Images.size; } set { Images.size = value; } }
		public DefaultBoolean IsDpiAware { get; set; }
		public ImageCollectionStreamer ImageStream
		{
			get { return new ImageCollectionStreamer(this); }
			set { if (value != null && value.Collection != this) Images.AddRange(value.Collection.Images); }
		}
		/// <summary>
		/// Ignores galleryPath, unlike DevExpress, which loads the image from its image gallery;
		/// with a null image the slot keeps whatever it had, a blank 16 by 16 bitmap (by default)
		/// if SetKeyName just added it.
		/// </summary>
		public void InsertGalleryImage(string name, string galleryPath, Image image, int index)
		{
			Images.SetKeyName(index, name);
			if (image != null) Images[index] = image;
		}
		/// <summary>An ImageList with the same images, for the Windows Forms controls the stand-in builds on.</summary>
		public ImageList ToImageList()
		{
			var l = new ImageList { ImageSize = ImageSize, ColorDepth = ColorDepth.Depth32Bit };
			foreach (var i in Images) l.Images.Add(i);
			return l;
		}
	}

	public class ToolTipController : Component
	{
		public ToolTipController() { }
		public ToolTipController(IContainer container) { container?.Add(this); }
		public AppearanceObject Appearance { get; } = new AppearanceObject();
	}
}

namespace DevExpress.Utils.Svg
{
	public class SvgImage { }
}
