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
using PriraTor.Database.Extensibility.Enums;

namespace PriraTor.DomainControls.RepositoryEditors
{
   /// <summary>
   /// A class to edit 'Trade Direction' data within a grid
   /// Just extends DevExpress.XtraEditors.Repository.RepositoryItemImageComboBox
   /// adding default images and items and a custom edit to ease its use
   /// </summary>
   [UserRepositoryItem("RegisterCustomEdit")]
   public class RepositoryItemTradeDirection : RepositoryItemImageComboBox
   {
      /// <summary>
      /// Name of the editor shown to users
      /// </summary>
      public const string CustomEditName = "(TDP) Buy or Sell";

      private IContainer components;
      private ImageCollection imageCollectionTradeDirection;

      /// <summary>
      /// Register the custom repository item within a static constructor.
      /// </summary>
      static RepositoryItemTradeDirection()
      {
         // Runs once per type so that the editor is registered before any grid asks for it.
         RegisterCustomEdit();
      }

      /// <summary>
      /// Constructor of the (TDP) Buy or Sell custom repository item
      /// </summary>
      public RepositoryItemTradeDirection()
      {
         // InitializeComponent must come first, since SmallImages uses the image collection it
         // creates.
         InitializeComponent();
         InitializeProperties();
         SmallImages = imageCollectionTradeDirection;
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
         Image ico = null;
         try
         {
            // A missing or unreadable resource leaves ico null, and registration then goes ahead
            // without an icon.
            var icon = (ImageCollectionStreamer)new ComponentResourceManager(typeof(RepositoryItemTradeDirection)).GetObject("imageCollectionTradeDirection.ImageStream");
            if (icon != null)
            {
               var bmp = (Bitmap)icon.Collection.Images[0];
               ico = bmp;
            }
         }
         catch{}

         // The name and types here must match EditorTypeName and this class.
         EditorRegistrationInfo.Default.Editors
            .Add(new EditorClassInfo(CustomEditName, typeof(ImageComboBoxEdit),
               typeof(RepositoryItemTradeDirection), typeof(ImageComboBoxEditViewInfo),
               new ImageComboBoxEditPainter(), true, ico));
      }

      // fills the list with images given a collection
      private void InitializeProperties()
      {
         // Indexes 0 and 1 are always used, so the base images show whatever the screen scaling;
         // the higher-DPI entries in the collection are not selected here.
         Items.AddRange(new[]
         {
             new ImageComboBoxItem(StringResources.GetRiBuy(),TradeDirection.Buy, 0),
             new ImageComboBoxItem(StringResources.GetRiSell(),TradeDirection.Sell, 1)
         });
      }


      /// <summary>
      ///   Clean up any resources being used.
      /// </summary>
      protected override void Dispose(bool disposing)
      {
         // The container owns the image collection and disposes it with its images.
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
         var resources = new ComponentResourceManager(typeof (RepositoryItemTradeDirection));
         imageCollectionTradeDirection = new ImageCollection(components);
         ((ISupportInitialize)(imageCollectionTradeDirection)).BeginInit();
         ((ISupportInitialize)(this)).BeginInit();
         imageCollectionTradeDirection.ImageSize = new Size(16, 16);
         imageCollectionTradeDirection.ImageStream =
            ((ImageCollectionStreamer) (resources.GetObject("imageCollectionTradeDirection.ImageStream")));
         imageCollectionTradeDirection.IsDpiAware = DefaultBoolean.False;
         imageCollectionTradeDirection.Images.SetKeyName(0, "up.png");
         imageCollectionTradeDirection.Images.SetKeyName(1, "down.png");
         imageCollectionTradeDirection.Images.SetKeyName(2, "up.png_120DPI");
         imageCollectionTradeDirection.Images.SetKeyName(3, "down.png_120DPI");
         imageCollectionTradeDirection.Images.SetKeyName(4, "up.png_144DPI");
         imageCollectionTradeDirection.Images.SetKeyName(5, "down.png_144DPI");
         imageCollectionTradeDirection.Images.SetKeyName(6, "up.png_196DPI");
         imageCollectionTradeDirection.Images.SetKeyName(7, "down.png_196DPI");
         ((ISupportInitialize)(imageCollectionTradeDirection)).EndInit();
         ((ISupportInitialize)(this)).EndInit();
      }
   }
}
