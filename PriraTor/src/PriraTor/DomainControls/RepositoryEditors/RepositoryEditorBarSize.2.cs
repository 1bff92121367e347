/*
 * A DevExpress image combo repository item whose items are the seven BarSize values with localized
 * captions and no images. The static constructor registers the editor under the name "(TDP) Bar
 * Size Combo Box" in DevExpress's editor registry. Each instance fills its list in the
 * constructor.
 */
using System.ComponentModel;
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
  /// <summary>
  /// The attribute names the registration method for the DevExpress designer; the static
  /// constructor calls the same method when the type is first used.
  /// </summary>
  [UserRepositoryItem("RegisterCustomEdit")]
  public class RepositoryEditorBarSize : RepositoryItemImageComboBox
  {
    public const string CustomEditName = "(TDP) Bar Size Combo Box";
    private IContainer components;

    static RepositoryEditorBarSize()
    {
      RepositoryEditorBarSize.RegisterCustomEdit();
    }

    public RepositoryEditorBarSize()
    {
      this.InitializeComponent();
      this.InitAssetCategoryCombo();
    }

    public override string EditorTypeName
    {
      get
      {
        // Returns the same string as the registered editor name, which ties this item to its
        // registration entry.
        return "(TDP) Bar Size Combo Box";
      }
    }

    public static void RegisterCustomEdit()
    {
      System.Drawing.Image image = (System.Drawing.Image) null;
      // Any failure while reading the embedded PNG is swallowed, so registration still runs, with
      // a null icon.
      try
      {
        System.IO.Stream manifestResourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("PriraTor.Resources.flag_hungary.png");
        if (manifestResourceStream != null)
          image = (System.Drawing.Image) (System.Drawing.Bitmap) System.Drawing.Image.FromStream(manifestResourceStream);
      }
      catch
      {
      }
      // The editor reuses the stock ImageComboBoxEdit, its view info and its painter; only the
      // repository item is custom.
      EditorRegistrationInfo.Default.Editors.Add(new EditorClassInfo("(TDP) Bar Size Combo Box", typeof (ImageComboBoxEdit), typeof (RepositoryEditorBarSize), typeof (ImageComboBoxEditViewInfo), (BaseEditPainter) new ImageComboBoxEditPainter(), true, image));
    }

    private void InitAssetCategoryCombo()
    {
      // Items run from the shortest bar to daily, and each stores its BarSize value boxed as the
      // edit value.
      this.Items.AddRange(new ImageComboBoxItem[7]
      {
        new ImageComboBoxItem(ActionCaptions.BarSizeComboCaptionMicroBar(), (object) BarSize.MicroBar),
        new ImageComboBoxItem(ActionCaptions.BarSizeComboCaptionSecond5(), (object) BarSize.FiveSeconds),
        new ImageComboBoxItem(ActionCaptions.BarSizeComboCaptionSecond30(), (object) BarSize.ThirtySeconds),
        new ImageComboBoxItem(ActionCaptions.BarSizeComboCaptionMinute1(), (object) BarSize.OneMinute),
        new ImageComboBoxItem(ActionCaptions.BarSizeComboCaptionMinute15(), (object) BarSize.FifteenMinutes),
        new ImageComboBoxItem(ActionCaptions.BarSizeComboCaptionHour1(), (object) BarSize.OneHour),
        new ImageComboBoxItem(ActionCaptions.BarSizeComboCaptionDay(), (object) BarSize.Daily)
      });
    }

    protected override void Dispose(bool disposing)
    {
      // Disposes the designer container only when called from Dispose, not from a finalizer.
      if (disposing && this.components != null)
        this.components.Dispose();
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.components = (IContainer) new Container();
    }
  }
}
