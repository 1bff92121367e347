/*
 * Shows or hides the settings panel of the base class's active panel, acting only when that panel
 * reports SupportsSettings.
 */
using System.Windows.Forms;
using DevExpress.XtraTab;

namespace PriraTor.ServiceModel
{
	sealed class SubDockingService : DockingBase, IDocumentLayoutHost, IDockLayoutState
	{
		public bool IsActive()
		{
			return this.ActivePanel.SupportsSettings;
		}

		public void Activate()
		{
			if (!this.IsActive()) return;

			this.ActivePanel.ShowSettingsPanel();
		}

		public void Deactivate()
		{
			if (!this.IsActive()) return;

			this.ActivePanel.HideSettingsPanel();
		}
	}
}
