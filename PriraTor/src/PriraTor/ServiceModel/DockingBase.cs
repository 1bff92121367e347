/*
 * Ties a DevExpress dock manager and document view together so that the current panel is tracked,
 * listeners hear about selection changes, and the layout can be saved, restored and rebuilt from
 * XML. Initialize must run first, because every other member reads the dock manager or document
 * view it stores. SaveLayout packs the dock layout and the document layout into one
 * binary-serialized SavedState, and RestoreLayout unpacks it. If unpacking fails, RestoreLayout
 * tries the bytes as a raw dock layout instead. The ActivePanelChanged and DocumentActivated
 * handlers both update ActivePanel, clear temporary values on panels and raise the
 * selection-changed callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using System.IO;
using DevExpress.XtraBars.Docking;
using System.Runtime.Serialization.Formatters.Binary;
using DevExpress.XtraBars.Docking2010;
using PriraTor.DockPanels;
using PriraTor.DockSuite;
using PriraTor.Framework.Utils;
using PriraTor.Common.Feedback;
using DevExpress.XtraBars.Docking2010.Views;


namespace PriraTor.ServiceModel
{
    internal class DockingBase
    {
        protected DockManager dockingManager;
        protected BaseView DocumentView;
        protected DocumentManager DocumentManager;
        /// <summary>
        /// Set by both activation handlers and reset to null when the panel it holds is closed, so
        /// it can be null at any time.
        /// </summary>
        protected PriraTorBaseDockPanel ActivePanel;
        protected DockManager DockManager { get { return this.dockingManager; } }
        /// <summary>
        /// A private delegate rather than an event, reached through the Add and Remove methods; it
        /// is invoked with this object as sender and EventArgs.Empty.
        /// </summary>
        private EventHandler<EventArgs> panelSelectionChanged;

        public void AddPanelSelectionChanged(EventHandler<EventArgs> handler)
        {
            panelSelectionChanged += handler;
        }

        public void RemovePanelSelectionChanged(EventHandler<EventArgs> handler)
        {
            panelSelectionChanged -= handler;
        }

        /// <summary>
        /// Each call subscribes the three handlers again, so a second call on the same managers
        /// makes each handler run twice per event.
        /// </summary>
        public void Initialize(DockManager dockingManager, DocumentManager documentManager, BaseView documentView)
        {
            this.dockingManager = dockingManager;
            this.DocumentView = documentView;
            this.DocumentManager = documentManager;
           
           
            // A closed panel ends up in HiddenPanels, so every hidden PriraTorBaseDockPanel gets
            // CleanUp and the collection is emptied, not only the panel just closed.
            this.dockingManager.ClosedPanel +=
                delegate(object sender, DockPanelEventArgs e)
                {
                    if (this.ActivePanel == e.Panel)
                    {
                        ActivePanel = null;
                    }


                    foreach (object item in this.dockingManager.HiddenPanels)
                    {
                        if (item is PriraTorBaseDockPanel)
                        {
                            (item as PriraTorBaseDockPanel).CleanUp();
                        }
                    }

                    this.dockingManager.HiddenPanels.Clear();
                };

            this.dockingManager.ActivePanelChanged += dockingManager_ActivePanelChanged;
            this.DocumentView.DocumentActivated += documentView_DocumentActivated;
           
        }

        /// <summary>
        /// Returns an empty array before Initialize, and leaves out any panel whose content type is
        /// PropertiesDockContent.
        /// </summary>
        public PriraTorBaseDockPanel[] GetRegisteredPanels()
        {
            if (this.dockingManager != null)
            {
                return dockingManager.Panels.Where(t => t is PriraTorBaseDockPanel)
                                                .Cast<PriraTorBaseDockPanel>()
                                                .Where(t => t.ControlType != typeof(PropertiesDockContent))
                                                .ToArray();
            }
            return new PriraTorBaseDockPanel[0];
        }

        /// <summary>
        /// Register receives the dock manager before the saved-state properties are set and before
        /// AddPanel docks the panel on the left. A new GUID is assigned on each call, so
        /// registering again gives the panel a new ID.
        /// </summary>
        public void RegisterPanel(PriraTorBaseDockPanel priraTorDocPanel)
        {
            priraTorDocPanel.Register(this.dockingManager);

            priraTorDocPanel.DockedAsTabbedDocument = true;
            priraTorDocPanel.ID = Guid.NewGuid();
            priraTorDocPanel.FloatLocation = new System.Drawing.Point(922, 730);
            priraTorDocPanel.SavedIndex = 1;

            priraTorDocPanel.SavedMdiDocument = true;


            this.dockingManager.AddPanel(DevExpress.XtraBars.Docking.DockingStyle.Left, priraTorDocPanel);
    
        }

        public byte[] SaveLayout()
        {
            // Hidden panels are dropped before saving, so closed panels are not written into the
            // layout.
            this.dockingManager.HiddenPanels.Clear();
            foreach (var dockPanel in EnumerateAllPanels<PriraTorBaseDockPanel>())
            {
                // Each panel saves its control states before any layout stream is captured.
                dockPanel.SaveControlStates();
            }

            return GetLayoutState();
        }
        
        /// <summary>
        /// The dock layout goes into LayoutData and the document view layout into PanelData. The
        /// whole SavedState is then serialized with BinaryFormatter into one array, which
        /// RestoreLayout expects.
        /// </summary>
        private byte[] GetLayoutState()
        {
            MemoryStream dockLayoutStream;
            MemoryStream documentLayoutStream;

            SavedState state = new SavedState();

            using (dockLayoutStream = new MemoryStream())
            {
                this.dockingManager.SaveLayoutToStream(dockLayoutStream);
                dockLayoutStream.Position = 0;
                state.LayoutData = dockLayoutStream.ToArray();
            }

            using (documentLayoutStream = new MemoryStream())
            {
                this.DocumentView.SaveLayoutToStream(documentLayoutStream);
                documentLayoutStream.Position = 0;
                state.PanelData = documentLayoutStream.ToArray();
            }

            BinaryFormatter bf = new BinaryFormatter();
            using (MemoryStream memStream = new MemoryStream())
            {
                bf.Serialize(memStream, state);
                memStream.Seek(0, SeekOrigin.Begin);
                return memStream.ToArray();
            }
        }

        /// <summary>
        /// Returns true only when a layout was applied. Deserialization or cast failures reach the
        /// outer catch, which reports the message and retries the bytes as a plain dock layout.
        /// Restore failures after a good deserialization return false without any feedback.
        /// </summary>
        public bool RestoreLayout(byte[] value)
        {
            try
            {
                BinaryFormatter b = new BinaryFormatter();
                SavedState state;
                using (DBSerializationBinder serializationBinder = new DBSerializationBinder())
                {
                    using (MemoryStream memStream = new MemoryStream(value))
                    {
                        // The binder is set on the formatter before Deserialize, so it takes part
                        // in resolving the serialized types.
                        b.Binder = serializationBinder;
                        state = (SavedState)b.Deserialize(memStream);
                    }
                }

                try
                {
                    // The dock layout is restored before the document layout; if it throws, the
                    // document layout is not attempted.
                    using (MemoryStream memoryStream = new MemoryStream(state.LayoutData))
                    {
                        dockingManager.RestoreLayoutFromStream(memoryStream);
                    }
                    using (MemoryStream memoryStream = new MemoryStream(state.PanelData))
                    {
                        DocumentView.RestoreLayoutFromStream(memoryStream);
                    }
                }
                catch
                {
                    return false;
                }
            }
            catch (Exception ex1)
            {
                IFeedbackService feedbackService = UiFeedbackHost.GetUiFeedbackService();
                if (feedbackService != null)
                {
                    feedbackService.AddStatusText(ex1.Message, MessageType.Error);
                }
                try
                {
                    // The fallback treats the whole input as dock-manager layout data; it applies
                    // when the bytes are not a SavedState.
                    using (MemoryStream memoryStream = new MemoryStream(value))
                    {
                        memoryStream.Position = 0;

                        dockingManager.RestoreLayoutFromStream(memoryStream);
                    }
                }
                catch (Exception ex2)
                {
                    IFeedbackService innerFeedbackService = UiFeedbackHost.GetUiFeedbackService();
                    if (innerFeedbackService != null)
                    {
                        innerFeedbackService.AddStatusText(ex2.Message, MessageType.Error);
                    }
                    return false;
                }
            }
            
            // ToArray takes a snapshot of the panel tree before any LoadControlStates call runs,
            // so the tree is not walked while panels load.
            foreach (var dockPanel in EnumerateAllPanels<PriraTorBaseDockPanel>().ToArray())
            {
                dockPanel.LoadControlStates();
            }


            return true;
        }

        /// <summary>
        /// Walks each root panel depth-first and yields every nested panel of type T, in Controls
        /// order.
        /// </summary>
        protected IEnumerable<T> EnumerateAllPanels<T>() where T : DockPanel
        {
            foreach (DockPanel panel in this.dockingManager.RootPanels)
            {
                foreach (T item in GetAllDockPanels<T>(panel))
                {
                    yield return item;
                }
            }
        }

        /// <summary>
        /// Recurses through every DockPanel child, even one that is not T. For example, a container
        /// that is not T with two T tabs yields just the two tabs. Children that are not DockPanels
        /// are not searched, so panels below ordinary controls are not found.
        /// </summary>
        private IEnumerable<T> GetAllDockPanels<T>(DockPanel panel) where T : DockPanel
        {
            if (panel is T)
            {
                yield return (T)panel;
            }
            if (((Control)panel).Controls.Count > 0)
            {
                foreach (Control child in
                    from x in ((Control)panel).Controls.Cast<Control>()
                    where x is DockPanel
                    select x)
                {
                    foreach (T descendant in GetAllDockPanels<T>((DockPanel)child))
                    {
                        yield return descendant;
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds panels from an XML layout: each Content element whose PersistString reads
        /// "TypeName|State" becomes a registered panel with that state loaded. Any exception stops
        /// the loop and is only reported, so panels created before it stay registered.
        /// </summary>
        public void LoadPanelsFromXml(byte[] dockingManagerSavedState)
        {
            try
            {
                XmlDocument document = new XmlDocument();
                // With no resolver, external resources referenced by the XML are not fetched while
                // loading.
                document.XmlResolver = null;
                using (var memoryStream = new MemoryStream(dockingManagerSavedState))
                {
                    document.Load(memoryStream);
                }
                foreach (XmlNode item in document.SelectNodes("//Content"))
                {
                    var attribute = item.Attributes.Cast<XmlAttribute>().Where(a => a.Name == "PersistString");
                    XmlAttribute firstAttribute= attribute.FirstOrDefault();
                    if (firstAttribute != null)
                    {
                        var tokens = firstAttribute.Value.Split('|');
                        // A state holding another '|' splits into more parts, for example "T|a|b"
                        // gives three tokens, so that element is skipped.
                        if (tokens.Count() == 2)
                        {
                            var type = tokens[0];
                            var value = tokens[1];
                            // These are substring checks, so any type name containing one of these
                            // words is skipped, whatever its namespace.
                            if (!type.Contains("NavigatorDockContent")
                                && !type.Contains("PropertiesDockContent")
                                && !type.Contains("ImportStateDockContent"))
                            {
                                // Type.GetType returns null for a name it cannot resolve, and the
                                // element is then skipped; the type must also derive from
                                // PriraTorDockBaseUserControl.
                                Type enabledType = Type.GetType(type);
                                if (enabledType != null && typeof(PriraTorDockBaseUserControl).IsAssignableFrom(enabledType))
                                {
                                    PriraTorDockBaseUserControl panelContent =Activator.CreateInstance(enabledType)as PriraTorDockBaseUserControl;
                                    if (panelContent != null)
                                    {
                                        // Host content gets RestoreOldState and Initialize before
                                        // being wrapped in a DockPanelHost; other content gets a
                                        // plain panel. In both cases UserState is set before
                                        // registration and LoadControlStates runs after it.
                                        if (panelContent is DockPanelHostDockContent)
                                        {
                                            var dockPanelHost = panelContent as DockPanelHostDockContent;
                                            dockPanelHost.RestoreOldState=true;
                                            dockPanelHost.Initialize();
                                            DockPanelHost priraTorDocPanel = new DockPanelHost(dockPanelHost);
                                            priraTorDocPanel.UserState = value;
                                            RegisterPanel(priraTorDocPanel);
                                            priraTorDocPanel.LoadControlStates();
                                        }
                                        else
                                        {
                                            PriraTorBaseDockPanel priraTorDocPanel = new PriraTorBaseDockPanel(panelContent);
                                            priraTorDocPanel.UserState = value;
                                            RegisterPanel(priraTorDocPanel);
                                            priraTorDocPanel.LoadControlStates();
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                IFeedbackService feedbackService = UiFeedbackHost.GetUiFeedbackService();
                if (feedbackService != null)
                {
                    feedbackService.AddStatusText(ex.Message, MessageType.Error);
                }
            }
        }

        /// <summary>
        /// Temporary values are cleared on every PriraTorBaseDockPanel, the newly active one
        /// included. If the new panel is another type or null, ActivePanel keeps its old value and
        /// no listener is called.
        /// </summary>
        void dockingManager_ActivePanelChanged(object sender, ActivePanelChangedEventArgs e)
        {
            foreach (PriraTorBaseDockPanel priraTorDocPanel in
                  this.dockingManager.Panels.Where(p => p is PriraTorBaseDockPanel).Cast<PriraTorBaseDockPanel>()
                     )
            {
                priraTorDocPanel.ClearTemporaryValues();
            }

            if (e.Panel is PriraTorBaseDockPanel)
            {
                ActivePanel = e.Panel as PriraTorBaseDockPanel;
                if (panelSelectionChanged != null)
                {
                    panelSelectionChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// A document whose control is not a PriraTorBaseDockPanel returns early, before the hook
        /// or the callback. Otherwise only the other panels with a non-null Control are cleared,
        /// and the activated panel keeps its temporary values.
        /// </summary>
        void documentView_DocumentActivated(object sender, DocumentEventArgs e)
        {
            var priraTorDocPanel = e.Document.Control as PriraTorBaseDockPanel;

            if (priraTorDocPanel == null)
                return;
            ActivePanel = priraTorDocPanel;

            foreach (PriraTorBaseDockPanel panel in
               this.dockingManager.Panels.Where(p => p is PriraTorBaseDockPanel).Cast<PriraTorBaseDockPanel>()
                  )
            {
                if (panel.Control != null)
                if ((priraTorDocPanel == null) || (priraTorDocPanel != panel))
                {
                    panel.ClearTemporaryValues();
                }
                
            }
       
            OnDocumentActivated(e);
            if (panelSelectionChanged != null)
            {
                panelSelectionChanged(this, EventArgs.Empty);
            }
            
          
        }

        /// <summary>
        /// Called after ActivePanel is set and other panels are cleared, but before the
        /// selection-changed listeners run; the base version does nothing.
        /// </summary>
        protected virtual void OnDocumentActivated(DevExpress.XtraBars.Docking2010.Views.DocumentEventArgs e)
        {
           
        }    
    }
}
