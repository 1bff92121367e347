/*
 * Copies streams, dumps in-memory data to timestamped debug files, and turns streams into memory
 * streams or strings. Save rewinds the source and copies it through CopyStream into a second
 * MemoryStream. It then writes that text to a file whose path GenerateFileName builds, creating
 * the DebugData folder under the user's Personal folder when it is missing.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace PriraTor.Plugin.Import
{
    public static class StreamHelper
    {
        /// <summary>
        /// Copies from the input's current position in 4096-byte chunks until Read returns 0;
        /// neither stream is rewound, so callers seek first.
        /// </summary>
        public static void CopyStream(Stream input, Stream output)
        {
            byte[] buffer = new byte[4096];
            int size;

            while ((size = input.Read(buffer, 0, buffer.Length)) > 0)
            {
                output.Write(buffer, 0, size);
            }
        }

        public static void Save(MemoryStream stream, string fileNamePrefix)
        {
            Save(stream, fileNamePrefix, ".xml");
        }

        public static void Save(MemoryStream stream, string fileNamePrefix, string suffix)
        {
            // Rewinding first means the whole stream is written whatever its position was;
            // afterwards the source is left at its end.
            stream.Seek(0, SeekOrigin.Begin);

            MemoryStream memoryStreamCopy = new MemoryStream();
            CopyStream(stream, memoryStreamCopy);
            memoryStreamCopy.Seek(0, SeekOrigin.Begin);

            using (StreamWriter outfile = new StreamWriter(GenerateFileName(fileNamePrefix, suffix)))
            {
                string text;
                using (StreamReader reader = new StreamReader(memoryStreamCopy))
                {
                    text = reader.ReadToEnd();
                }
                outfile.Write(text);
            }
        }

        public static MemoryStream ConvertToMemoryStream(Stream stream)
        {
            string xml = string.Empty;
            using (StreamReader reader = new StreamReader(stream))
            {
                xml = reader.ReadToEnd();
            }

            MemoryStream xmlStream = new MemoryStream();
            // The text is encoded with ASCII, and the result is rewound so the caller can read it
            // from the start.
            byte[] content = new ASCIIEncoding().GetBytes(xml);
            xmlStream.Write(content, 0, content.Length);
            xmlStream.Seek(0, SeekOrigin.Begin);

            return xmlStream;
        }

        public static string ConvertToString(MemoryStream memStream)
        {
            StringBuilder xml = new StringBuilder();
            memStream.Seek(0, SeekOrigin.Begin);
            StreamReader reader = new StreamReader(memStream);
            string child;

            // ReadLine drops line breaks and the lines are appended with nothing between them, so
            // "a\r\nb" comes back as "ab".
            while ((child = reader.ReadLine()) != null)
            {
                xml.Append(child);
            }

            return xml.ToString();
        }

        private static string GenerateFileName(string fileNamePrefix)
        {
            return GenerateFileName(fileNamePrefix, ".xml");
        }

        private static string GenerateFileName(string fileNamePrefix, string suffix)
        {
            StringBuilder builder = new StringBuilder();

            string baseFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\MelbeLio\DebugData";
            if (!Directory.Exists(baseFolder))
            {
                Directory.CreateDirectory(baseFolder);
            }

            builder.Append(baseFolder);
            builder.Append(@"\");
            // The name is timestamp, then prefix, then suffix, so the prefix "Trades" with the
            // default suffix gives <timestamp>Trades.xml in the DebugData folder.
            builder.Append(DateTime.Now.ToString("yyyyMMddhhmmss"));
            builder.Append(fileNamePrefix);
            builder.Append(suffix);

            return builder.ToString();
        }
    }
}
