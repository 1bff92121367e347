/*
 * Polls the trading terminal on a background thread for each subscribed instrument's quote, and
 * raises RealTimeEvent with bid and ask whenever either differs from the last stored quote.
 * Subscribe starts the thread on its first call and registers the instrument with a null quote, so
 * its first poll always raises an event. Unsubscribe removes instruments; once none remain, it
 * clears the running flag so the loop ends after its current pass. While the terminal reports it
 * is disconnected, each pass calls the supplied reconnect delegate instead of polling. An
 * exception in a pass becomes an error status message, and polling carries on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MT4API;
using PriraTorPlugins.RealTime;
using System.Windows.Forms;
using System.Threading;
using PriraTor.Plugin.Import;
using PriraTor.Cde;
using PriraTor.MetaTrader4;
using HtmlAgilityPack;
using PriraTorPlugins;

namespace PriraTor.MetaTrader4
{
    public class MetaTrader4Realtime : IRealTimeConnection, IDisposable
    {
        #region Defines
        /// <summary>
        /// Pause in milliseconds between polling passes, so roughly ten passes a second.
        /// </summary>
        private const int _RefreshTime = 100;
        #endregion Defines

        #region member
        private MT4API.MT4 _MT4;
        /// <summary>
        /// Last quote per subscribed instrument; null means no quote has been seen yet.
        /// </summary>
        private Dictionary<Instrument, Quote> _LastPrice = new Dictionary<Instrument, Quote>();
        private bool _IsRunning;
        private ImportContext _ImportContext;
        private Func<bool> _Reconnect;
        private Thread _Thread;
        #endregion member

        #region constructor
        public MetaTrader4Realtime(MT4API.MT4 mt4, ImportContext importContext, Func<bool> reconnect)
        {
            _Reconnect = reconnect;
            _MT4 = mt4;
            _IsRunning = true;
            _ImportContext = importContext;
        }
        #endregion constructor

        #region RealTime
        public event EventHandler<RealTimeEventArgs> RealTimeEvent;

        public void Subscribe(Instrument instrument)
        {
            lock (_LastPrice)
            {
                if (_Thread == null)
                {
                    _IsRunning = true;
                    _Thread = new Thread(new ThreadStart(Runner));
                    _Thread.Start();
                }
                if (!_LastPrice.ContainsKey(instrument))
                {
                    _LastPrice[instrument] = null;
                }
            }
        }

        public void Unsubscribe(Instrument instrument)
        {
            lock (_LastPrice)
            {
                if (_LastPrice.ContainsKey(instrument))
                {
                    _LastPrice.Remove(instrument);
                }
                if (_LastPrice.Keys.Count == 0)
                {
                    // Runner checks this flag only after its sleep, so one more pass may run; nulling
                    // the thread lets a later Subscribe start a fresh one.
                    _IsRunning = false;
                    _Thread = null;
                }
            }
        }

        public void Dispose()
        {
            lock (_LastPrice)
            {
                _LastPrice.Clear();
            }
            _IsRunning = false;
        }
        #endregion RealTime

        #region Timer
        private void Runner()
        {
            // One ID is fetched per run and reused for every event this loop raises.
            long id = _ImportContext.DatabaseService.GetID();
            do
            {
                try
                {
                    if (!_MT4.IsConnected())
                    {
                        _Reconnect();
                    }
                    else
                    {
                        Quote q2 = null;
                        // Iterates a copy of the keys because storing a new quote below modifies
                        // the dictionary, which would break a live enumeration.
                        Instrument[] instruments;
                        lock (_LastPrice)
                        {
                            instruments = _LastPrice.Keys.ToArray();
                        }
                        foreach (Instrument instr in instruments)
                        {
                            q2 = _MT4.GetQuote(instr.Ticker);
                            Quote last;
                            bool changed;
                            lock (_LastPrice)
                            {
                                if (!_LastPrice.TryGetValue(instr, out last))
                                {
                                    continue;
                                }
                                // Example: stored bid 1.1000 and ask 1.1002, new bid 1.1001 with the
                                // same ask; the bids differ, so an event is raised and the new quote
                                // is stored.
                                changed = last == null || last.Ask != q2.Ask || last.Bid != q2.Bid;
                            }
                            if (changed)
                            {
                                if (RealTimeEvent != null)
                                {
                                    RealTimeEvent(this, new RealTimeEventArgs(id, instr, (decimal)q2.Bid, (decimal)q2.Ask));
                                }
                                lock (_LastPrice)
                                {
                                    if (_LastPrice.ContainsKey(instr))
                                    {
                                        _LastPrice[instr] = q2;
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    _ImportContext.FeedbackService.AddStatusText(string.Format("MT4 realtime problem: {0}", e.Message), MessageType.Error);
                }
                Thread.Sleep(_RefreshTime);
            } while (_IsRunning && _Thread == Thread.CurrentThread);
        }
        #endregion Timer
    }
}
