// Own missing code, written from its callers: the stream helpers of the IB importers, handed on to the SDK's StreamHelper.
using System.IO;
using PriraTor.Plugin.Import;

namespace InteractiveBrokers
{
    public static class IBStream
    {
        public static MemoryStream ConvertToMemoryStream(Stream stream) { return StreamHelper.ConvertToMemoryStream(stream); }
        public static string ConvertToString(MemoryStream stream) { return StreamHelper.ConvertToString(stream); }
        public static void CopyStream(Stream input, Stream output) { StreamHelper.CopyStream(input, output); }
        public static void Save(MemoryStream stream, string fileNamePrefix) { StreamHelper.Save(stream, fileNamePrefix); }
    }
}
