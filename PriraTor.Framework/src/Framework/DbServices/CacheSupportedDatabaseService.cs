/*
 * Base for services that cache database data. The constructor hooks ClearCaches to DatabaseReload
 * so that every subclass drops its cache on a reload.
 */
using PriraTor.Framework.ServiceModel;

namespace PriraTor.Framework.DbServices
{
	public abstract class CacheSupportedDatabaseService
	{
		protected readonly IMessagingService _MessagingService;

		public CacheSupportedDatabaseService(IMessagingService messagingService)
		{
			_MessagingService = messagingService;
			// The handler captures this instance, so the service stays subscribed for as long as
			// the messaging service lives.
			_MessagingService.DatabaseReload += delegate
			{
				ClearCaches();
			};
		}

		protected abstract void ClearCaches();
	}
}
