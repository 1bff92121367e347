/*
 * Lists the notifications carried by IMessagingService.GeneralMessages.
 */
namespace PriraTor.Framework.ServiceModel
{
	public enum GeneralMessage
	{
		FullDatabaseReload,
		ClosingDatabase
	}
}
