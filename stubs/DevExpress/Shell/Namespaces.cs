// Stand-in for DevExpress: namespaces that the code imports but whose types it does not use.
namespace DevExpress.XtraBars.Popup { internal static class NamespaceMarker { } }
namespace DevExpress.XtraBars.Ribbon { internal static class NamespaceMarker { } }
namespace DevExpress.XtraBars.Ribbon.Helpers { internal static class NamespaceMarker { } }
namespace DevExpress.XtraBars.Navigation { internal static class NamespaceMarker { } }
namespace DevExpress.Utils.Localization.Internal { internal static class NamespaceMarker { } }
namespace DevExpress.Printing { internal static class NamespaceMarker { } }
namespace DevExpress.XtraBars.Docking2010.Base { internal static class NamespaceMarker { } }
