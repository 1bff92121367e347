/*
 * Declares an XML-RPC.NET client proxy for remote license calls: validity checks, registration and
 * trial registration, update queries, license modification dates and hardware ID removal.
 */
namespace PriraTor.Licence {
    using CookComputing.XmlRpc;

    public interface IPriraTorLicense : CookComputing.XmlRpc.IXmlRpcProxy
    {
        /// <summary>
        /// Each XmlRpcMethod attribute string is the remote method name sent on the wire. Renaming
        /// a C# method does not change the call, but editing the string does.
        /// </summary>
        [CookComputing.XmlRpc.XmlRpcMethod("PriraTorLicense.IsValid2")]
        object[] IsValid2(string hardwareid, string version);

        [CookComputing.XmlRpc.XmlRpcMethod("PriraTorLicense.Register")]
        int Register(string serialNumber, string hardwareid);

        [CookComputing.XmlRpc.XmlRpcMethod("PriraTorLicense.RegisterTrial")]
        int RegisterTrial(string hardwareid);
                
        [CookComputing.XmlRpc.XmlRpcMethod("PriraTorLicense.GetUpdates2")]
        string GetUpdates2(string hardwareid, string versionNumber);

        [CookComputing.XmlRpc.XmlRpcMethod("PriraTorLicense.GetUpdates3")]
        string[] GetUpdates3(string hardwareid, string versionNumber);
        
        [CookComputing.XmlRpc.XmlRpcMethod("PriraTorLicense.GetLastModificationDates")]
        object[] GetLastModificationDates(string emailAddress, string licenseKey);

        [CookComputing.XmlRpc.XmlRpcMethod("PriraTorLicense.DeleteHardwareID")]
        int DeleteHardwareID(string emailAddress, string licenseKey, int order);
    }
 
}
