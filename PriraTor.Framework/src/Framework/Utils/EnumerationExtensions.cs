/*
 * Tests and combines enum flag values by boxing both operands and unboxing them as int, so they
 * work only for enums whose underlying type is int. When that cast fails, Has and Is return false,
 * while Add and Remove rethrow the failure as an ArgumentException naming T.
 */
using System;

namespace PriraTor.Framework.Utils
{
    public static class EnumerationExtensions
    {

        /// <summary>
        /// Determines whether the instance of given type(must be Enum) contains the specific value.
        /// </summary>
        /// <typeparam name="T">Must be an Enum type.</typeparam>
        /// <param name="type">The type.</param>
        /// <param name="value">The value.</param>
        /// <returns>
        ///   <c>true</c> if the value is contained; otherwise, <c>false</c>.
        /// </returns>
        public static bool Has<T>(this System.Enum type, T value)
        {
            try
            {
                // Every bit of value must be set in type. With type 6 and value 2, 6 & 2 = 2 gives
                // true. With value 3, 6 & 3 = 2 gives false. A value of 0 always gives true.
                return (((int)(object)type & (int)(object)value) == (int)(object)value);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Determines whether the instance of given type(must be Enum) matches the specific value.
        /// </summary>
        /// <typeparam name="T">Must be an Enum type.</typeparam>
        /// <param name="type">The type.</param>
        /// <param name="value">The value.</param>
        /// <returns>
        ///   <c>true</c> if the value is matching; otherwise, <c>false</c>.
        /// </returns>
        public static bool Is<T>(this System.Enum type, T value)
        {
            try
            {
                // Only the raw numbers are compared, so values of two different enum types with
                // the same number count as equal.
                return (int)(object)type == (int)(object)value;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Adds the specified value into the enumerated value.
        /// </summary>
        /// <typeparam name="T">Must be an Enum type.</typeparam>
        /// <param name="type">The type.</param>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        public static T Add<T>(this System.Enum type, T value)
        {
            try
            {
                // The combined int is boxed and unboxed as T, which succeeds only when T is an
                // int-based enum or int itself. For example, 4 | 1 gives 5.
                return (T)(object)((int)(object)type | (int)(object)value);
            }
            catch (Exception ex)
            {
                throw new ArgumentException(
                    string.Format(
                        "Could not append value from enumerated type '{0}'.",
                        typeof(T).Name
                        ), ex);
            }
        }

        /// <summary>
        /// Removes the specified value from the enumerated value.
        /// </summary>
        /// <typeparam name="T">Must be an Enum type.</typeparam>
        /// <param name="type">The type.</param>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        public static T Remove<T>(this System.Enum type, T value)
        {
            try
            {
                // Clears the bits of value, so 7 & ~2 = 5. Removing bits that are not set leaves
                // the number unchanged.
                return (T)(object)((int)(object)type & ~(int)(object)value);
            }
            catch (Exception ex)
            {
                throw new ArgumentException(
                    string.Format(
                        "Could not remove value from enumerated type '{0}'.",
                        typeof(T).Name
                        ), ex);
            }
        }

    }
}
