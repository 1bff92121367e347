/*
 * Interns strings, returning null and empty input unchanged.
 */
namespace PriraTor.Framework.Utils
{
	public static class StringUtil
	{
		public static string SafeIntern(this string data)
		{
			if (string.IsNullOrEmpty(data))
			{
				return data;
			}

			return string.Intern(data);
		}
	}
}
