/*
 * Supplies the navigator dock panel's title by overriding the base control's PanelText to return a
 * read-only field, so the title cannot change once construction finishes.
 */
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraLayout.Utils;
using PriraTor.DockPanels;
using PriraTor.Framework;
using PriraTor.Utils;

namespace PriraTor.DockSuite
{
    /// <summary>
    /// Subclasses the shared dock base control and changes only the text that PanelText returns.
    /// </summary>
    public class NavigatorDockControlDesignable : PriraTorDockBaseUserControl
    {
        #region Свойства

        /// <summary>
        /// Being readonly, it can be set only here or in a constructor, and PanelText returns it
        /// unchanged on every read.
        /// </summary>
        private readonly string panelTitle;

        /// <summary>
        /// Заголовок
        /// </summary>
        public override string PanelText => panelTitle;

        #endregion
    }
}
