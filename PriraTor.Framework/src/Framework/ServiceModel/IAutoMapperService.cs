/*
 * Declares a generic mapping from source to target types, for one object or a sequence. Initialize
 * takes nine database services, some from this framework's DbServices namespace and some from the
 * database extensibility Services namespace.
 */
namespace PriraTor.Framework.ServiceModel
{
	using System.Collections.Generic;
	using PriraTor.Framework.DbServices;
	using PriraTor.Database.Extensibility.Services;

	public interface IAutoMapperService
	{
		TTarget Map<TSource, TTarget>(TSource source);
		IEnumerable<TTarget> MapEnumerable<TSource, TTarget>(IEnumerable<TSource> source);

		void Initialize(ITradeDatabaseService tradeDatabaseService,
			IPositionDatabaseService positionDatabaseService,
			ICashTransactionDatabaseService cashTransactionDatabaseService,
			ITagDatabaseService tagDatabaseService,
			IDocumentDatabaseService documentDatabaseService,
			IOrderDatabaseService orderDatabaseService,
			IEquityDatabaseService equityDatabaseService,
			ISecureDataDatabaseService secureDataDatabaseService,
			IPositionXStringDatabaseService positionXStringDatabaseService);
	}
}
