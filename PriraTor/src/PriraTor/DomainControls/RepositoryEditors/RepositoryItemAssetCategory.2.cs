/*
 * A DevExpress image combo repository item listing instrument types as asset categories, each with
 * an icon matched to the display scale. InitializeComponent loads 33 images of 16x16: eleven
 * icons, then the same eleven with _144DPI and _192DPI keys. InitAssetCategoryCombo picks the
 * image group from AppState.ScaleFactor and rebuilds the list. Setting ShowIndexAssetCategory
 * rebuilds it again, with or without a leading Index entry. The static constructor registers the
 * editor with DevExpress as the CustomEditName.
 */
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.Registrator;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;
using PriraTor.Common;

namespace PriraTor.DomainControls.RepositoryEditors
{
  [UserRepositoryItem("RegisterCustomEdit")]
  public class RepositoryItemAssetCategory : RepositoryItemImageComboBox
  {
    /// <summary>
    /// Defaults to false, so the Index entry is missing unless the property is set.
    /// </summary>
    private bool _ShowIndexAssetCategory;
    public const string CustomEditName = "(TDP) Asset Category Combo Box";
    private IContainer components;
    private ImageCollection imageCollection;

    static RepositoryItemAssetCategory()
    {
      RepositoryItemAssetCategory.RegisterCustomEdit();
    }

    public RepositoryItemAssetCategory()
    {
      this.InitializeComponent();
      this.InitAssetCategoryCombo();
      // The items' image indexes point into this collection; it holds the three scale groups.
      this.SmallImages = (object) this.imageCollection;
    }

    /// <summary>
    /// Hidden from the property grid and left out of designer code, because the list is always
    /// generated by InitAssetCategoryCombo.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public override ImageComboBoxItemCollection Items
    {
      get
      {
        return base.Items;
      }
    }

    public override string EditorTypeName
    {
      get
      {
        return "(TDP) Asset Category Combo Box";
      }
    }

    public static void RegisterCustomEdit()
    {
      System.Drawing.Image image = (System.Drawing.Image) null;
      try
      {
        System.IO.Stream manifestResourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("PriraTor.Resources.flag_hungary.png");
        if (manifestResourceStream != null)
          image = (System.Drawing.Image) (System.Drawing.Bitmap) System.Drawing.Image.FromStream(manifestResourceStream);
      }
      catch
      {
      }
      EditorRegistrationInfo.Default.Editors.Add(new EditorClassInfo("(TDP) Asset Category Combo Box", typeof (ImageComboBoxEdit), typeof (RepositoryItemAssetCategory), typeof (ImageComboBoxEditViewInfo), (BaseEditPainter) new ImageComboBoxEditPainter(), true, image));
    }

    public bool ShowIndexAssetCategory
    {
      get
      {
        return this._ShowIndexAssetCategory;
      }
      set
      {
        this._ShowIndexAssetCategory = value;
        // Every set rebuilds the list, even when the value does not change.
        this.InitAssetCategoryCombo();
      }
    }

    private void InitAssetCategoryCombo()
    {
      // Clearing first keeps repeated rebuilds from stacking duplicate entries.
      this.Items.Clear();
      // Eleven images per scale group, matching the key order in InitializeComponent.
      int num1 = 11;
      int num2 = 0;
      // Scale below 1.5 uses group 0, from 1.5 up to below 2 uses group 1, and 2 or more uses
      // group 2. At scale 1.5 the offset is 11, so Bond's image is 1 + 11 = 12, the _144DPI blue
      // bullet.
      if (AppState.ScaleFactor < 1.5){
		num2 = 0;
}
      else
      {
        num2 = AppState.ScaleFactor < 2 ? 1 : 2;
      }
      int num3 = num2 * num1;
      // Added before the other ten so that, when shown, Index heads the list.
      if (this.ShowIndexAssetCategory)
        this.Items.Add(new ImageComboBoxItem(ActionCaptions.AssetCategoryIndex(), (object) InstrumentType.IndexOption, 8 + num3));
      // The number before the offset is the icon's position within one group, from 0 for All to 10
      // for CFD.
      this.Items.AddRange(new ImageComboBoxItem[10]
      {
        new ImageComboBoxItem(ActionCaptions.AssetCategoryAll(), (object) InstrumentType.None, num3),
        new ImageComboBoxItem(ActionCaptions.AssetCategoryCFD(), (object) InstrumentType.CFD, 10 + num3),
        new ImageComboBoxItem(ActionCaptions.AssetCategoryFuture(), (object) InstrumentType.Future, 5 + num3),
        new ImageComboBoxItem(ActionCaptions.AssetCategoryBond(), (object) InstrumentType.Bond, 1 + num3),
        new ImageComboBoxItem(ActionCaptions.AssetCategoryCurrency(), (object) InstrumentType.SpotCurrency, 6 + num3),
        new ImageComboBoxItem(ActionCaptions.AssetCategoryCrypto(), (object) InstrumentType.CryptoCurrency, 7 + num3),
        new ImageComboBoxItem(ActionCaptions.AssetCategoryEquity(), (object) InstrumentType.Stock, 3 + num3),
        new ImageComboBoxItem(ActionCaptions.AssetCategoryOption(), (object) InstrumentType.Option, 4 + num3),
        new ImageComboBoxItem(ActionCaptions.AssetCategoryPrivateEquity(), (object) InstrumentType.CustomStock, 9 + num3),
        new ImageComboBoxItem(ActionCaptions.AssetCategoryETF(), (object) InstrumentType.ExchangeTradedFund, 2 + num3)
      });
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && this.components != null)
        this.components.Dispose();
      base.Dispose(disposing);
    }

    /// <summary>
    /// The images come from the resource stream; the key names only label the 33 indexes. BeginInit
    /// and EndInit bracket the setup so the collection and item apply changes together.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = (IContainer) new Container();
      ComponentResourceManager resources = new ComponentResourceManager(typeof (RepositoryItemAssetCategory));
      this.imageCollection = new ImageCollection(this.components);
      ((ISupportInitialize) this.imageCollection).BeginInit();
      ((ISupportInitialize) this).BeginInit();
      this.imageCollection.ImageSize = new Size(16, 16);
      this.imageCollection.ImageStream = (ImageCollectionStreamer) resources.GetObject("imageCollection.ImageStream");
      this.imageCollection.IsDpiAware = DefaultBoolean.True;
      this.imageCollection.Images.SetKeyName(0, "bullet_ball_black.png");
      this.imageCollection.Images.SetKeyName(1, "bullet_ball_blue.png");
      this.imageCollection.Images.SetKeyName(2, "bullet_ball_darkgreen.png");
      this.imageCollection.Images.SetKeyName(3, "bullet_ball_green.png");
      this.imageCollection.Images.SetKeyName(4, "bullet_ball_orange.png");
      this.imageCollection.Images.SetKeyName(5, "bullet_ball_red.png");
      this.imageCollection.Images.SetKeyName(6, "bullet_ball_grey.png");
      this.imageCollection.Images.SetKeyName(7, "bullet_ball_yellow.png");
      this.imageCollection.Images.SetKeyName(8, "bullet_ball_darkblue.png");
      this.imageCollection.Images.SetKeyName(9, "cubes_blue.png");
      this.imageCollection.Images.SetKeyName(10, "bullet_ball_glass_light_red.png");
      this.imageCollection.Images.SetKeyName(11, "bullet_ball_black.png_144DPI");
      this.imageCollection.Images.SetKeyName(12, "bullet_ball_blue.png_144DPI");
      this.imageCollection.Images.SetKeyName(13, "bullet_ball_darkgreen.png_144DPI");
      this.imageCollection.Images.SetKeyName(14, "bullet_ball_green.png_144DPI");
      this.imageCollection.Images.SetKeyName(15, "bullet_ball_orange.png_144DPI");
      this.imageCollection.Images.SetKeyName(16, "bullet_ball_red.png_144DPI");
      this.imageCollection.Images.SetKeyName(17, "bullet_ball_grey.png_144DPI");
      this.imageCollection.Images.SetKeyName(18, "bullet_ball_yellow.png_144DPI");
      this.imageCollection.Images.SetKeyName(19, "bullet_ball_darkblue.png_144DPI");
      this.imageCollection.Images.SetKeyName(20, "cubes_blue.png_144DPI");
      this.imageCollection.Images.SetKeyName(21, "bullet_ball_glass_light_red.png_144DPI");
      this.imageCollection.Images.SetKeyName(22, "bullet_ball_black.png_192DPI");
      this.imageCollection.Images.SetKeyName(23, "bullet_ball_blue.png_192DPI");
      this.imageCollection.Images.SetKeyName(24, "bullet_ball_darkgreen.png_192DPI");
      this.imageCollection.Images.SetKeyName(25, "bullet_ball_green.png_192DPI");
      this.imageCollection.Images.SetKeyName(26, "bullet_ball_orange.png_192DPI");
      this.imageCollection.Images.SetKeyName(27, "bullet_ball_red.png_192DPI");
      this.imageCollection.Images.SetKeyName(28, "bullet_ball_grey.png_192DPI");
      this.imageCollection.Images.SetKeyName(29, "bullet_ball_yellow.png_192DPI");
      this.imageCollection.Images.SetKeyName(30, "bullet_ball_darkblue.png_192DPI");
      this.imageCollection.Images.SetKeyName(31, "cubes_blue.png_192DPI");
      this.imageCollection.Images.SetKeyName(32, "bullet_ball_glass_light_red.png_192DPI");
      ((ISupportInitialize) this.imageCollection).EndInit();
      ((ISupportInitialize) this).EndInit();
    }
  }
}
