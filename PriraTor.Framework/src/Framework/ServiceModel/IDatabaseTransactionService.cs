/*
 * Declares a transaction scope returned as IDisposable, for use with using.
 */
namespace PriraTor.Framework.ServiceModel
{
	using System;

	public interface IDatabaseTransactionService
	{
		IDisposable Transaction();
	}
}
