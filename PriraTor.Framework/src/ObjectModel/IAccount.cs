/*
 * Describes a trading account as an entity: its name, holder, broker, base currency and creation
 * date, the modules it uses for import, history and real-time trading, and its forex position
 * sorting method.
 */
namespace PriraTor.ObjectModel
{
    using System;
    using PriraTor.Database.Extensibility.Enums;
    using PriraTor.Database.Extensibility.Model;
    using PriraTor.Database.Extensibility.Services;
    using PriraTor.Framework.DbServices;
    using PriraTor.Framework.ModelExtension;
	using PriraTor.ServiceModel;

    //-------------------------------------------------------------------

	public interface IAccount:IEntityBase
	{
		string AccountID { get; set; }
		ForexPositionSortingMethod AssigningMethod { get; set; }
		/// <summary>
		/// BaseCurrency, CreatedOn and Flags are read-only here.
		/// </summary>
		string BaseCurrency { get; }
		string BrokerCompany { get; set; }
		DateTime CreatedOn { get; }
		string HistoricalDataModule { get; set; }
		string HolderName { get; set; }
		string ImporterModule { get; set; }
		DateTime? LastImportDate { get; set; }
		string Name { get; set; }
		string RealTimeTradingModule { get; set; }
		AccountFlag Flags { get; }
	}
}
