using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.Registrator;
using DevExpress.XtraEditors.ViewInfo;
using DevExpress.XtraEditors.Repository;
using PriraTor.Common;

namespace PriraTor.DomainControls.RepositoryEditors
{
   /// <summary>
   ///  A class to edit 'Long or Short' data within a grid
   ///  Just extends DevExpress.XtraEditors.Repository.RepositoryItemImageComboBox
   ///  adding default images and items and a custom edit to ease its use
   /// </summary>
   [UserRepositoryItem("RegisterCustomEdit")]
   public sealed class RepositoryItemLongOrShort : RepositoryItemImageComboBox
   {
      /// <summary>
      /// Name of the editor shown to users
      /// </summary>
      public const string CustomEditName = "(TDP) Long or Short";

      private IContainer components;
      private ImageCollection imageCollectionLongOrShort;

      /// <summary>
      /// Register the custom repository item within a static constructor.
      /// </summary>
      static RepositoryItemLongOrShort()
      {
         // Runs once per type, before the first instance or static member is used, so the editor
         // is listed with the factory before any grid asks for it by name.
         RegisterCustomEdit();
      }

      /// <summary>
      /// Constructor of the (TDP) Long or Short custom repository item
      /// </summary>
      public RepositoryItemLongOrShort()
      {
         // InitializeComponent must run first: InitializeProperties and SmallImages both depend on
         // the image collection it creates.
         InitializeComponent();
         InitializeProperties();
         SmallImages = imageCollectionLongOrShort;
      }

      /// <summary>
      /// To set up the items in the combo box
      /// </summary>
      [Browsable(false)]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      public override ImageComboBoxItemCollection Items
      {
         get { return base.Items; }
      }

      /// <summary>
      /// On the grid, will ask for an editor with this name. This name must
      /// match that given to the custom edit provided when registering the
      /// custom edit in the grid.
      /// </summary>
      public override string EditorTypeName
      {
         get { return CustomEditName; }
      }

      /// <summary>
      /// Registers the custom edit with the grid, icon included.
      /// If not, when on the grid, the edit won't come on the drop down list of
      /// available editors, because it is not known to the editor factory.
      /// That is it won't appear until clearly registered it with the factory.
      /// </summary>
      public static void RegisterCustomEdit()
      {
         // Stays null when the resource is absent or unreadable, and the editor is then registered
         // without an icon.
         Image ico = null;
         try
         {
            // Reads the same resource stream InitializeComponent loads; image 0 of it becomes the
            // icon shown in the editor list.
            var icon = (ImageCollectionStreamer)new ComponentResourceManager(typeof(RepositoryItemLongOrShort)).GetObject("imageCollectionLongOrShort.ImageStream");
            if (icon != null)
            {
               var bmp = (Bitmap)icon.Collection.Images[0];
               ico = bmp;
            }
         }
         catch { }

         // The name, editor, repository, view info and painter types given here must match
         // EditorTypeName and this class, or the grid cannot build the editor.
         EditorRegistrationInfo.Default.Editors
            .Add(new EditorClassInfo(CustomEditName, typeof(ImageComboBoxEdit),
               typeof(RepositoryItemLongOrShort), typeof(ImageComboBoxEditViewInfo),
               new ImageComboBoxEditPainter(), true, ico));
      }

      // adds some default items to the drop down list. Since it is a image edit:
      //      1 - fills the list with images given a collection and
      //      2 - take care of DPI scaling
      private void InitializeProperties()
      {
         // image collection offset per item, ImageCollectionLongOrShort should have the same number of items as the number of
         // different DPIs supported times the SmallImages and LargeImages combined. so it scales up and down with DPI changes
         const int offset = 3; // 'Long', 'Short', and 'flat' - for long, short and neutral position
         var xOffset = 0;
         // Thresholds pick one of four bands (100%, 125%, 150%, 200% or more), matching the four
         // sets of three images keyed in InitializeComponent.
         if (AppState.ScaleFactor < 1.25) // for 100% scaling
            xOffset = 0;
         else if (AppState.ScaleFactor < 1.5) // for 125% scaling
            xOffset = 1;
         else if (AppState.ScaleFactor < 2) // for 150% scaling
            xOffset = 2;
         else
            xOffset = 3;
         // Each scaling band holds three consecutive images, so the band number times 3 gives the
         // first index; at 150% scaling that is 2 * 3 = 6, the 144DPI 'up' image.
         xOffset *= offset;
         // The item order sets each item's image: long takes the band's first image, short the
         // second, flat the third.
         Items.AddRange(new[]
         {
           new ImageComboBoxItem(ActionCaptions.PositionDirectionLong(), PositionDirection.LongPosn, xOffset),
           new ImageComboBoxItem(ActionCaptions.PositionDirectionShort(), PositionDirection.ShortPosn, 1+xOffset),
           new ImageComboBoxItem(ActionCaptions.PositionDirectionNa(), PositionDirection.FlatPosn, 2+xOffset)
         });
      }


      /// <summary>
      ///   Clean up any resources being used.
      /// </summary>
      protected override void Dispose(bool disposing)
      {
         // The container owns the image collection, so disposing it also releases the images.
         if (disposing && (components != null))
            components.Dispose();
         base.Dispose(disposing);
      }

      /// <summary>
      /// Mandatory for the designer to work.
      /// Loads the image collections with the corresponding icons for the different DPIs
      /// supported. This happens when the Designer is loaded.
      /// </summary>
      private void InitializeComponent()
      {
         components = new Container();
         var resources = new ComponentResourceManager(typeof (RepositoryItemLongOrShort));
         imageCollectionLongOrShort = new ImageCollection(components);
         ((ISupportInitialize)(imageCollectionLongOrShort)).BeginInit();
         ((ISupportInitialize) (this)).BeginInit();
         imageCollectionLongOrShort.ImageSize = new Size(16, 16);
         imageCollectionLongOrShort.ImageStream =
            ((ImageCollectionStreamer) (resources.GetObject("imageCollectionLongOrShort.ImageStream")));
         imageCollectionLongOrShort.IsDpiAware = DefaultBoolean.False;
         imageCollectionLongOrShort.Images.SetKeyName(0, "up.png");
         imageCollectionLongOrShort.Images.SetKeyName(1, "down.png");
         imageCollectionLongOrShort.Images.SetKeyName(2, "navigate_minus.png");
         imageCollectionLongOrShort.Images.SetKeyName(3, "up.png_120DPI");
         imageCollectionLongOrShort.Images.SetKeyName(4, "down.png_120DPI");
         imageCollectionLongOrShort.Images.SetKeyName(5, "navigate_minus.png_120DPI");
         imageCollectionLongOrShort.Images.SetKeyName(6, "up.png_144DPI");
         imageCollectionLongOrShort.Images.SetKeyName(7, "down.png_144DPI");
         imageCollectionLongOrShort.Images.SetKeyName(8, "navigate_minus.png_144DPI");
         imageCollectionLongOrShort.Images.SetKeyName(9, "up.png_192DPI");
         imageCollectionLongOrShort.Images.SetKeyName(10, "down.png_192DPI");
         imageCollectionLongOrShort.Images.SetKeyName(11, "navigate_minus.png_192DPI");
         ((ISupportInitialize)(imageCollectionLongOrShort)).EndInit();
         ((ISupportInitialize) (this)).EndInit();
      }
   }
}
