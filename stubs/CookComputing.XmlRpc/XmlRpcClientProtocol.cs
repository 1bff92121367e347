// Stand-in for XML-RPC.NET's XmlRpcClientProtocol: posts a methodCall to Url and turns the methodResponse (or fault) into the method's return type.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace CookComputing.XmlRpc
{
    public class XmlRpcClientProtocol : IXmlRpcProxy
    {
        private const string DateFormat = "yyyyMMdd'T'HH':'mm':'ss";

        public string Url { get; set; }

        public IWebProxy Proxy { get; set; }

        public event XmlRpcRequestEventHandler RequestEvent;

        public event XmlRpcResponseEventHandler ResponseEvent;

        public object Invoke(MethodInfo method, object[] args)
        {
            var attr = (XmlRpcMethodAttribute)Attribute.GetCustomAttribute(method, typeof(XmlRpcMethodAttribute));
            string name = attr != null && !string.IsNullOrEmpty(attr.Method) ? attr.Method : method.Name;

            var call = new XElement("methodCall", new XElement("methodName", name),
                new XElement("params", (args ?? new object[0]).Select(a => new XElement("param", Serialize(a)))));
            var request = new MemoryStream();
            using (var writer = XmlWriter.Create(request, new XmlWriterSettings { Encoding = new UTF8Encoding(false), CloseOutput = false }))
                new XDocument(call).Save(writer);
            RequestEvent?.Invoke(this, new XmlRpcRequestEventArgs(request));

            var web = (HttpWebRequest)WebRequest.Create(new Uri(Url));
            web.Method = "POST";
            web.ContentType = "text/xml";
            web.ContentLength = request.Length;
            if (Proxy != null)
                web.Proxy = Proxy;
            using (Stream body = web.GetRequestStream())
                request.WriteTo(body);

            var response = new MemoryStream();
            // An HTTP error status arrives here as the WebException that GetResponse throws, while
            // XML-RPC.NET turns it into an XmlRpcServerException.
            using (WebResponse webResponse = web.GetResponse())
            using (Stream stream = webResponse.GetResponseStream())
                stream.CopyTo(response);
            response.Position = 0;
            ResponseEvent?.Invoke(this, new XmlRpcResponseEventArgs(response));
            response.Position = 0;

            XElement root = XDocument.Load(response).Root;
            XElement fault = root.Element("fault");
            if (fault != null)
            {
                var f = (IDictionary)Deserialize(fault.Element("value"));
                return Throw(Convert.ToInt32(f["faultCode"], CultureInfo.InvariantCulture), f["faultString"] as string);
            }
            if (method.ReturnType == typeof(void))
                return null;
            XElement value = root.Element("params")?.Element("param")?.Element("value");
            if (value == null)
                throw new XmlException("Invalid XML-RPC response: no return value.");
            // ConvertTo handles only arrays, enums and IConvertible types in this stub. A method
            // returning a struct or class type therefore gets an InvalidCastException from
            // Convert.ChangeType, while XML-RPC.NET maps the struct members onto that type's
            // fields.
            return ConvertTo(Deserialize(value), method.ReturnType);
        }

        private static object Throw(int code, string message)
        {
            throw new XmlRpcFaultException(code, message);
        }

        /// <summary>
        /// This stub refuses any object other than the listed scalars, dictionaries and sequences
        /// with NotSupportedException, while XML-RPC.NET sends the public fields of a struct or
        /// class as an XML-RPC struct.
        /// </summary>
        private static XElement Serialize(object value)
        {
            object content;
            if (value == null)
                throw new ArgumentNullException("value", "XML-RPC has no null value.");
            else if (value is string s)
                content = new XElement("string", s);
            else if (value is int || value is short || value is byte || value is Enum)
                content = new XElement("i4", Convert.ToInt32(value, CultureInfo.InvariantCulture));
            else if (value is bool b)
                content = new XElement("boolean", b ? "1" : "0");
            else if (value is double || value is float || value is decimal)
                content = new XElement("double", Convert.ToDouble(value, CultureInfo.InvariantCulture).ToString("R", CultureInfo.InvariantCulture));
            else if (value is DateTime d)
                content = new XElement("dateTime.iso8601", d.ToString(DateFormat, CultureInfo.InvariantCulture));
            else if (value is byte[] bytes)
                content = new XElement("base64", Convert.ToBase64String(bytes));
            else if (value is IDictionary dict)
                content = new XElement("struct", dict.Keys.Cast<object>().Select(k =>
                    new XElement("member", new XElement("name", k.ToString()), Serialize(dict[k]))));
            else if (value is IEnumerable list)
                content = new XElement("array", new XElement("data", list.Cast<object>().Select(Serialize)));
            else
                throw new NotSupportedException("XML-RPC cannot send a " + value.GetType());
            return new XElement("value", content);
        }

        private static object Deserialize(XElement value)
        {
            XElement typed = value.Elements().FirstOrDefault();
            if (typed == null)
                return value.Value;
            string text = typed.Value;
            switch (typed.Name.LocalName)
            {
                case "i4":
                case "int":
                    return int.Parse(text.Trim(), CultureInfo.InvariantCulture);
                case "boolean":
                    return text.Trim() == "1";
                case "string":
                    return text;
                case "double":
                    return double.Parse(text.Trim(), CultureInfo.InvariantCulture);
                case "dateTime.iso8601":
                    return DateTime.ParseExact(text.Trim().Replace("-", ""), new[] { DateFormat, "yyyyMMdd'T'HHmmss", "yyyyMMdd'T'HH':'mm':'ssK" },
                        CultureInfo.InvariantCulture, DateTimeStyles.None);
                case "base64":
                    return Convert.FromBase64String(text.Trim());
                case "array":
                    return typed.Element("data").Elements("value").Select(Deserialize).ToArray();
                case "struct":
                    var result = new Dictionary<string, object>();
                    foreach (XElement member in typed.Elements("member"))
                        result[member.Element("name").Value] = Deserialize(member.Element("value"));
                    return result;
                default:
                    throw new XmlException("Unsupported XML-RPC type: " + typed.Name.LocalName);
            }
        }

        private static object ConvertTo(object value, Type type)
        {
            if (type.IsInstanceOfType(value))
                return value;
            if (type.IsArray && value is object[] items)
            {
                Type element = type.GetElementType();
                Array array = Array.CreateInstance(element, items.Length);
                for (int i = 0; i < items.Length; i++)
                    array.SetValue(ConvertTo(items[i], element), i);
                return array;
            }
            if (type.IsEnum)
                return Enum.ToObject(type, value);
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
