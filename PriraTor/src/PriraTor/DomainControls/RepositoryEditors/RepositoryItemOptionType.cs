using System;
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
   /// A class to edit 'OptionType' data within a grid
   /// Just extends DevExpress.XtraEditors.Repository.RepositoryItemImageComboBox
   /// adding default images and items and a custom edit to ease its use
   /// </summary>
   [UserRepositoryItem("RegisterCustomEdit")]
   public class RepositoryItemOptionType : RepositoryItemImageComboBox
   {
      /// <summary>
      /// Name of the editor shown to users
      /// </summary>
      public const string CustomEditName = "(TDP) Option Type Combo Box";

      private IContainer components;
      private ImageCollection imageCollectionCallPut;

      /// <summary>
      /// Register the custom repository item within a static constructor.
      /// </summary>
      static RepositoryItemOptionType()
      {
         // Runs once per type, so the editor is registered before any grid asks for it by name.
         RepositoryItemOptionType.RegisterCustomEdit();
      }

      /// <summary>
      /// Constructor of the (TDP) Call Put custom repository item
      /// </summary>
      public RepositoryItemOptionType()
      {
         // InitializeComponent must come first, since the items and SmallImages rely on the image
         // collection it creates.
         InitializeComponent();
         InitializeProperties();
         SmallImages = imageCollectionCallPut;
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
      /// Registers the custom edit with the grid.
      /// If not, when on the grid, the edit won't come on the drop down list of
      /// available editors, because it is not known to the editor factory.
      /// That is it won't appear until clearly registered it with the factory.
      /// </summary>
      public static void RegisterCustomEdit()
      {
        // Registered with a null icon, unlike the other image combo editors, so no icon appears in
        // the editor list.
        EditorRegistrationInfo.Default.Editors.Add(
         new EditorClassInfo(CustomEditName, typeof (ImageComboBoxEdit), typeof(RepositoryItemOptionType),
          typeof (ImageComboBoxEditViewInfo), new ImageComboBoxEditPainter(), true, null));
      }

      // adds some default items to the drop down list. Since it is a image edit:
      //      1 - fills the list with images given a collection and
      //      2 - take care of DPI scaling
      private void InitializeProperties()
      {
         // image collection offset per item, ImageCollectionCallPut should have the same number of items as the number of
         // different DPIs supported times the SmallImages and LargeImages combined. so it scales up and down with DPI changes
         const int offset = 3; // none/empty, call, and put icons
         var xOffset = 0;
         // Only three bands exist here, with nothing for 125%: any scale below 1.5 uses the base
         // images.
         if (AppState.ScaleFactor < 1.5) // for 100% scaling
            xOffset = 0;
         else if (AppState.ScaleFactor < 2) // for 150% scaling
            xOffset = 1;
         else
            xOffset = 2;
         // Each band holds three images (none, call, put), so at 200% scaling the first index is 2
         // * 3 = 6.
         xOffset *= offset;
         // The image indexes follow the key order, none = 0, call = 1, put = 2, while the list
         // shows call, put, none.
         Items.AddRange(new[]
         {
           new ImageComboBoxItem(ActionCaptions.OptTypeCall(), OptionType.Call, 1+xOffset),
           new ImageComboBoxItem(ActionCaptions.OptTypePut(), OptionType.Put, 2+xOffset),
           new ImageComboBoxItem(ActionCaptions.OptTypeNA(), OptionType.None, 0+xOffset)
         });
      }


      /// <summary>
      ///   Clean up any resources being used.
      /// </summary>
      protected override void Dispose(bool disposing)
      {
         // The container owns the image collection, so disposing it releases the images too.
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
         ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof (RepositoryItemOptionType));
         imageCollectionCallPut = new ImageCollection(components);
         ((ISupportInitialize)(imageCollectionCallPut)).BeginInit();
         ((ISupportInitialize)(this)).BeginInit();
         imageCollectionCallPut.ImageSize = new Size(16, 16);
         imageCollectionCallPut.ImageStream =
            ((ImageCollectionStreamer) (resources.GetObject("imageCollectionCallPut.ImageStream")));
         imageCollectionCallPut.IsDpiAware = DefaultBoolean.False;
         imageCollectionCallPut.Images.SetKeyName(0, "None");
         imageCollectionCallPut.Images.SetKeyName(1, "Call");
         imageCollectionCallPut.Images.SetKeyName(2, "Put");
         imageCollectionCallPut.Images.SetKeyName(3, "None_144DPI");
         imageCollectionCallPut.Images.SetKeyName(4, "Call_144DPI");
         imageCollectionCallPut.Images.SetKeyName(5, "Put_144DPI");
         imageCollectionCallPut.Images.SetKeyName(6, "None_192DPI");
         imageCollectionCallPut.Images.SetKeyName(7, "Call_192DPI");
         imageCollectionCallPut.Images.SetKeyName(8, "Put_192DPI");
         ((ISupportInitialize)(imageCollectionCallPut)).EndInit();
         ((ISupportInitialize)(this)).EndInit();
      }
   }
}
