/*
 * Offers cash transaction types as a DevExpress image combo box editor with a 16x16 icon beside
 * each caption, and registers that editor under a custom name in the editor registry. The static
 * constructor runs registration once, before the type is first used. Each instance builds its
 * image collection from the class's embedded resources, then fills a fixed item list. Each item
 * holds a localized caption, a CashTransactionType value and an index into that collection, which
 * then becomes SmallImages.
 */
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.Registrator;
using DevExpress.XtraEditors.ViewInfo;
using System.ComponentModel;
using System.Drawing;
using PriraTor.Common;

namespace PriraTor.DomainControls.RepositoryEditors
{
    [UserRepositoryItem("RegisterCustomEdit")]
    public class RepositoryItemCashTransactionType: RepositoryItemImageComboBox
    {
        /// <summary>
        /// Key under which the editor is registered, also returned by EditorTypeName; the two must
        /// match for the registry lookup.
        /// </summary>
        public const string CustomEditName = "(TDP) Cash Transaction Type";
        private IContainer components;
        private ImageCollection imageCollection1;

        static RepositoryItemCashTransactionType() => RegisterCustomEdit();
        
        public RepositoryItemCashTransactionType()
        {
            // Must run before the items are added, because it creates imageCollection1, which is
            // assigned to SmallImages below.
            InitializeComponent();

            // The third argument is an image index into imageCollection1 (0 to 14); several types
            // share an icon, e.g. RolloverInterest and Dividend both use index 4.
            Items.AddRange(new[]
            {
                new ImageComboBoxItem(ActionCaptions.cashTransactionType_0_Description(), CashTransactionType.Deposit, 0),
                new ImageComboBoxItem(ActionCaptions.cashTransactionType_2_Description(), CashTransactionType.Withdrawal, 1),
                new ImageComboBoxItem(ActionCaptions.cashTransactionType_4_Description(), CashTransactionType.Commission, 2),
                new ImageComboBoxItem(ActionCaptions.cashTransactionType_3_Description(), CashTransactionType.Interest, 3),
                new ImageComboBoxItem(ActionCaptions.cashTransactionType_5_Description(), CashTransactionType.RolloverInterest, 4),
                new ImageComboBoxItem(ActionCaptions.cashTransactionType_8_Description(), CashTransactionType.Rebate, 5),
                new ImageComboBoxItem(ActionCaptions.cashTransactionType_9_Description(), CashTransactionType.TaxRefund, 7),
                new ImageComboBoxItem(ActionCaptions.cashTransactionType_6_Description(), CashTransactionType.Dividend, 4),
                new ImageComboBoxItem(ActionCaptions.cashTransactionType_7_Description(), CashTransactionType.ForexTrade, 8),
                new ImageComboBoxItem(ActionCaptions.cashTransactionType_10_Description(), CashTransactionType.Transfer, 9),
                new ImageComboBoxItem(ActionCaptions.cashTransactionType_11_Description(), CashTransactionType.Miscellaneous, 10),
                new ImageComboBoxItem(ActionCaptions.cashTransactionType_12_Description(), CashTransactionType.IPO, 3),
                new ImageComboBoxItem(ActionCaptions.cashTransactionType_13_Description(), CashTransactionType.CorporateBonus, 2),
                new ImageComboBoxItem(ActionCaptions.cashTransactionType_15_Description(), CashTransactionType.DebitCard, 12),
                new ImageComboBoxItem(ActionCaptions.cashTransactionType_14_Description(), CashTransactionType.Fee, 8),
                new ImageComboBoxItem(ActionCaptions.cashTransactionType_16_Description(), CashTransactionType.CreditCard, 13),
                new ImageComboBoxItem(ActionCaptions.cashTransactionType_17_Description(), CashTransactionType.CreditCardFee, 14),
                new ImageComboBoxItem(ActionCaptions.cashTransactionType_18_Description(), CashTransactionType.InterestOnBorrowedSecurities, 5),
                new ImageComboBoxItem(ActionCaptions.cashTransactionType_19_Description(), CashTransactionType.LenderRebate, 5),
            });

            SmallImages = imageCollection1;
        }

        /// <summary>
        /// Kept out of the property grid and designer serialization, so the item list comes only
        /// from the constructor.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override ImageComboBoxItemCollection Items => base.Items;

        public override string EditorTypeName => CustomEditName;

        public static void RegisterCustomEdit()
        {
            // Stays null if the resource lookup or cast throws, so registration still happens,
            // just without an icon.
            Image image = null;
            try
            {
                var resourceManager = new ComponentResourceManager(typeof(RepositoryItemCashTransactionType));
                // Reads the same resource stream that InitializeComponent loads; its first image
                // serves as the editor's registry icon.
                var imageCollection = ((ImageCollectionStreamer)resourceManager.GetObject("imageCollectionCashTransactionType.ImageStream")).Collection;
                image = (Bitmap)imageCollection.Images[0];
            }
            catch
            { 
            }

            // Pairs this repository item with the stock ImageComboBoxEdit control, view info and
            // painter, so only the items and images differ from a plain image combo box.
            EditorRegistrationInfo.Default.Editors.Add(
                new EditorClassInfo
                (
                    CustomEditName,
                    typeof(ImageComboBoxEdit),
                    typeof(RepositoryItemCashTransactionType),
                    typeof(ImageComboBoxEditViewInfo),
                    new ImageComboBoxEditPainter(), 
                    true, 
                    image
                ));
        }

        #region MSC
        
        protected override void Dispose(bool disposing)
        {
            // components owns imageCollection1, so disposing it also releases the loaded images.
            if (disposing && (components != null))
                components.Dispose();

            base.Dispose(disposing);
        }

        /// <summary>
        /// BeginInit/EndInit bracket the setup so the collection applies its settings as one batch;
        /// key names map indexes 0 to 14 to the image files.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RepositoryItemCashTransactionType));
            this.imageCollection1 = new DevExpress.Utils.ImageCollection(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.imageCollection1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // imageCollection1
            // 
            this.imageCollection1.ImageSize = new System.Drawing.Size(16, 16);
            this.imageCollection1.ImageStream = ((DevExpress.Utils.ImageCollectionStreamer)(resources.GetObject("imageCollectionCashTransactionType.ImageStream")));
            this.imageCollection1.IsDpiAware = DefaultBoolean.True;
            this.imageCollection1.Images.SetKeyName(0, "money2_add.png");
            this.imageCollection1.Images.SetKeyName(1, "hand_money.png");
            this.imageCollection1.Images.SetKeyName(2, "percent_add_plus.png");
            this.imageCollection1.Images.SetKeyName(3, "percent_minus.png");
            this.imageCollection1.Images.SetKeyName(4, "calendar_1.png");
            this.imageCollection1.Images.SetKeyName(5, "businessman2.png");
            this.imageCollection1.Images.SetKeyName(6, "percent.png");
            this.imageCollection1.Images.SetKeyName(7, "exchang.png");
            this.imageCollection1.Images.SetKeyName(8, "desktop.png");
            this.imageCollection1.Images.SetKeyName(9, "briefcase2.png");
            this.imageCollection1.Images.SetKeyName(10, "money_envelope_add.png");
            this.imageCollection1.Images.SetKeyName(11, "paragraph.png");
            this.imageCollection1.Images.SetKeyName(12, "text_sum.png");
            this.imageCollection1.Images.SetKeyName(13, "senior_citizen1.png");
            this.imageCollection1.Images.SetKeyName(14, "currency_dollar.png");
            ((System.ComponentModel.ISupportInitialize)(this.imageCollection1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }
        #endregion
    }
}
