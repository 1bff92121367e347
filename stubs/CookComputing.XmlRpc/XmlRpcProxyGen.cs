// Stand-in for XML-RPC.NET's XmlRpcProxyGen: makes a transparent proxy for an XML-RPC interface; each call goes through XmlRpcClientProtocol.
using System;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace CookComputing.XmlRpc
{
    public static class XmlRpcProxyGen
    {
        public static T Create<T>()
        {
            // This stub returns a remoting proxy, not the XmlRpcClientProtocol subclass that
            // XML-RPC.NET emits. Casting to that class fails, and Url starts null until it is
            // assigned.
            return (T)new InterfaceProxy(typeof(T)).GetTransparentProxy();
        }

        private sealed class InterfaceProxy : RealProxy
        {
            private readonly XmlRpcClientProtocol _protocol = new XmlRpcClientProtocol();

            public InterfaceProxy(Type type) : base(type) { }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                var method = (MethodInfo)call.MethodBase;
                try
                {
                    object result;
                    if (method.DeclaringType == typeof(IXmlRpcProxy) || method.DeclaringType == typeof(object))
                        result = method.Invoke(_protocol, call.Args);
                    else
                        result = _protocol.Invoke(method, call.Args);
                    return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
                }
                catch (TargetInvocationException ex)
                {
                    return new ReturnMessage(ex.InnerException, call);
                }
                catch (Exception ex)
                {
                    return new ReturnMessage(ex, call);
                }
            }
        }
    }
}
