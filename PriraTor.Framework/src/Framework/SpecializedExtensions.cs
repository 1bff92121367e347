/*
 * Small date helpers, an argument null guard and a buffered stream copy.
 */
using System;
using System.IO;
using PriraTor.Framework.ModelExtension;

namespace PriraTor.Framework
{
    internal static class SpecializedExtensions
    {
        /// <summary>
        /// Keeps the date and sets the time to 23:59:59, so 09:30 becomes 23:59:59 on the same day;
        /// Kind becomes Unspecified.
        /// </summary>
        public static DateTime Normalized(this DateTime value)
        {
            return new DateTime(value.Year, value.Month, value.Day, 23, 59, 59);
        }

        public static DateTime Day(this DateTime value)
        {
            return new DateTime(value.Year, value.Month, value.Day);
        }

        public static T ThrowIfNull<T>(this T value, string name) where T : class
        {
            if (value == null)
            {
                throw new ArgumentNullException(string.Format("Value is Null: {0}", name));
            }

            return value;
        }

        /// <summary>
        /// Copies in 32 KB chunks from the current positions until Read returns zero; neither
        /// stream is rewound or flushed.
        /// </summary>
        public static void CopyTo(Stream source, Stream destination)
        {
            byte[] buffer = new byte[32768];
            while (true)
            {
                int bytesRead = source.Read(buffer, 0, buffer.Length);
                if (bytesRead <= 0)
                {
                    break;
                }

                destination.Write(buffer, 0, bytesRead);
            }
        }
    }
}
