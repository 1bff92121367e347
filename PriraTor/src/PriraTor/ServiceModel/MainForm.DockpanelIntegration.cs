/*
 * SubDockingService passes settings-panel requests to its dockContentBase and acts only when that
 * content supports settings. SavedState carries two serialized layout byte arrays.
 */
namespace PriraTor.ServiceModel
{
    using System;
    using DevExpress.XtraBars.Docking;
    using DevExpress.XtraBars.Docking2010;
    using DevExpress.XtraBars.Docking2010.Views;
    using PriraTor.DockPanels;

    sealed class SubDockingService : DockingBase, global::IDockHost, global::IDockableContent
    {
        public bool SupportsSettings
        {
            get
            {
                // dockContentBase is read directly, so a null content throws
                // NullReferenceException before any support check.
                return this.dockContentBase.SupportsSettings;
            }
        }

        public void Undock()
        {
            if ( this.SupportsSettings )
            {
                this.dockContentBase.ShowSettingsPanel();
            }
        }

        public void HideSettings()
        {
            if ( this.SupportsSettings )
            {
                this.dockContentBase.HideSettingsPanel();
            }
        }
    }

    [Serializable]
    public sealed class SavedState
    {
        /// <summary>
        /// The setters store the array reference as given and the getters return it, so later
        /// changes to that array are visible here.
        /// </summary>
        byte[] _DockManagerState;
        byte[] _DocumentManagerState;

        public byte[] GetLayoutData()
        {
            return _DockManagerState;
        }

        public void SetLayoutData( byte[] value )
        {
            _DockManagerState = value;
        }

        public byte[] GetSecondaryData()
        {
            return _DocumentManagerState;
        }

        public void SetSecondaryData( byte[] value )
        {
            _DocumentManagerState = value;
        }
    }
}
