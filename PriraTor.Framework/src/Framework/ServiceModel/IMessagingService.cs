/*
 * Exposes a Reactive subject of general messages and a database reload event.
 */
namespace PriraTor.Framework.ServiceModel
{
	using System;
	using System.Reactive.Subjects;

	public interface IMessagingService
	{
		ISubject<GeneralMessage> GeneralMessages { get; }

		event EventHandler<EventArgs> DatabaseReload;

		void DatabaseReloaded();
	}
}
