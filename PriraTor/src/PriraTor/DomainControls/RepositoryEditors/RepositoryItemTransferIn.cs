/*
 * Supplies a DevExpress image combo box editor whose drop-down offers two choices, each pairing a
 * caption from ComboImages with an IAction value and an icon. The static constructor registers the
 * editor once per application domain under its custom name. Each instance loads its image
 * collection from embedded resources and fills the two items. It then attaches that collection as
 * SmallImages, so the items' image indices resolve to icons.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;

using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Registrator;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;
using DevExpress.XtraEditors.Drawing;

using PriraTor.Common;
using PriraTor.Common.Import;

namespace PriraTor.DomainControls.RepositoryEditors
{
    /// <summary>Transfer In Type View implementation class.</summary>
    [UserRepositoryItem("RegisterCustomEdit")]
    public class RepositoryItemTransferIn : RepositoryItemImageComboBox
    {
        /// <summary>Gets the name of the editor type.</summary>
        /// <value>The name of the editor type.</value>
        public new const string CustomEditName = "(TDP) Transfer IN";

        #region Ctor

        static RepositoryItemTransferIn()
        {
            RegisterCustomEdit();
        }
       
        /// <summary>Constructor</summary>
        public RepositoryItemTransferIn()
            : base()
        {
            // Must run before SmallImages is set below, because it creates the image collection
            // that would otherwise still be null.
            InitializeComponent();
            InitComboBoxItems();
            this.SmallImages = imageCollectionTransferIn;
        }
        #endregion

        #region Public stuff

        /// <summary>Gets the items.</summary>
        /// <value>The items.</value>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override ImageComboBoxItemCollection Items
        {
            // Only hides the inherited collection from the property grid and from designer
            // serialization, so the items added in the constructor are not also written into a
            // form's designer code.
            get { return base.Items; }
        }

        /// <summary>
        /// Gets the name of the editor type.
        /// </summary>
        /// <value>The name of the editor type.</value>
        public override string EditorTypeName
        {
            get { return CustomEditName; }
        }

        /// <summary>
        /// Registers the custom edit.
        /// </summary>
        public static void RegisterCustomEdit()
        {
            ImageCollectionStreamer imageStream = null;
            Image editorPicture = null;

            // get editor picture from the imagelist
            try
            {
                // The toolbox picture is the first image of a stream read from
                // RepositoryItemOptionType's resources; a key that is not found gives null and the
                // picture is skipped.
                imageStream = (ImageCollectionStreamer)new ComponentResourceManager(typeof(RepositoryItemOptionType)).GetObject("imageCollectionTradeDirection.ImageStream");
                if (imageStream != null)
                {
                    // Indexing throws when the stream holds no images; the empty catch then leaves
                    // the picture null.
                    editorPicture = (Bitmap)imageStream.Collection.Images[0];
                }
            }
            catch
            {
            }
            // Ties the custom name to the standard image combo box edit, view info and painter, so
            // only this repository item differs from the stock editor.
            EditorRegistrationInfo.Default.Editors.Add(new EditorClassInfo(CustomEditName,              //name 
                typeof(ImageComboBoxEdit),                                                              //type edit
                typeof(RepositoryItemTransferIn),                                                         //type repositoryitem
                typeof(ImageComboBoxEditViewInfo),                                                    //type viewinfo
                new ImageComboBoxEditPainter(),                                                         //type painter
                true, editorPicture) );                                                                 //storage picture                                                                                                
        }

        #endregion

        #region private

        private void InitComboBoxItems()
        {
            // Each item is caption, stored value and image index: picking the first row sets the
            // edit value to IAction.Buy and shows image 0, keyed navigate_plus.png.
            this.Items.AddRange(new ImageComboBoxItem[]{
                new ImageComboBoxItem(ComboImages.TransferIn_Buy, IAction.Buy, 0),
                new ImageComboBoxItem(ComboImages.TransferIn_Sell, IAction.Sell, 1) } );
        }
        #endregion

        #region VisualStudio Generator Code

        /// <summary>
        /// Components the container.
        /// </summary>
        IContainer components;
        private ImageCollection imageCollectionTransferIn;
        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing">
        /// <c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources. </param>
        protected override void Dispose(bool disposing)
        {
            // Disposing components also disposes the image collection it owns; with disposing
            // false only the base class runs.
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }
        /// <summary>
        /// Initializes the component.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RepositoryItemTransferIn));
            this.imageCollectionTransferIn = new DevExpress.Utils.ImageCollection(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.imageCollectionTransferIn)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // imageCollectionTransferIn imageStream
            // 
            this.imageCollectionTransferIn.ImageStream = ((DevExpress.Utils.ImageCollectionStreamer)(resources.GetObject("imageCollectiontransferIn.ImageStream")));
            this.imageCollectionTransferIn.Images.SetKeyName(0, "navigate_plus.png");
            this.imageCollectionTransferIn.Images.SetKeyName(1, "navigate_minus.png");                    
            // 
            ((System.ComponentModel.ISupportInitialize)(this.imageCollectionTransferIn)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }
        #endregion

    }
}
