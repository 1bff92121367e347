/*
 * A dock manager that rebuilds PriraTor's own panel types when a saved layout is restored. For
 * each panel item in the layout, XtraCreatePanelsItem records the serialized
 * PriraTorUserControlType before handing the item to the base class. CreateDockPanel uses that
 * type name only while RestoreLayoutCore has the restore flag set: it resolves a control from
 * AppState and wraps it in the matching panel class. If any step fails, it falls back to a plain
 * DockPanel, and errors are reported as status messages.
 */
using DevExpress.XtraBars.Docking;
using DevExpress.Utils.Serializing;
using DevExpress.Utils.Serializing.Helpers;
using System;
using System.ComponentModel;
using System.Security;
using DevExpress.XtraBars.Helpers;
using DevExpress.XtraEditors.DXErrorProvider;
using PriraTor.Common.Feedback;
using PriraTor.DockSuite;

namespace PriraTor.DockPanels
{
    internal sealed class PriraTorDockManager : DockManager
    {
        private bool _IsRestoreLayout = false;
        private bool _ContainsPriraTorInformation = false;
        private string _PriraTorUserControlType = String.Empty;
        private PriraTorBaseDockPanel _ActivePanel;

        public PriraTorDockManager()
        {

        }
        public PriraTorDockManager(IContainer container)
            : base(container)
        {
        }

        private PriraTorBaseDockPanel ActivePanel
        {
            get { return _ActivePanel; }
        }

        public void SetPendingPanel(PriraTorBaseDockPanel activePanel)
        {
            _ActivePanel = activePanel;
        }

        protected override void RestoreLayoutCore(XtraSerializer serializer, object path)
        {
            Exception exception = null;

            // The flag limits custom panel creation to restores; the finally block clears it so
            // that panels created outside a restore come from the base class.
            _IsRestoreLayout = true;
            try
            {
                base.RestoreLayoutCore(serializer, path);
            }
            catch (Exception e)
            {
                // The exception is reported as an error status message and is not rethrown to the
                // caller.
                exception = e;
                UiFeedbackHost.GetUiFeedbackService().AddStatusText(exception.Message, MessageType.Error);
            }
            finally
            {
                _IsRestoreLayout = false;
            }
        }

        protected override DockPanel CreateDockPanel(DockingStyle dock, bool createControlContainer)
        {
            try
            {
                if (_IsRestoreLayout && _ContainsPriraTorInformation)
                {
                    Type t = Type.GetType(_PriraTorUserControlType);

                    // Names containing PropertiesDockContent skip resolution and get a base
                    // DockPanel. DockPanelHostDockContent names, when resolved, get a
                    // DockPanelHost, and the content is initialized only after the host is built.
                    // Any other name is resolved as a PriraTorDockBaseUserControl.
                    if (!(_PriraTorUserControlType.Contains("PropertiesDockContent")))
                    {
                        if (_PriraTorUserControlType.Contains("DockPanelHostDockContent"))
                        {
                            var content = AppState.ResolveNamed(_PriraTorUserControlType) as DockPanelHostDockContent;
                            if (content != null)
                            {
                                var panel = new DockPanelHost(content, dock, createControlContainer, this);
                                content.Initialize();
                                return panel;
                            }
                        }

                        else
                        {
                            var control = AppState.ResolveNamed(_PriraTorUserControlType) as PriraTorDockBaseUserControl;
                            if (control != null)
                            {
                                return new PriraTorBaseDockPanel(control, dock, createControlContainer, this);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                UiFeedbackHost.GetUiFeedbackService().AddStatusText(e.Message, MessageType.Error);
            }

            // Reached when no restore is running, when the item carried no type name, or when
            // resolution returned null or an unexpected type.
            return base.CreateDockPanel(dock, createControlContainer);
        }

        protected override object XtraCreatePanelsItem(XtraItemEventArgs e)
        {
            var property = e.Item.ChildProperties["PriraTorUserControlType"];
            if (property != null)
            {
                _PriraTorUserControlType = (string) property.Value;
                _ContainsPriraTorInformation = true;
            }
            else
            {
                // Clearing the flag keeps an earlier item's type name, still held in
                // _PriraTorUserControlType, from being applied to an item that has none.
                _ContainsPriraTorInformation = false;
            }
            return base.XtraCreatePanelsItem(e);
        }
    }
}
