using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework.DbServices;

namespace PriraTor.Framework.ExceptionHandling
{
	/// <summary>
	/// Provides additional methods for the class <see cref="ExceptionPolicy"/> that can be used to enable/disable pre-defined
	/// exception handling policies for this application.
	/// </summary>
	internal static class CoreExceptionHandlingPolicies
	{
		public static readonly string WarnUser = "Warn user";
		public static readonly string LogToDatabase = "Log to database";

		/// <summary>
		/// Policy names are exposed as the two string constants above; this method registers none
		/// of them, so calling it changes no handling.
		/// </summary>
		public static void EnableConfiguredExceptionHandlingPolicies()
		{
		}
	}
}
