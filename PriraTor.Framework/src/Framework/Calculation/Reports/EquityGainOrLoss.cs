namespace PriraTor.Framework.Calculation.Reports
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using ModelExtension;
    using PriraTor.ServiceModel;
    using Database.Extensibility.Model;
    using Database.Extensibility.Services;
    using Common;

    /// <summary>
    /// Class EquityGainOrLoss.It is using in summary reports that present profit or loss from equity change.
    /// Main idea that we take ending equity from current period and substract ending equity from last period  
    /// and substract all cash transaction between periods.
    /// </summary>
    public class EquityGainOrLoss : IEquityGainOrLoss
    {
        public EquityGainOrLoss(IAccountDatabaseService accountDatabaseService,
            IDatabaseCalculationService databaseCalculationService,
            ISettingsService settingsService)
        {
            m_AccountDatabaseService = accountDatabaseService;
            m_DatabaseCalculationService = databaseCalculationService;
            m_SettingsService = settingsService;
        }

        #region IEquityGainOrLoss Members

        /// <summary>
        /// Returns one list per account holding equity records, each entry being that day's equity
        /// change minus the cash deposited or withdrawn on that day. Cash totals are summed per
        /// account, so each account sees only its own cash amounts.
        /// </summary>
        public Dictionary<AccountExt, List<DateAndValue>> Calculate(IEnumerable<IEquity> equities, IEnumerable<ICashTransaction> cashTransactions)
        {
            Dictionary<AccountExt, List<DateAndValue>> result = new Dictionary<AccountExt, List<DateAndValue>>();
            //當流入現金時,如果流入的現金是在當天的市場關閉后,那么流水將算得下一個交易日
            //流水參數 

            using (m_DatabaseCalculationService.StartCalculation())
            {
                // Records are sorted by date within each account because each gain is measured
                // against the record just before it.
                var equitiesList = equities.GroupBy(e => e.AccountID)
                    .ToDictionary(k => k.Key, v => v.OrderBy(e => e.Date).ToList());
                var accounts = m_AccountDatabaseService.GetAll().ToDictionary(e => e.ID);
                foreach (var equitiesOfAccount in equitiesList)
                {
                    // Throws KeyNotFoundException if an equity record names an account that GetAll
                    // does not return.
                    AccountExt account = accounts[equitiesOfAccount.Key];
                    result[account] = new List<DateAndValue>();
                    Dictionary<DateTime, decimal> cashTranDic = GetCashTransactions(
                        cashTransactions.Where(c => c.AccountID == equitiesOfAccount.Key));
                    // Seeding with the first record's value makes the first day's result zero
                    // minus any cash on that day. Example: equities 1000, 1100, 1050 with no cash
                    // give 0, 100, -50.
                    decimal endEquity = 0;
                    var first = equitiesOfAccount.Value.FirstOrDefault();
                    if (first != null)
                        endEquity = first.Value;

                    foreach (var equity in equitiesOfAccount.Value)
                    {
                        decimal cashTran = 0;
                        // TryGetValue leaves cashTran at zero for days without deposits or
                        // withdrawals. Equity dates are matched by calendar day, so any time of
                        // day on them is ignored.
                        cashTranDic.TryGetValue(equity.Date.Date, out cashTran);
                        //calcute one day every account's GainOrLoss
                        //所有流進流出的現金流水都得扣除才是純粹的從權益得到的總收益
                        result[account].Add(new DateAndValue(equity.Date, equity.Value - endEquity - cashTran));
                        endEquity = equity.Value;
                    }
                }
            }

            return result;
        }

        #endregion IEquityGainOrLoss Members

        /// <summary>
        /// Sums deposits and withdrawals per business day; all other cash transaction types are
        /// skipped. A transaction after the market close time counts toward the next day.
        /// </summary>
        Dictionary<DateTime, decimal> GetCashTransactions(IEnumerable<ICashTransaction> cashTransactions)
        {

            Dictionary<DateTime, decimal> cashTranDic = new Dictionary<DateTime, decimal>();

            foreach (var tran in cashTransactions)
            {
                if (tran.Type != CashTransactionType.CashDeposit
                   && tran.Type != CashTransactionType.CashWithdraw)
                    continue;

                DateTime tranDay = tran.Date.Date;
                DateTime tranTime = tran.Date;
                // A transaction exactly at the close time stays on the same day; only a later time
                // moves it forward.
                if (tranTime.Date + m_SettingsService.GeneralSettings.MarketCloseTime
                    < tran.Date)
                {
                    //after market close, should add up to next business day
                    tranTime = tran.Date;
                    tranTime = tranTime.AddDays(1);
                    tranDay = tranTime.Date;
                }
                // Weekend days move to the following Monday: Saturday plus two days, Sunday plus
                // one. A Friday transaction after the close becomes Saturday and so lands on
                // Monday. Holidays are not skipped.
                if (tranDay.DayOfWeek == DayOfWeek.Saturday)
                    tranDay = tranDay.AddDays(2);
                if (tranDay.DayOfWeek == DayOfWeek.Sunday)
                    tranDay = tranDay.AddDays(1);

                if (cashTranDic.ContainsKey(tranDay))
                    cashTranDic[tranDay] += tran.Value;
                else
                    cashTranDic[tranDay] = tran.Value;
            }
            return cashTranDic;
        }

        IAccountDatabaseService m_AccountDatabaseService;
        IDatabaseCalculationService m_DatabaseCalculationService;
        ISettingsService m_SettingsService;
    }
}
