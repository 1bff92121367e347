/*
 * Two drop-down editors for DevExpress grids and forms, which register themselves with the editor
 * registry when the class is first used. The bar-size editor lists the BarSize values, from Minute
 * to Year, as text items without images.
 */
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
    /// <summary>
    /// The attribute names the static method that registers this editor. The static constructor
    /// also calls it once per application domain.
    /// </summary>
    [UserRepositoryItem("RegisterCustomEdit")]
    public class RepositoryEditorBarSize : RepositoryItemImageComboBox
    {
        public const string CustomEditName = "(TDP) Bar Size Combo Box";

        private IContainer components;

        static RepositoryEditorBarSize()
        {
            RegisterCustomEdit();
        }


        public RepositoryEditorBarSize() : base()
        {
            InitializeComponent();
            // Every new instance fills its own item list, so every editor made from this
            // repository item offers the same seven choices.
            FillItemsData();
        }


        public override string EditorTypeName
        {
            get
            {
                return CustomEditName;
            }
        }


        /// <summary>
        /// Loads an embedded resource image to use as the editor's icon. If the image is missing or
        /// cannot be read, the icon is null and the editor is still registered.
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

            // Links the editor name to the ImageComboBox edit, view-info and painter classes, so
            // this item looks and works like a standard image combo box.
            EditorRegistrationInfo.Default.Editors.Add(new EditorClassInfo(CustomEditName, typeof(ImageComboBoxEdit), typeof(RepositoryEditorBarSize), typeof(ImageComboBoxEditViewInfo), new ImageComboBoxEditPainter(), true, image));
        }



        private void FillItemsData()
        {
            // Each item's value is a BarSize, so the bound property gets the enum value while the
            // list shows the English name.
            Items.AddRange(new ImageComboBoxItem[]
            {
                new ImageComboBoxItem("Minute", BarSize.Minute),
                new ImageComboBoxItem("Hour", BarSize.Hour),
                new ImageComboBoxItem("Day", BarSize.Day),
                new ImageComboBoxItem("Week", BarSize.Week),
                new ImageComboBoxItem("Month", BarSize.Month),
                new ImageComboBoxItem("Quarter", BarSize.Quarter),
                new ImageComboBoxItem("Year", BarSize.Year),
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
        }
    }
}
