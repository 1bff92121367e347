/*
 * A DevExpress text editor whose Properties are typed as RepositoryItemPriceTextEdit, registered
 * once by the static constructor.
 */
using DevExpress.XtraEditors;
using System.ComponentModel;

namespace PriraTor.DomainControls.RepositoryEditors
{
    public class MyTextEdit : TextEdit
    {
        #region Constructors (1)

        /// <summary>
        /// Runs once before the first use of the type, so registration comes before any instance
        /// exists.
        /// </summary>
        static MyTextEdit()
        {
            RepositoryItemPriceTextEdit.Register();
        }

        #endregion



        #region Public Properties (2)

        public override string EditorTypeName
        {
            get { return "(TDP) Price TextEdit"; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public RepositoryItemPriceTextEdit Properties
        {
            get { return base.Properties as RepositoryItemPriceTextEdit; }
        }

        #endregion
    }
}
