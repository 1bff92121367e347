// A dock panel whose content is a DockPanelHostDockContent: a report page that hosts chart panels of its own.
using DevExpress.XtraBars.Docking;
using PriraTor.DockPanels;
using PriraTor.DockSuite;

public class DockPanelHost : PriraTorBaseDockPanel
{
    public DockPanelHost(DockPanelHostDockContent content)
        : base(content)
    {
    }

    public DockPanelHost(DockPanelHostDockContent content, DockingStyle dock, bool createControlContainer, DockManager dockManager)
        : base(content, dock, createControlContainer, dockManager)
    {
    }

    public DockPanelHostDockContent GetHostDockContent()
    {
        return (DockPanelHostDockContent)Control;
    }

    public IDocumentLayoutHost GetDockPanel()
    {
        return GetHostDockContent().DockingService;
    }
}
