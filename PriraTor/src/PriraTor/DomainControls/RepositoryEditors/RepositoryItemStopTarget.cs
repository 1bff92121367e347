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
using OrdrType=PriraTor.Common.OrdrType;

namespace PriraTor.DomainControls.RepositoryEditors
{
   /// <summary>
   /// A class to edit 'Stop or Target' data within a grid
   /// Just extends DevExpress.XtraEditors.Repository.RepositoryItemImageComboBox
   /// adding default images and items and a custom edit to ease its use
   /// </summary>
   [UserRepositoryItem("RegisterCustomEdit")]
   public class RepositoryItemStopTarget : RepositoryItemImageComboBox
   {
      /// <summary>
      /// Name of the editor shown to users
      /// </summary>
      public const string CustomEditName = "(TDP) Stop or Target";

      private IContainer components;
      private ImageCollection imageCollectionStopOrTarget;

      /// <summary>
      /// Register the custom repository item within a static constructor.
      /// </summary>
      static RepositoryItemStopTarget()
      {
         // Runs once per type so that the editor is registered before any grid asks for it.
         RegisterCustomEdit();
      }

      /// <summary>
      /// Constructor of the (TDP) Stop or Target custom repository item
      /// </summary>
      public RepositoryItemStopTarget()
      {
         // InitializeComponent must come first, since the items and SmallImages use its image
         // collection.
         InitializeComponent();
         InitializeProperties();
         SmallImages = imageCollectionStopOrTarget;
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
            // With no null check, a missing resource throws here, and the catch then leaves ico
            // null.
            var icon = (ImageCollectionStreamer)new ComponentResourceManager(typeof(RepositoryItemStopTarget)).GetObject("imageCollectionStopOrTarget.ImageStream");
            var bmp = (Bitmap)icon.Collection.Images[0];
            ico = bmp;
         }
         catch { }
         EditorRegistrationInfo.Default.Editors
            .Add(new EditorClassInfo(CustomEditName, typeof(ImageComboBoxEdit),
               typeof(RepositoryItemStopTarget), typeof(ImageComboBoxEditViewInfo),
               new ImageComboBoxEditPainter(), true, ico));
      }

      // adds some default items to the drop down list. Since it is a image edit:
      //      1 - fills the list with images given a collection and
      //      2 - take care of DPI scaling
      private void InitializeProperties()
      {
         // image collection offset per item, ImageCollectionStopTarget should have the same number of items as the number of
         // different DPIs supported times the SmallImages and LargeImages combined. so it scales up and down with DPI changes
         const int offset = 2; // two icons for 'Stop' and 'Target'
         var xOffset = 0;
         // Three bands only: anything below 1.5 uses the base images.
         if (AppState.ScaleFactor < 1.5) // for 100% scaling
            xOffset = 0;
         else if (AppState.ScaleFactor < 2) // for 150% scaling
            xOffset = 1;
         else
            xOffset = 2;
         // Each band holds two images (stop, target), so at 150% scaling the first index is 1 * 2
         // = 2, the 144DPI stop image.
         int offsx = xOffset *= offset;
         Items.AddRange(new[]
         {
             new ImageComboBoxItem(ActionCaptions.OrdrTypeStop(), OrdrType.Stop, offsx),
             new ImageComboBoxItem(ActionCaptions.OrdrTypeTarget(), OrdrType.Target, 1+offsx)
         });
      }


      /// <summary>
      ///   Clean up any resources being used.
      /// </summary>
      protected override void Dispose(bool disposing)
      {
         // The container owns the image collection and disposes it along with its images.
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
         var resources = new ComponentResourceManager(typeof (RepositoryItemStopTarget));
         imageCollectionStopOrTarget = new ImageCollection(components);
         ((ISupportInitialize)(imageCollectionStopOrTarget)).BeginInit();
         ((ISupportInitialize)(this)).BeginInit();
         imageCollectionStopOrTarget.ImageSize = new Size(16, 16);
         imageCollectionStopOrTarget.ImageStream =
            ((ImageCollectionStreamer) (resources.GetObject("imageCollectionStopOrTarget.ImageStream")));
         imageCollectionStopOrTarget.IsDpiAware = DefaultBoolean.False;
         imageCollectionStopOrTarget.Images.SetKeyName(0, "helmet.png");
         imageCollectionStopOrTarget.Images.SetKeyName(1, "hand_paper.png");
         imageCollectionStopOrTarget.Images.SetKeyName(2, "helmet.png_144DPI");
         imageCollectionStopOrTarget.Images.SetKeyName(3, "hand_paper.png_144DPI");
         imageCollectionStopOrTarget.Images.SetKeyName(4, "helmet.png_192DPI");
         imageCollectionStopOrTarget.Images.SetKeyName(5, "hand_paper.png_192DPI");
         ((ISupportInitialize)(imageCollectionStopOrTarget)).EndInit();
         ((ISupportInitialize)(this)).EndInit();
      }
   }
}
