/*
 * Declares an XML-RPC.NET proxy whose one remote call sends a problem report with environment
 * details.
 */
namespace PriraTor.ServiceModel {
    using CookComputing.XmlRpc;

    public interface IPriraTorErrorReporter : CookComputing.XmlRpc.IXmlRpcProxy
    {
        [CookComputing.XmlRpc.XmlRpcMethod("PriraTorReport.SendReport")]
        void SendReport(string problem, string environment, string other);
    }
}
