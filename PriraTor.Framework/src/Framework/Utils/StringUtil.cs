/*
 * Returns the interned instance of non-empty strings; null and empty pass through unchanged.
 */
using System;

namespace PriraTor.Framework.Utils
{
    public static class StringUtil
    {
        public static string SafeIntern(this string data)
        {
            return string.IsNullOrEmpty(data) ? data : String.Intern(data);
        }
    }
}
