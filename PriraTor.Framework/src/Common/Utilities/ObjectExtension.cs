/*
 * Helpers for snapping a date to the first or last whole second of its day, a null guard that
 * returns its argument so calls can chain, and a buffered stream copy.
 */
using System;
using System.IO;

namespace PriraTor.Common.Utilities
{
    internal static class ObjectExtension
    {
        public static DateTime ToRightBoundary(this DateTime dt)
        {
            return new DateTime(dt.Year, dt.Month, dt.Day, 23, 59, 59);
        }

        public static DateTime ToLeftBoundary(this DateTime dt)
        {
            return new DateTime(dt.Year, dt.Month, dt.Day, 0, 0, 0);
        }

        public static T ThrowIfNull<T>(this T obj, string paraName) where T : class
        {
            if (obj == null)
                throw new ArgumentNullException(string.Format("Value is Null: {0}", paraName));
            return obj;
        }

        /// <summary>
        /// Copies from each stream's current position in 32 KB chunks until Read returns 0; neither
        /// stream is rewound or flushed here.
        /// </summary>
        public static void CopyTo(Stream stream, Stream destination)
        {
            byte[] buffer = new byte[32 * 1024];
            int read;
            while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
            {
                destination.Write(buffer, 0, read);
            }
        }
    }
}
