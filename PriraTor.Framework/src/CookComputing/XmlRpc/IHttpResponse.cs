/*
 * Response abstraction for status, content type, chunking and length, plus text and raw output;
 * ContentLength is write-only.
 */
using System.IO;

#pragma warning disable

namespace CookComputing.XmlRpc
{
    public interface IHttpResponse
    {
        long ContentLength { set; }
        string ContentType { get; set; }
        TextWriter Output { get; }
        Stream OutputStream { get; }
        bool SendChunked { get; set; }
        int StatusCode { get; set; }
        string StatusDescription { get; set; }
    }
}
