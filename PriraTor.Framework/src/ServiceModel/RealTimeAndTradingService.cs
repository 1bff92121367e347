/*
 * Discovers real-time plugins in a Plugins folder next to the entry assembly and wraps each in a
 * view for the UI. For each account ID, the first per-account call initialises the chosen plugin
 * and stores one connection and one trading interface under that ID. Later calls for the same
 * account reuse that pair, even if a different plugin view is passed. Subscriptions are counted
 * per account and instrument, so the connection sees only the first subscribe and the last
 * unsubscribe. Each incoming price is cached on its counter and re-raised through this service's
 * own event.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

using PriraTor.Framework;
using PriraTor.ObjectModel;
using PriraTorPlugins;
using PriraTorPlugins.RealTime;

using Instrument = PriraTorPlugins.Instrument;
using Order = PriraTorPlugins.Order;
using RealTimeEventArgs = PriraTorPlugins.RealTime.RealTimeEventArgs;

namespace PriraTor.ServiceModel
{
    public class RealTimeAndTradingService : ServiceBase
    {
        #region Fields
        /// <summary>
        /// Filled only by LoadPlugins, so Plugins and GetByID return nothing until Initialise has
        /// run.
        /// </summary>
        readonly List<IRealTimePlugin> mRealTimePlugins = new List<IRealTimePlugin>();
        IUIFeedbackService mUIFeedbackService;
        /// <summary>
        /// This map, mTradePlugins and mSubscriptionCounter are all keyed by Account.ID. An entry
        /// in the first two is added only by SetupConnectionAndTradePlugin and removed only by Disconnect.
        /// </summary>
        Dictionary<long, IRealTimeConnection> mRealTimeConnections = new Dictionary<long, IRealTimeConnection>();
        Dictionary<long, ITradePlugin> mTradePlugins = new Dictionary<long, ITradePlugin>();
        /// <summary>
        /// The inner map finds instruments through Instrument's Equals and GetHashCode, so two
        /// equal instruments share one counter.
        /// </summary>
        Dictionary<long, Dictionary<Instrument, SubscriptionCounter>> mSubscriptionCounter = new Dictionary<long, Dictionary<Instrument, SubscriptionCounter>>();
        #endregion

        internal RealTimeAndTradingService(PriraTorFramework tdFramework)
            : base(tdFramework)
        {
        }

        #region EventHandling
        /// <summary>
        /// Copies the plugin's event data into read-only fields, so one instance can be cached on a
        /// counter and raised again later without change.
        /// </summary>
        public class ARealTimeEventArgs : EventArgs
        {
            internal ARealTimeEventArgs(RealTimeEventArgs e)
            {
                Account = e.AccountID;
                Instrument = e.Instrument;
                Bid = e.Bid;
                Ask = e.Ask;
                Last = e.Last;
            }

            public readonly long Account;
            public readonly Instrument Instrument;
            public readonly decimal Bid;
            public readonly decimal Ask;
            public readonly decimal Last;
        }

        /// <summary>
        /// Counter holds the number of unmatched Subscribe calls. LastEvent stays null until the
        /// first price for that instrument arrives.
        /// </summary>
        public class SubscriptionCounter
        {
            int mSubscriptionCounter;

            public int Counter
            {
                get
                {
                    return mSubscriptionCounter;
                }
                set
                {
                    mSubscriptionCounter = value;
                }
            }

            ARealTimeEventArgs mLastEvent;
            public ARealTimeEventArgs LastEvent
            {
                get
                {
                    return mLastEvent;
                }
                set
                {
                    mLastEvent = value;
                }
            }
        }

        public event EventHandler<ARealTimeEventArgs> RealTimeEvent;
        #endregion

        #region Initialisation
        internal void Initialise(IUIFeedbackService uifeedback)
        {
            // Kept so that every later plugin Initialize call gets an ImportService built with
            // this feedback service.
            mUIFeedbackService = uifeedback;
            LoadPlugins();
        }

        void LoadPlugins()
        {
            string codeBase = Assembly.GetEntryAssembly().CodeBase;
            Uri uri = new Uri(codeBase);

            FileInfo info = new FileInfo(uri.LocalPath);

            DirectoryInfo pluginsFolder = new DirectoryInfo(info.DirectoryName + @"\Plugins");
            if (!pluginsFolder.Exists) pluginsFolder.Create();

            // Only .dll files directly in the folder are scanned, not subfolders.
            foreach (FileInfo file in pluginsFolder.GetFiles("*.dll"))
            {
                // The outer catch skips a whole DLL that fails to load. The inner one skips a
                // single type that cannot be created, so the other types in that assembly are
                // still tried.
                try
                {
                    Assembly loadedPlugin = Assembly.LoadFile(file.FullName);
                    object[] attributs = loadedPlugin.GetCustomAttributes(false);

                    foreach (Type type in loadedPlugin.GetTypes())
                    {
                        try
                        {
                            // Every concrete type implementing the interface gets its own
                            // instance. A type that Activator cannot build is dropped by the inner
                            // catch.
                            if (typeof(IRealTimePlugin).IsAssignableFrom(type))
                            {
                                IRealTimePlugin plugin = (IRealTimePlugin)Activator.CreateInstance(type);

                                mRealTimePlugins.Add(plugin);
                            }
                        }
                        catch (Exception exc) { }
                    }
                }
                catch (Exception exc) { }
            }
        }
        #endregion

        #region Plugins
        /// <summary>
        /// Builds new views on every read, so callers should compare views by ID, not by reference.
        /// </summary>
        public List<RealTimePluginView> Plugins
        {
            get
            {
                List<RealTimePluginView> plugins = new List<RealTimePluginView>();

                foreach (IRealTimePlugin plugin in mRealTimePlugins)
                {
                    RealTimePluginView pluginView = new RealTimePluginView(plugin);
                    plugins.Add(pluginView);
                }

                return plugins;
            }
        }

        /// <summary>
        /// Linear search over fresh views. It returns null, not Empty, when no ID matches.
        /// </summary>
        public RealTimePluginView GetByID(string id)
        {
            foreach (RealTimePluginView pluginview in this.Plugins)
            {
                if (pluginview.ID == id)
                    return pluginview;
            }

            return null;
        }

        /// <summary>
        /// Initializes the plugin on every call, apart from any connection already cached for the
        /// account.
        /// </summary>
        public void ShowSetup(Account account, RealTimePluginView plugin)
        {
            plugin.InnerIRealTimePlugin.Initialize(ImportService.Create(account, mUIFeedbackService));
            plugin.InnerIRealTimePlugin.ShowSetup();
        }

        /// <summary>
        /// The dictionaries are cleared. A later call for the same account finds no entry and
        /// builds a new connection.
        /// </summary>
        public void Disconnect()
        {
            foreach (IRealTimeConnection connection in mRealTimeConnections.Values)
                connection.Dispose();

            foreach (ITradePlugin tradePlugin in mTradePlugins.Values)
                tradePlugin.Disconnect();

            mRealTimeConnections.Clear();
            mTradePlugins.Clear();
            mSubscriptionCounter.Clear();
        }

        void SetupConnectionAndTradePlugin(Account account, RealTimePluginView pluginView)
        {
            // This guard makes every later call for the account a no-op. The first plugin used for
            // an account stays bound to it.
            if (!mRealTimeConnections.ContainsKey(account.ID))
            {
                pluginView.InnerIRealTimePlugin.Initialize(ImportService.Create(account, mUIFeedbackService));
                mRealTimeConnections[account.ID] = pluginView.InnerIRealTimePlugin.GetConnection();
                mTradePlugins[account.ID] = pluginView.InnerIRealTimePlugin.TradingInterface();

                mRealTimeConnections[account.ID].RealTimeEvent +=
                  (cs, ev) =>
                  {
                      ARealTimeEventArgs args = new ARealTimeEventArgs(ev);
                      // The price is stored before it is raised, so a Subscribe that comes later
                      // can replay it to new listeners.
                      mSubscriptionCounter[ev.AccountID][ev.Instrument].LastEvent = args;
                      RealTimeEvent(this, args);
                  };
            }
        }

        /// <summary>
        /// Wraps a plugin that may be null. Empty uses null, and most properties then give "None"
        /// or false.
        /// </summary>
        public class RealTimePluginView
        {
            readonly IRealTimePlugin directPlugin;

            public RealTimePluginView(IRealTimePlugin plugin)
            {
                directPlugin = plugin;
            }

            public override string ToString()
            {
                return ShortDescription;
            }

            public bool IsNull { get { return directPlugin == null; } }
            public bool SupportTrading { get { return directPlugin == null ? false : directPlugin.SupportTrading; } }
            public string ShortDescription { get { return directPlugin == null ? "None" : directPlugin.ShortDescription; } }
            public string ID { get { return directPlugin == null ? "None" : directPlugin.ID; } }
            public bool HasSetup { get { return directPlugin == null ? false : directPlugin.HasSetup; } }
            public bool IsConnected { get { return directPlugin.IsConnected; } }

            public static RealTimePluginView Empty { get { return new RealTimePluginView(null); } }
            internal IRealTimePlugin InnerIRealTimePlugin { get { return directPlugin; } }
            internal void PluginShowSetup() { this.directPlugin.ShowSetup(); }
        }
        #endregion

        #region Realtime Interface
        public bool IsConnected(Account account, RealTimePluginView pluginView)
        {
            // Setup runs first, so asking about connection state also opens the account's
            // connection on first use.
            SetupConnectionAndTradePlugin(account, pluginView);
            return pluginView.IsConnected;
        }

        public Instrument[] SupportedInstruments(Account account, RealTimePluginView pluginView)
        {
            SetupConnectionAndTradePlugin(account, pluginView);

            // The instrument list comes from the trading interface, not from the real-time
            // connection.
            return mTradePlugins[account.ID].GetInstrumentList();
        }

        public void Subscribe(Instrument instrument, Account account, RealTimePluginView pluginView)
        {
            // A null instrument is ignored entirely.
            if (instrument != null)
            {
                SetupConnectionAndTradePlugin(account, pluginView);

                if (!mSubscriptionCounter.ContainsKey(account.ID))
                    mSubscriptionCounter[account.ID] = new Dictionary<Instrument, SubscriptionCounter>();

                if (!mSubscriptionCounter[account.ID].ContainsKey(instrument))
                    mSubscriptionCounter[account.ID][instrument] = new SubscriptionCounter() { Counter = 0 };

                // Only the move from 0 to 1 subscribes on the connection. For example, the first
                // call takes the counter from 0 to 1 and subscribes. A second call takes it from 1
                // to 2 and raises the cached price, if one exists, to every RealTimeEvent handler.
                if (mSubscriptionCounter[account.ID][instrument].Counter == 0)
                {
                    mRealTimeConnections[account.ID].Subscribe(instrument);
                }
                else if (mSubscriptionCounter[account.ID][instrument].LastEvent != null)
                {
                    RealTimeEvent(this, mSubscriptionCounter[account.ID][instrument].LastEvent);
                }

                mSubscriptionCounter[account.ID][instrument].Counter += 1;
            }
        }

        /// <summary>
        /// Mirror of Subscribe: the connection unsubscribes only when the counter reaches 0. For
        /// example, 2 becomes 1 with no call, and 1 becomes 0 with an unsubscribe. The counter and
        /// its LastEvent stay in the map, so a later Subscribe starting at 0 subscribes again.
        /// </summary>
        public void Unsubscribe(Instrument instrument, Account account, RealTimePluginView pluginView)
        {
            if (instrument != null)
            {
                SetupConnectionAndTradePlugin(account, pluginView);

                if (!mSubscriptionCounter.ContainsKey(account.ID))
                    mSubscriptionCounter[account.ID] = new Dictionary<Instrument, SubscriptionCounter>();

                // An instrument that has no entry is seeded with 1. The decrement then reaches 0,
                // and the connection is still asked to unsubscribe.
                if (!mSubscriptionCounter[account.ID].ContainsKey(instrument))
                    mSubscriptionCounter[account.ID][instrument] = new SubscriptionCounter() { Counter = 1 };

                if (mSubscriptionCounter[account.ID][instrument].Counter > 0)
                {
                    mSubscriptionCounter[account.ID][instrument].Counter -= 1;

                    if (mSubscriptionCounter[account.ID][instrument].Counter == 0)
                        mRealTimeConnections[account.ID].Unsubscribe(instrument);
                }
            }
        }

        public Order[] PendingOrders(Account account, RealTimePluginView pluginView)
        {
            SetupConnectionAndTradePlugin(account, pluginView);
            // Pending orders come from the account's cached trading interface, which setup opens
            // on first use.
            return mTradePlugins[account.ID].PendingOrders();
        }

        public ITradePlugin GetTradePlugin(Account account, RealTimePluginView pluginView)
        {
            SetupConnectionAndTradePlugin(account, pluginView);
            // Returns the shared instance held for the account, not a new one.
            return this.mTradePlugins[account.ID];
        }
        #endregion
    }

    public interface ISettingsDataSourceBindable
    {
        object SettingsDataSource { get; set; }
        PriraTor.Configuration.AppSettings.ISettingsEntry Entry { get; set; }
    }
}
