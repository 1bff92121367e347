/*
 * Extends the DockManager so a restored layout recreates the application's own panels instead of
 * plain ones. During restore, XtraCreatePanelsItem runs for each saved panel item and records
 * whether it carries a PriraTorUserControlType value and what that value is. CreateDockPanel,
 * which runs while isCreatingPanel is set, uses the recorded name to obtain the control through
 * ServiceLocator.cwt and builds the matching panel type. Any failure is reported as an error
 * status message, and a base panel is created instead.
 */
using System;
using System.ComponentModel;
using DevExpress.Utils.Serializing;
using DevExpress.Utils.Serializing.Helpers;
using DevExpress.XtraBars.Docking;
using PriraTor.Common.Feedback;
using PriraTor.DockSuite;

namespace PriraTor.DockPanels
{
    internal sealed class PriraTorDockManager : DockManager
    {
        private bool isCreatingPanel;
        private bool isSerializedDockPanel;
        private string dockPanelName = string.Empty;
        private PriraTorBaseDockPanel _activePanel;


        public PriraTorDockManager()
        {
        }

        public PriraTorDockManager(IContainer container)
            : base(container)
        {
        }

        private PriraTorBaseDockPanel ActivePanel()
        {
            return _activePanel;
        }

        public void SetCurrentPanel(PriraTorBaseDockPanel panel)
        {
            _activePanel = panel;
        }

        /// <summary>
        /// The flag brackets the base restore so that CreateDockPanel only substitutes panels
        /// during a layout restore. The finally block clears it even when the restore fails.
        /// Exceptions become a status-bar error instead of propagating to the caller.
        /// </summary>
        protected override void RestoreLayoutCore(XtraSerializer serializer, object data)
        {
            try
            {
                isCreatingPanel = true;
                base.RestoreLayoutCore(serializer, data);
            }
            catch (Exception e)
            {
                ((IFeedbackService) AppServices.cto()).AddStatusText(e.Message, MessageType.Error);
            }
            finally
            {
                isCreatingPanel = false;
            }
        }

        /// <summary>
        /// Names containing "PropertiesDockContent" always get a base panel. Names containing
        /// "DockPanelHostDockContent" get a DockPanelHost that is initialized after construction.
        /// Any other name gets a PriraTorBaseDockPanel when the located object is a
        /// PriraTorDockBaseUserControl. When the located object is not of the expected type, or
        /// an error occurs, the code falls through to the base panel.
        /// </summary>
        protected override DockPanel CreateDockPanel(DockingStyle dockingStyle, bool createControlContainer)
        {
            try
            {
                if (isCreatingPanel && isSerializedDockPanel)
                {
                    var type = Type.GetType(dockPanelName);
                    if (!dockPanelName.Contains("PropertiesDockContent"))
                    {
                        if (dockPanelName.Contains("DockPanelHostDockContent"))
                        {
                            var contentType = ServiceLocator.cwt(dockPanelName) as DockPanelHostDockContent;
                            if (contentType != null)
                            {
                                var dockPanel = new DockPanelHost(contentType, dockingStyle,
                                    createControlContainer,
                                    this);
                                contentType.Initialize();
                                return dockPanel;
                            }
                        }
                        else
                        {
                            var control = ServiceLocator.cwt(dockPanelName) as PriraTorDockBaseUserControl;
                            if (control != null)
                            {
                                PriraTorBaseDockPanel dockPanel = new PriraTorBaseDockPanel(control, dockingStyle,
                                    createControlContainer,
                                    this);
                                return dockPanel;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ((IFeedbackService) AppServices.cto()).AddStatusText(ex.Message, MessageType.Error);
            }

            return base.CreateDockPanel(dockingStyle, createControlContainer);
        }

        /// <summary>
        /// Reads the saved control type name before the base call creates the panel, so
        /// CreateDockPanel sees the values for this item. The flag is reset for items without the
        /// property, so they get a base panel.
        /// </summary>
        protected override object XtraCreatePanelsItem(XtraItemEventArgs e)
        {
            var xtraPropertyInfo = e.Item.ChildProperties["PriraTorUserControlType"];
            if (xtraPropertyInfo != null)
            {
                dockPanelName = (string) xtraPropertyInfo.Value;
                isSerializedDockPanel = true;
            }
            else
            {
                isSerializedDockPanel = false;
            }

            return base.XtraCreatePanelsItem(e);
        }
    }
}
