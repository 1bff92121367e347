/*
 * Base for caching services. The constructor subscribes to the messaging service's DatabaseReload
 * event, and each time it fires the subclass's ClearCaches runs, so cached data is discarded.
 */
using System;
using PriraTor.Framework.ServiceModel;

namespace PriraTor.Framework.DbServices
{
    public abstract class CacheSupportedDatabaseService
    {
        protected readonly IMessagingService  _MessagingService;

        protected abstract void ClearCaches();

        public CacheSupportedDatabaseService(IMessagingService messagingService)
        {
            _MessagingService = messagingService;
            _MessagingService.DatabaseReload += new EventHandler<EventArgs>(_MessagingServiceDatabaseReload);
        }

        private void        _MessagingServiceDatabaseReload(Object sender, EventArgs e)
        { ClearCaches(); }
    }
}
