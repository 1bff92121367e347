/*
 * Picks the master account: the first account flagged Master, or else the first account in the
 * list. It returns null when the list is empty.
 */
using System.Linq;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.ModelExtension;
using PriraTor.Database.Extensibility.Services;

namespace PriraTor.Framework.DbServices
{
	public static class AccountDatabaseServiceExtensions
	{
		public static AccountExt MasterAccount(this IAccountDatabaseService accountDatabaseService)
		{
			// GetAll is called again below, and each call may reload the account cache if it was
			// cleared in between.
			if (accountDatabaseService.GetAll().Any())
			{
				foreach (AccountExt accountExt in accountDatabaseService.GetAll())
				{
					if (accountExt.Master)
					{
						return accountExt;
					}
				}
				return accountDatabaseService.GetAll()[0];
			}
			return null;
		}
	}
}
