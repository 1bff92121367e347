/*
 * Static access point that gets the current framework from a registered provider; until
 * SetCurrentFrameworkProvider runs, Current returns null.
 */
using PriraTor.Framework;

namespace PriraTor
{
	public static class ServiceContext
	{
		private static ICurrentFrameworkContextProvider provider;
		private static readonly object _syncRoot = new object();
		
		public static PriraTorFramework Current
		{
			[System.Diagnostics.DebuggerStepThrough]
			get => provider?.GetCurrentFramework();
		}

		public static void SetCurrentFrameworkProvider(ICurrentFrameworkContextProvider provider)
		{
			// Passing null removes the provider, after which IsProviderSet reports false.
			lock (_syncRoot)
				ServiceContext.provider = provider;
		}

		public static bool IsProviderSet
		{
			get
			{
				lock (_syncRoot)
					return provider != null;
			}
		}
	}
}
