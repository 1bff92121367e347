/*
 * Wraps a PriraTorDockBaseUserControl in a DevExpress dock panel and passes panel-level requests
 * on to it. The control's type name and its saved state string are serializable properties, so
 * they are stored with the dock layout, and PriraTorDockManager reads the type name back when it
 * recreates panels. SaveControlStates copies the control's state into UserState, and
 * LoadControlStates hands that state back and then calls UIShown. Filters, zoom, chart settings
 * and layout sources are found by testing which interfaces the control implements; when it
 * implements none, the call does nothing or returns a default.
 */
using DevExpress.XtraBars.Docking;
using DevExpress.Utils.Serializing;
using System;
using System.Diagnostics;
using System.Windows.Forms;
using PriraTor.DockSuite;
using PriraTor.DockSuite.Charts;

namespace PriraTor.DockPanels
{
    [DebuggerDisplay("{TabText}")]
    public class PriraTorBaseDockPanel :DockPanel, IDockablePanel
    {
        string _UserState;
        string _PriraTorUserControlType;
        protected PriraTorDockBaseUserControl _Control;


        /// <summary>
        /// PriraTorDockManager calls this constructor while restoring a layout. The base class
        /// builds the control container as the panel's first child, so the control is placed inside
        /// Controls[0]. SetDockPanel lets the control reach this panel, and each construction
        /// assigns a new ID.
        /// </summary>
        public PriraTorBaseDockPanel(PriraTorDockBaseUserControl control, DockingStyle dock, bool createControlContainer, DockManager dockManager)
            : base(createControlContainer, dock, dockManager)
        {
            _Control = control;
            PriraTorUserControlType = control.GetType().ToString();

            this.SuspendLayout();
            ControlContainer container = new ControlContainer();
            this.Controls[0].Controls.Add(control);

            control.Dock = DockStyle.Fill;

            control.SetDockPanel(this);
            
            this.TabText = control.PanelText;
            this.Text = control.PanelText;

            this.Options.ShowCloseButton  = true;
            this.ID = Guid.NewGuid();

            this.ResumeLayout(false);
        }

        /// <summary>
        /// Adds its own ControlContainer to the panel and puts the control inside it, with both
        /// filling their parent so they stretch with the panel.
        /// </summary>
        public PriraTorBaseDockPanel(PriraTorDockBaseUserControl control)
        {
            _Control = control;
            PriraTorUserControlType = control.GetType().ToString();

            this.SuspendLayout();
            ControlContainer container = new ControlContainer();
            this.Controls.Add(container);
            container.Controls.Add(control);

            container.Dock = DockStyle.Fill;
            control.Dock = DockStyle.Fill;

            this.TabText = control.PanelText;
            this.Text = control.PanelText;

            this.Options.ShowCloseButton = true;
            this.ID = Guid.NewGuid();

            this.ResumeLayout(false);
        }

        [XtraSerializableProperty]
        public string UserState
        {
            get { return _UserState; }
            set { _UserState = value; }
        }

        /// <summary>
        /// Holds the control type's full name as returned by Type.ToString. On restore, the dock
        /// manager passes this string to AppState.ResolveNamed to obtain a control.
        /// </summary>
        [XtraSerializableProperty]
        public string PriraTorUserControlType
        {
            get { return _PriraTorUserControlType; }
            set { _PriraTorUserControlType = value; }
        }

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

        public PriraTorDockBaseUserControl Control { get { return _Control; } }


        public void FiltersChanged()
        {
            if (_Control is IFilterChangeProvider)
            {
                ((IFilterChangeProvider)_Control).OnFilterChanged();
            }
        }


        #region State
        /// <summary>
        /// UserState reflects the control only as of the most recent call here.
        /// </summary>
        public void SaveControlStates()
        {
            UserState = _Control.SaveControlStates();
        }

        public void LoadControlStates()
        {
            _Control.RestoreState(UserState);
            _Control.UIShown();
        }
        #endregion
        public virtual void ClearTemporaryValues()
        {
            _Control.CleanTemporaryValues();
        }

        public virtual void CleanUp()
        {
            ClearTemporaryValues();
            _Control.CleanUp();
        }

        public virtual AccountValueHolder GetSelection()
        {
            if (_Control is ILayoutSourceProvider)
            {
                return ((ILayoutSourceProvider)_Control).GetLayoutSource();
            }

            return null;
        }

        public bool SupportsSettings
        {
            get { return _Control is IChartSettingsProvider; }
        }

        public bool SupportZoom
        {
            get { return _Control is IZoomable; }
        }

        /// <summary>
        /// Returns 0, and ignores assignments, when the control is not IZoomable.
        /// </summary>
        public float Zoom
        {
            get
            {
                if (SupportZoom)
                {
                    return ((IZoomable) _Control).Zoom;
                }
                return 0;
            }
            set
            {
                if (SupportZoom)
                {
                    ((IZoomable) _Control).Zoom = value;
                }
            }
        }


        #region Settings
        public void ShowSettingsPanel()
        {
            if (!SupportsSettings) return;
            ((IChartSettingsProvider)_Control).ShowSettingsPanel();
        }

        public void HideSettingsPanel()
        {
            if (!SupportsSettings) return;
            ((IChartSettingsProvider)_Control).HideSettingsPanel();
        }
        #endregion    
    
        #region IDockablePanel Members

        DockVisibility IDockablePanel.Visibility
        {
            get { return Visibility; }
        } 
        #endregion
    }
}
