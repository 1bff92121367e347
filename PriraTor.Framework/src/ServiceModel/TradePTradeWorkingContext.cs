/*
 * Caches all trades by ID and all PTrade entries grouped by position ID, loading both in Build
 * when the instance is constructed. A lookup that misses triggers a full rebuild and then retries,
 * so rows stored after construction become visible. A key that is still absent after the rebuild
 * makes the dictionary indexer throw KeyNotFoundException.
 */
using System.Linq;
using System.Collections.Generic;
using PriraTor.ObjectModel;

namespace PriraTor.ServiceModel
{
    public class TradePTradeWorkingContext
    {
        #region Fields

        private Dictionary<long, PriraTor.ObjectModel.Trade> m_tradeDictionaryByID;
        /// <summary>
        /// Also serves as the lock object for Build and GetPTradesByPositionID, which is why Build
        /// clears and refills it instead of replacing it.
        /// </summary>
        private Dictionary<long, List<PTrade>> m_pTradeDictionary = new Dictionary<long, List<PTrade>>();

        #endregion Fields

        #region Constructors

        public TradePTradeWorkingContext()
        {
            Build();
        }

        #endregion Constructors

        #region Methods

        public PriraTor.ObjectModel.Trade GetTradeByID(long id)
        {
            if (!m_tradeDictionaryByID.ContainsKey(id))
            {
                Build();
            }

            return m_tradeDictionaryByID[id];
        }

        public IEnumerable<PTrade> GetPTradesByPositionID(long id)
        {
            lock (m_pTradeDictionary)
            {
                if (!m_pTradeDictionary.ContainsKey(id))
                {
                    Build();
                }

                // Returns an array copy, so callers keep a stable list even after a later Build
                // clears the cache.
                return m_pTradeDictionary[id].ToArray();
            }
        }

        public IEnumerable<PriraTor.ObjectModel.Trade> GetTrades()
        {
            return m_tradeDictionaryByID.Values.ToArray();
        }

        private void Build()
        {
            lock (m_pTradeDictionary)
            {
                // ToDictionary throws if two trades share an ID.
                m_tradeDictionaryByID = PriraTor.ObjectModel.Trade
                                                    .GetAllNonOrdered()
                                                    .ToDictionary(e => e.ID);

                m_pTradeDictionary.Clear();

                foreach (var pTrade in ObjectModel.PTrade.GetAll())
                {
                    if (!m_pTradeDictionary.ContainsKey(pTrade.PositionID))
                        m_pTradeDictionary[pTrade.PositionID] = new List<PTrade>();

                    m_pTradeDictionary[pTrade.PositionID].Add(pTrade);
                }
            }
        }

        #endregion Methods
    }
}
