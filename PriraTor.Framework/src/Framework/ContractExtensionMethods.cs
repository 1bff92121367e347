/*
 * Helpers that report whether a list or array has elements and fetch its first element. Every
 * helper throws ArgumentNullException, with no parameter name, when the receiver is null. An empty
 * collection is not an error: it gives false or default(T).
 */
using System;
using System.Collections.Generic;
using PriraTor.Framework.ServiceModel;

namespace PriraTor.Framework
{
    static class ContractExtensionMethods
    {
        /// <summary>
        /// True when the list has at least one element.
        /// </summary>
        internal static bool HasElements<T>(this List<T> @this)
        {
            if (@this == null)
                throw new ArgumentNullException();
            return @this.Count != 0;
        }

        /// <summary>
        /// Array counterpart of the list overload; it checks Length instead of Count.
        /// </summary>
        internal static bool HasElements<T>(this T[] @this)
        {
            if (@this == null)
                throw new ArgumentNullException();
            return @this.Length != 0;
        }

        internal static T GetFirstElement<T>(this T[] @this)
        {
            if (@this == null)
                throw new ArgumentNullException();
            if (@this.Length == 0)
                return default(T);
            return @this[0];
        }

        internal static T GetFirstElement<T>(this List<T> @this)
        {
            if (@this == null)
                throw new ArgumentNullException();
            // Same result as the array overload, written with the non-empty case first.
            if (@this.Count > 0)
                return @this[0];
            return default(T);
        }
    }
}
