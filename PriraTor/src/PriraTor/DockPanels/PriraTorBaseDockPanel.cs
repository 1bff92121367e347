/*
 * Wraps one view control inside a DevExpress dock panel and forwards panel-level requests to that
 * control: save and load of its state, filter changes, cleanup, selection, zoom and the settings
 * panel. UserState and PriraTorUserControlType are marked for layout serialization, so the
 * control's state string and its type name are saved with the dock layout. The dock manager reads
 * the type name back to recreate the right control. Call SaveControlStates before saving a layout
 * so UserState is current, and call LoadControlStates after restoring one.
 */
using System;
using System.Diagnostics;
using DevExpress.Utils.Serializing;
using DevExpress.XtraBars.Docking;
using DevExpress.XtraBars.Docking2010;
using PriraTor.DockSuite;
using PriraTor.DockSuite.Charts;

namespace PriraTor.DockPanels
{
    [DebuggerDisplay("{TabText}")]
    public class PriraTorBaseDockPanel : DockPanel, IDockPanelHost
    {
        DockVisibility IDockPanelHost.Visibility
        {
            get { return Visibility; }
        }

        private string _UserState;
        private string _PriraTorUserControlType;

        [XtraSerializableProperty]
        public string UserState
        {
            get { return _UserState; }
            set { _UserState = value; }
        }

        protected PriraTorDockBaseUserControl _Control;

        /// <summary>
        /// Used by the dock manager while it restores a layout. It adds the control to the panel's
        /// first child control, which is expected to be the container the base constructor creates
        /// when createControlContainer is set. It also registers this panel with the control
        /// through SetDockPanel. Every construction assigns a fresh ID.
        /// </summary>
        public PriraTorBaseDockPanel(PriraTorDockBaseUserControl control, DockingStyle dock, bool createControlContainer,
            DockManager dockManager) : base(createControlContainer, dock, dockManager)
        {
            _Control = control;
            PriraTorUserControlType = control.GetType().ToString();

            SuspendLayout();
            ControlContainer controlContainer = new ControlContainer();
            Controls[0].Controls.Add(control);
            control.Dock = System.Windows.Forms.DockStyle.Fill;
            control.SetDockPanel(this);
            TabText = control.PanelText;
            Text = control.PanelText;
            Options.ShowCloseButton = true;
            ID = Guid.NewGuid();
            ResumeLayout(false);
        }

        /// <summary>
        /// Builds its own ControlContainer, adds it to the panel, and fills both the container and
        /// the control to the panel's size.
        /// </summary>
        public PriraTorBaseDockPanel(PriraTorDockBaseUserControl control)
        {
            _Control = control;
            PriraTorUserControlType = control.GetType().ToString();

            SuspendLayout();
            ControlContainer controlContainer = new ControlContainer();
            Controls.Add(controlContainer);
            controlContainer.Controls.Add(control);
            controlContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            control.Dock = System.Windows.Forms.DockStyle.Fill;
            TabText = control.PanelText;
            Text = control.PanelText;
            Options.ShowCloseButton = true;
            ID = Guid.NewGuid();
            ResumeLayout(false);
        }

        [XtraSerializableProperty]
        public string PriraTorUserControlType
        {
            get { return _PriraTorUserControlType; }
            set { _PriraTorUserControlType = value; }
        }

        /// <summary>
        /// Only replaces the referenced control, its recorded type name and the ID. The panel's
        /// child controls are left unchanged.
        /// </summary>
        public void InitControls(PriraTorDockBaseUserControl control)
        {
            _Control = control;
            PriraTorUserControlType = control.GetType().ToString();
            ID = Guid.NewGuid();
        }

        public Type ControlType
        {
            get { return _Control.GetType(); }
        }

        public PriraTorDockBaseUserControl Control
        {
            get { return _Control; }
        }

        /// <summary>
        /// Only controls that implement IFilterChangeProvider are told about the change; for other
        /// controls this does nothing.
        /// </summary>
        public void FiltersChanged()
        {
            if (_Control is IFilterChangeProvider)
            {
                ((IFilterChangeProvider) _Control).OnFilterChanged();
            }
        }

        public void SaveControlStates()
        {
            UserState = _Control.SerializeState();
        }

        /// <summary>
        /// Restores the state first and calls UIShown afterwards, so the control sees its restored
        /// values when it is shown.
        /// </summary>
        public void LoadControlStates()
        {
            _Control.DeserializeState(UserState);
            _Control.UIShown();
        }

        public virtual void ClearTemporaryValues()
        {
            _Control.CleanTemporaryValues();
        }

        /// <summary>
        /// Temporary values are cleared before the control's own CleanUp runs.
        /// </summary>
        public virtual void CleanUp()
        {
            ClearTemporaryValues();
            _Control.CleanUp();
        }

        /// <summary>
        /// Returns null when the control does not implement ISourceProvider.
        /// </summary>
        public virtual PanelSelection GetSelection()
        {
            ISourceProvider selection = _Control as ISourceProvider;
            if (selection != null)
            {
                return selection.CreateSource();
            }

            return null;
        }

        #region zooming

        public bool SupportsSettings
        {
            get { return _Control is IChartSettingsProvider; }
        }

        public bool SupportZoom
        {
            get { return _Control is IZoomable; }
        }

        /// <summary>
        /// Reads 0 when the control is not IZoomable, and writes are ignored in that case.
        /// </summary>
        public float Zoom
        {
            get { return SupportZoom ? ((IZoomable) _Control).Zoom : 0f; }
            set
            {
                if (SupportZoom)
                {
                    ((IZoomable) _Control).Zoom = value;
                }
            }
        }

        public void ShowSettingsPanel()
        {
            if (SupportsSettings)
            {
                ((IChartSettingsProvider) _Control).ShowSettingsPanel();
            }
        }

        public void HideSettingsPanel()
        {
            if (SupportsSettings)
            {
                ((IChartSettingsProvider) _Control).HideSettingsPanel();
            }
        }

        #endregion
    }
}
