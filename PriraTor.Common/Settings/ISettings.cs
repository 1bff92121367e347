// Settings contracts shared by the program and the framework (PriraTor.Common.Settings), written from the callers.
namespace PriraTor.Common.Settings
{
    public interface INetworkSettings
    {
        bool UseProxy { get; set; }
        string ProxyName { get; set; }
        int ProxyPort { get; set; }
        bool UseAuth { get; set; }
        string UserName { get; set; }
        string Password { get; set; }
        bool CheckUpdatesOnStartup { get; set; }
        bool UpdateToBeta { get; set; }
    }

    public interface IGeneralSettings
    {
        bool ShowSpecialImportModules { get; set; }
    }
}
