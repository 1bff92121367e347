/*
 * A drop-down editor for asset categories. Each category is shown with a coloured icon picked from
 * a set that matches the screen scale factor. The image collection holds three groups of 11 icons,
 * for normal, 144 DPI and 192 DPI, and FillItemsData moves every image index into the group that
 * fits the current scale. Setting ShowIndexAssetCategory rebuilds the list and adds an Index entry
 * at the top.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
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
        public const string CustomEditName = "(TDP) Asset Category Combo Box";

        private IContainer components;
        private ImageCollection imageCollection;

        static RepositoryItemAssetCategory()
        {
            RegisterCustomEdit();
        }


        public RepositoryItemAssetCategory() : base()
        {
            InitializeComponent();
            FillItemsData();
            // The images are attached after the items are built. The items keep only indexes into
            // this collection.
            SmallImages = imageCollection;
        }


        /// <summary>
        /// Hidden from the designer and the property grid, so the item list always comes from
        /// FillItemsData and never from saved designer code.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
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
                return CustomEditName;
            }
        }


        /// <summary>
        /// Works the same way as the bar-size editor's registration. If the icon resource cannot be
        /// loaded, the icon is null and registration still happens.
        /// </summary>
        public static void RegisterCustomEdit()
        {
            Stream imageStream = null;
            Image image = null;
            try
            {
                imageStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("PriraTor.Resources.flag_hungary.png");
                if (imageStream != null)
                {
                    Bitmap bitmap = (Bitmap)Image.FromStream(imageStream);
                    image = bitmap;
                }
            }
            catch
            {
            }

            EditorRegistrationInfo.Default.Editors.Add(new EditorClassInfo(CustomEditName, typeof(ImageComboBoxEdit), typeof(RepositoryItemAssetCategory), typeof(ImageComboBoxEditViewInfo), new ImageComboBoxEditPainter(), true, image));
        }


        private bool _ShowIndexAssetCategory = false;

        public bool ShowIndexAssetCategory
        {
            get
            {
                return _ShowIndexAssetCategory;
            }
            set
            {
                _ShowIndexAssetCategory = value;
                // The list is rebuilt right away, so changing the flag after the editor is built
                // adds or removes the Index entry.
                FillItemsData();
            }
        }



        private void FillItemsData()
        {
            // The list is cleared first, so rebuilding after a ShowIndexAssetCategory change does
            // not add the items twice.
            Items.Clear();

            // Get the size factor
            const int itemsInOneScaleSection = 11;
            // A scale below 1.5 uses group 0, below 2.0 uses group 1, and anything higher uses
            // group 2. For example, at a scale of 1.75 the shift is 11, so Stock's image 5 becomes
            // 16, the 144 DPI image of the same icon.
            var scaleSection = ServiceLocator.ScaleFactor < 1.5 ? 0 : ServiceLocator.ScaleFactor < 2.0 ? 1 : 2;
            int itemShift = scaleSection *itemsInOneScaleSection;

            if (ShowIndexAssetCategory)
                Items.Add(new ImageComboBoxItem("Index", InstrumentType.Index, 8+itemShift));

            Items.AddRange(new ImageComboBoxItem[]
            {
                new ImageComboBoxItem("Index Option", InstrumentType.IndexOption, 0 + itemShift),
                new ImageComboBoxItem("Commodity", InstrumentType.FutureCommodity, 10 + itemShift),
                new ImageComboBoxItem("Stock", InstrumentType.Stock, 5 + itemShift),
                new ImageComboBoxItem("ETF", InstrumentType.ETF, 1 + itemShift),
                new ImageComboBoxItem("Future", InstrumentType.FuturesCompound, 6 + itemShift),
                new ImageComboBoxItem("Forex", InstrumentType.Currency, 7 + itemShift),
                new ImageComboBoxItem("Bond", InstrumentType.Bond, 3 + itemShift),
                new ImageComboBoxItem("Futures Option", InstrumentType.FuturesOption, 4 + itemShift),
                new ImageComboBoxItem("Other", InstrumentType.Other, 9 + itemShift),
                new ImageComboBoxItem("Stock Option", InstrumentType.Option, 2+ itemShift),
            });
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(RepositoryItemAssetCategory));
            imageCollection = new ImageCollection(components);
            ((ISupportInitialize)imageCollection).BeginInit();
            ((ISupportInitialize)this).BeginInit();
            imageCollection.ImageSize = new Size(16, 16);
            imageCollection.ImageStream = (ImageCollectionStreamer)resources.GetObject("imageCollection.ImageStream");
            imageCollection.IsDpiAware = DefaultBoolean.True;
            imageCollection.Images.SetKeyName(0, "bullet_ball_black.png");
            imageCollection.Images.SetKeyName(1, "bullet_ball_blue.png");
            imageCollection.Images.SetKeyName(2, "bullet_ball_darkgreen.png");
            imageCollection.Images.SetKeyName(3, "bullet_ball_green.png");
            imageCollection.Images.SetKeyName(4, "bullet_ball_orange.png");
            imageCollection.Images.SetKeyName(5, "bullet_ball_red.png");
            imageCollection.Images.SetKeyName(6, "bullet_ball_grey.png");
            imageCollection.Images.SetKeyName(7, "bullet_ball_yellow.png");
            imageCollection.Images.SetKeyName(8, "bullet_ball_darkblue.png");
            imageCollection.Images.SetKeyName(9, "cubes_blue.png");
            imageCollection.Images.SetKeyName(10, "bullet_ball_glass_light_red.png");
            imageCollection.Images.SetKeyName(11, "bullet_ball_black.png_144DPI");
            imageCollection.Images.SetKeyName(12, "bullet_ball_blue.png_144DPI");
            imageCollection.Images.SetKeyName(13, "bullet_ball_darkgreen.png_144DPI");
            imageCollection.Images.SetKeyName(14, "bullet_ball_green.png_144DPI");
            imageCollection.Images.SetKeyName(15, "bullet_ball_orange.png_144DPI");
            imageCollection.Images.SetKeyName(16, "bullet_ball_red.png_144DPI");
            imageCollection.Images.SetKeyName(17, "bullet_ball_grey.png_144DPI");
            imageCollection.Images.SetKeyName(18, "bullet_ball_yellow.png_144DPI");
            imageCollection.Images.SetKeyName(19, "bullet_ball_darkblue.png_144DPI");
            imageCollection.Images.SetKeyName(20, "cubes_blue.png_144DPI");
            imageCollection.Images.SetKeyName(21, "bullet_ball_glass_light_red.png_144DPI");
            imageCollection.Images.SetKeyName(22, "bullet_ball_black.png_192DPI");
            imageCollection.Images.SetKeyName(23, "bullet_ball_blue.png_192DPI");
            imageCollection.Images.SetKeyName(24, "bullet_ball_darkgreen.png_192DPI");
            imageCollection.Images.SetKeyName(25, "bullet_ball_green.png_192DPI");
            imageCollection.Images.SetKeyName(26, "bullet_ball_orange.png_192DPI");
            imageCollection.Images.SetKeyName(27, "bullet_ball_red.png_192DPI");
            imageCollection.Images.SetKeyName(28, "bullet_ball_grey.png_192DPI");
            imageCollection.Images.SetKeyName(29, "bullet_ball_yellow.png_192DPI");
            imageCollection.Images.SetKeyName(30, "bullet_ball_darkblue.png_192DPI");
            imageCollection.Images.SetKeyName(31, "cubes_blue.png_192DPI");
            imageCollection.Images.SetKeyName(32, "bullet_ball_glass_light_red.png_192DPI");
            ((ISupportInitialize)imageCollection).EndInit();
            ((ISupportInitialize)this).EndInit();
        }
    }
}
