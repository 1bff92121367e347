/*
 * Supplies a DevExpress image combo box editor with three choices, each pairing a caption from
 * ComboImages with an OAction value and an icon from its own image collection. The static
 * constructor registers it once in the global editor registry, under the custom name that
 * EditorTypeName also reports. Every instance loads three images from its embedded resources and
 * adds items that point at them by index. It then attaches the collection as SmallImages.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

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
    /// <summary>TransferOut Type View implementation class.</summary>
    [UserRepositoryItem("RegisterCustomEdit")]
    public class RepositoryItemTransferOut : RepositoryItemImageComboBox
    {
        /// <summary>Имя тип редактора.</summary>
        public new const string CustomEditName = "(TDP) Transfer OUT";

        #region Ctor

        static RepositoryItemTransferOut()
        {
            // Picture errors are swallowed inside, but an exception from the registry Add would
            // fail type initialization, and every later use of the type would then throw.
            RegisterCustomEdit();
        }
      
        /// <summary>Конструктор</summary>
        public RepositoryItemTransferOut()
            : base()
        {
            // Creates the components container and the image collection that SmallImages below
            // depends on.
            InitializeComponent();
            InitComboBoxItems();
            // Assigned after the items are added; their indices 0 to 2 resolve against this
            // collection's three images.
            this.SmallImages = imageCollectionTransferOut;
        }
        #endregion

        #region Public stuff

        /// <summary>Элементы списка</summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override ImageComboBoxItemCollection Items
        {
            get { return base.Items; }
        }

        /// <summary>
        /// Возвращает имя типа редактора.
        /// </summary>
        public override string EditorTypeName
        {
            get { return CustomEditName; }
        }

        /// <summary>
        /// Регистрация редактора.
        /// </summary>
        public static void RegisterCustomEdit()
        {
            ImageCollectionStreamer imageStream = null;
            Image editorPicture = null;

            // Получение изображения для редактора из imagelist-а;
            // если эту операцию осущестить не удалось, 
            // то при регистрации редактора в качестве изображения передается null.
            try
            {
                // Reads from RepositoryItemOptionType's resources, not this type's, so the toolbox
                // picture comes from that resource file.
                imageStream = (ImageCollectionStreamer)new ComponentResourceManager(typeof(RepositoryItemOptionType)).GetObject("imageCollectionTradeDirection.ImageStream");
                if (imageStream != null)
                {
                    // The Bitmap cast throws if the first image is another Image type, and that
                    // also ends in the empty catch.
                    editorPicture = (Bitmap)imageStream.Collection.Images[0];
                }
            }
            catch
            {
            }
            // Uses the standard image combo box edit, view info and painter, so drawing and
            // editing behave like the stock editor and only items and images come from this
            // repository item.
            EditorRegistrationInfo.Default.Editors.Add(new EditorClassInfo(CustomEditName,              //name 
                typeof(ImageComboBoxEdit),                                                              //type edit
                typeof(RepositoryItemTransferOut),                                                         //type repositoryitem
                typeof(ImageComboBoxEditViewInfo),                                                    //type viewinfo
                new ImageComboBoxEditPainter(),                                                         //type painter
                true, editorPicture) );                                                                 //storage picture                                                                                                
        }

        #endregion

        #region private

        private void InitComboBoxItems()
        {
            // Order fixes image indices: Expiration uses navigate_cross.png at 0, Assigment
            // navigate_end.png at 1, Exercise navigate_minus.png at 2; the OAction value, not the
            // caption, becomes the edit value.
            this.Items.AddRange(new ImageComboBoxItem[]{
                new ImageComboBoxItem(ComboImages.TransferOut_Expiration, OAction.Expiration, 0),
                new ImageComboBoxItem(ComboImages.TransferOut_Assigment, OAction.Assigment, 1),
                new ImageComboBoxItem(ComboImages.TransferOut_ExerciseAs, OAction.Exercise, 2)
            } );
        }
        #endregion

        #region VisualStudio Generator Code

        /// <summary>
        /// Components the container.
        /// </summary>
        IContainer components;
        private ImageCollection imageCollectionTransferOut;
        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing">
        /// <c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources. </param>
        protected override void Dispose(bool disposing)
        {
            // Disposing components releases imageCollectionTransferOut with it; base disposal
            // always follows.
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RepositoryItemTransferOut));
            this.imageCollectionTransferOut = new DevExpress.Utils.ImageCollection(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.imageCollectionTransferOut)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // imageCollectionTransferOut imageStream
            // 
            this.imageCollectionTransferOut.ImageStream = ((DevExpress.Utils.ImageCollectionStreamer)(resources.GetObject("imageCollectionTransferOut.ImageStream")));
            this.imageCollectionTransferOut.Images.SetKeyName(0, "navigate_cross.png");
            this.imageCollectionTransferOut.Images.SetKeyName(1, "navigate_end.png");
            this.imageCollectionTransferOut.Images.SetKeyName(2, "navigate_minus.png");
            // 
            ((System.ComponentModel.ISupportInitialize)(this.imageCollectionTransferOut)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }
        #endregion

    }
	
}
