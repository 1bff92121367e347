/*
 * Provides a shared Reactive subject for general messages and a DatabaseReload event, which
 * DatabaseReloaded raises for any subscribers.
 */
using System;
using System.Reactive.Subjects;

namespace PriraTor.Framework.ServiceModel
{
    public class MessagingService: IMessagingService
    {
        private ISubject<GeneralMessage> messages = new Subject<GeneralMessage>();

        public ISubject<GeneralMessage> GeneralMessages => messages;

        private void SetGeneralMessages(ISubject<GeneralMessage> value)
        {
            messages = value;
        }

        // events

        public event EventHandler<EventArgs> DatabaseReload;


        // methods

        public void DatabaseReloaded()
        {
            // The null-conditional call makes this a no-op when nobody has subscribed.
            DatabaseReload?.Invoke(this, EventArgs.Empty);
        }

    }
}
