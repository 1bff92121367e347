/*
 * Gives the share of a position that belongs to a virtual account. Each account's position
 * references are loaded once on first use and kept for the life of the instance. References are
 * keyed by account ID, then by the position's open trade ID. A position with no reference counts
 * as held in full.
 */
using System.Collections.Generic;
using System.Linq;
using PriraTor.ObjectModel;
using PriraTor.View;

namespace PriraTor.ServiceModel
{

    public class VirtualAccountWorkingContext
    {

        #region Fields

        private readonly Dictionary<long, Dictionary<long, VirtualAccount_X_Positions>> m_positionReferences;

        #endregion Fields


        #region Constructors

        public VirtualAccountWorkingContext()
        {
            m_positionReferences = new Dictionary<long, Dictionary<long, VirtualAccount_X_Positions>>();
        }

        #endregion Constructors


        #region Methods

        /// <summary>
        /// Returns 1M, the whole position, when the account has no reference for the trade; an
        /// account with no references at all is cached as empty and not loaded again.
        /// </summary>
        public decimal Percentage(long accountID, long openTradeId)
        {
            if (!m_positionReferences.ContainsKey(accountID))
            {
                LoadReferences(accountID);
            }

            if (m_positionReferences[accountID].ContainsKey(openTradeId))
            {
                return m_positionReferences[accountID][openTradeId].Percentage;
            }
            return 1M;
        }

        public IQuantityModifier QuantityModifier(long accountId, long openTradeId)
        {
            // Account ID -1 returns the full quantity without loading anything; Percentage has no
            // such case and would load references for -1.
            if (accountId == -1)
                return OneQuantityModifier.One;

            if (!m_positionReferences.ContainsKey(accountId))
                LoadReferences(accountId);

            if (m_positionReferences[accountId].ContainsKey(openTradeId))
                return new QuantityModifier(m_positionReferences[accountId][openTradeId]);
            else
                return OneQuantityModifier.One;
        }

        private void LoadReferences(long accountId)
        {
            m_positionReferences[accountId] = VirtualAccount_X_Positions.LoadByAccountID(accountId).ToDictionary(e => e.OpenTradeID);
        }

        #endregion Methods

    }

}
