/*
 * Account repository contract. It creates and lists accounts, splits them into virtual and
 * non-virtual sets, and manages the rows that give a virtual account a percentage share of an open
 * trade.
 */
using System;
using System.Collections.Generic;
using PriraTor.Common;
using PriraTor.Database.Extensibility.Enums;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.ModelExtension;
using PriraTor.View;

namespace PriraTor.Database.Extensibility.Services
{ 
    public interface IAccountDatabaseService : IEntityDatabaseServiceExt<AccountExt>
    {
        AccountExt Create(
            string name,
            string holderName,
            string accountId, 
            string brokerCompany,
            string importerModule,
            string historicalDataModule,
            DateTime? lastImportDate,
            string baseCurrency,
            ForexPositionSortingMethod assigningMethod,
            string realTimeTradingModule);

        AccountExt[] GetAll();

        AccountExt Load(long id);

        AccountExt[] GetAllNonVirtual();
        AccountExt[] GetAllVirtual();

        /// <summary>
        /// Argument order is openTradeID then accountID here, but accountID then openTradeID in the
        /// two-argument lookup below.
        /// </summary>
        IVirtualAccount_X_Positions CreateVirtualPosition(long openTradeID, long accountID, decimal percentage);
        IVirtualAccount_X_Positions LoadVirtualPositionByOpenTradeID(long accountID, long openTradeID);
        /// <summary>
        /// Without an account ID, this overload returns the links of every account for that open
        /// trade.
        /// </summary>
        IEnumerable<IVirtualAccount_X_Positions> LoadVirtualPositionByOpenTradeID(long openTradeID);

        IVirtualAccount_X_Positions[] LoadByAccountID(long accountID);

        void UpdateVirtualPosition(IVirtualAccount_X_Positions entity);

        void DeleteVirtualPosition(IVirtualAccount_X_Positions entity);

        /// <summary>
        /// Returns the IQuantityModifier for an account and open trade; QuantityModifier and
        /// OneQuantityModifier are the implementations of that type defined alongside this
        /// contract.
        /// </summary>
        IQuantityModifier GetQuantityModifier(long accountID, long openTradeID);
    }
}
