// Stand-in for XML-RPC.NET's XmlRpcMethodAttribute: names the remote method an interface method calls.
using System;

namespace CookComputing.XmlRpc
{
    [AttributeUsage(AttributeTargets.Method)]
    public class XmlRpcMethodAttribute : Attribute
    {
        public XmlRpcMethodAttribute() { }

        public XmlRpcMethodAttribute(string method)
        {
            Method = method;
        }

        public string Method { get; set; }
    }
}
