/*
 * Base for the properties panel, supplying its localized title from UiStrings.Properties.
 */
using PriraTor.DockPanels;
using System.Windows.Forms;


namespace PriraTor.DockSuite
{
    public class PropertiesDockContentBase : PriraTorDockBaseUserControl
    {
        public override string PanelText
        {
            get
            {
                return UiStrings.Properties();
            }
        }
    }
}
