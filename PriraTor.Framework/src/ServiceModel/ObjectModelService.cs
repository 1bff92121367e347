/*
 * Resolves the account database services at construction and works out the master and current
 * accounts on demand, caching each once found. Both getters read from the database only while
 * their cached value is null and a database is open. ResetMasterAccount clears both, so they are
 * resolved again on the next read.
 */
using System.Data.Common;

using DA = PriraTor.ObjectModel;
using PriraTor.Framework.DbServices;
using PriraTor.Database.Extensibility.Services;

namespace PriraTor.ServiceModel
{
    public class ObjectModelService : ServiceBase
    {
        private PriraTor.Framework.ModelExtension.AccountExt _CurrentAccount;
        private PriraTor.Framework.ModelExtension.AccountExt _masterAccount;

        private PriraTor.Database.Extensibility.Services.IAccountDatabaseService _accountDatabaseService;
        private ICashTransactionDatabaseService cashTransactionDatabaseService;

        internal ObjectModelService(PriraTor.Framework.PriraTorFramework framework)
            : base(framework)
        {
            _accountDatabaseService = framework.ResolveDependency<IAccountDatabaseService>();
            cashTransactionDatabaseService = framework.ResolveDependency<ICashTransactionDatabaseService>();
        }


        /// <summary>
        /// Picks the first account flagged Master, or the first account returned when none is
        /// flagged. For example, accounts A and B with only B flagged give B, and with neither
        /// flagged give A. With no accounts the field stays null and the next read queries again.
        /// </summary>
        public PriraTor.Framework.ModelExtension.AccountExt MasterAccount
        {
            get
            {
                if (_masterAccount == null && FW.DatabaseService.IsDatabaseOpen)
                {
                    var accounts = _accountDatabaseService.GetAll();

                    if (accounts.Length > 0)
                    {
                        foreach (var ac in accounts)
                        {
                            if (ac.Master)
                            {
                                _masterAccount = ac;
                                return _masterAccount;
                            }
                        }
                        _masterAccount = accounts[0];
                    }
                }

                return _masterAccount;
            }
            set
            {
                _masterAccount = value;
            }
        }

        /// <summary>
        /// Defaults to the first account returned, whatever its Master flag, so the current and
        /// master accounts can differ until one of them is set.
        /// </summary>
        public PriraTor.Framework.ModelExtension.AccountExt CurrentAccount
        {
            get
            {
                if (_CurrentAccount == null && FW.DatabaseService.IsDatabaseOpen)
                {
                    var accounts = _accountDatabaseService.GetAll();

                    if (accounts.Length > 0)
                    {
                        _CurrentAccount = accounts[0];
                    }
                }

                return _CurrentAccount;
            }
            // Setting null makes the next read resolve the first account again.
            set
            {
                this._CurrentAccount = value;
            }
        }

        public void Initialize()
        {
		}

        internal void ResetMasterAccount()
        {
            _masterAccount = null;
            _CurrentAccount = null;
        }
    }
}
