/*
 * Stream helper of the journal service: DatabaseService writes the embedded template out with it.
 */
using System.IO;

namespace PriraTor.Winforms.Database
{
    internal static class Tools
    {
        public static void CopyStream(Stream input, Stream output)
        {
            input.CopyTo(output);
        }
    }
}
