/*
 * Interns non-empty strings so equal values share one instance.
 */
using System;

namespace PriraTor.Framework.Utils
{
  public static class StringUtil
  {
    public static string SafeIntern(this string data)
    {
      // Null and empty come back as is; String.Intern throws on null.
      if (String.IsNullOrEmpty(data))
        return data;
      return String.Intern(data);
    }
  }
}
