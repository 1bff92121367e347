/*
 * Manages one MT4 connection per database and the plugin's setup settings. GetMT4 reads the port
 * from the secure container, then creates and caches an MtApiClient for each database ID.
 * Connected only reports on a client that GetMT4 has already cached. Setup shows a dialog filled
 * from the secure container and, on OK, writes back the port, the broker, a setup-done flag and
 * the CFD list. The CFD list is stored as Base64 of a BinaryFormatter stream: SaveCFDSData writes
 * it and DeserializeCFDs reads it.
 */
using MtApi;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Windows.Forms;
using PriraTor.Common.Feedback;
using PriraTor.Plugin;
using PriraTor.Plugin.Import;
using PriraTor.Plugin.Utils;

namespace MT4_Connector
{
    public static class MT4Connector
    {
        public const string Settings_Key = "CFDS_Config";
        public const string SupportedBroker_Key = "MT4_N_Supported_Broker";
        public const string SetupFinishedOnce = "MT4_N_SetupFinished_Once";
        private const string PortKey = "PORTNUMBER_NEW";

        /// <summary>
        /// Holds one client per database ID for the life of the process; nothing in this class
        /// removes entries.
        /// </summary>
        private static Dictionary<long, MtApiClient> _MT4Connectors = new Dictionary<long, MtApiClient>();

        public static MtApiClient GetMT4(ImportContext importContext)
        {
            // Default port, used when nothing is stored.
            var port = 8222;
            var config = importContext.SecureContainer.GetData(PortKey);
            if (!string.IsNullOrEmpty(config))
            {
                // A non-numeric value makes TryParse set port to 0, so "abc" gives 0 and the check
                // below restores 8222.
                int.TryParse(config, out port);
            }

            if (port == 0)
                port = 8222;

            var dbId = importContext.DatabaseService.GetID();
            try
            {
                // The client is cached only after BeginConnect succeeds, so if connecting throws,
                // the next call creates a new client and tries again.
                if (!_MT4Connectors.ContainsKey(dbId))
                {
                    var client = new MtApiClient();
                    client.BeginConnect(port);
                    _MT4Connectors[dbId] = client;
                }
                return _MT4Connectors[dbId];
            }
            catch (Exception ex)
            {                
                // A message containing "Unable" is shown as the localized connection-failure text
                // and any other message is shown verbatim; the caller gets null and must handle
                // it.
                if (ex.Message.Contains("Unable"))
                {
                    importContext.FeedbackService.AddStatusText(SR.MT4_ConnectionFailed, MessageType.Error);
                }
                else
                {
                    importContext.FeedbackService.AddStatusText(ex.Message, MessageType.Error);
                }
                return null;
            }
        }

        public static bool Connected(ImportContext services)
        {
            var dbId = services.DatabaseService.GetID();
            if(!_MT4Connectors.ContainsKey(dbId))
            {
                return false;
            }
            // Waits once for 500 ms while connecting; a client still connecting after that wait
            // reports false.
            if (_MT4Connectors[dbId].ConnectionState == MtConnectionState.Connecting)
                Thread.Sleep(500);
            return _MT4Connectors[dbId].ConnectionState == MtConnectionState.Connected;
        }

        public static bool Setup(ImportContext importContext)
        {
            using (var setupForm = new SetupXtraForm(importContext))
            {
                var _port = 0;
                // A missing or non-numeric value leaves the form's port at 0.
                int.TryParse(importContext.SecureContainer.GetData(PortKey), out _port);
                setupForm.PortNumber = _port;

                string saved_broker_option = importContext.SecureContainer.GetData(SupportedBroker_Key);
                if (saved_broker_option != null && saved_broker_option != String.Empty)
                {
                    // Enum.Parse throws if the stored name no longer matches a SupportedBroker
                    // member.
                    setupForm.Broker = (SupportedBroker)Enum.Parse(typeof(SupportedBroker), saved_broker_option);
                }
                else
                    setupForm.Broker = SupportedBroker.Custom;

                setupForm.Data = DeserializeCFDs(importContext);
                if (setupForm.Data == null)
                    setupForm.Data = new BindingList<CFD>();

                // Nothing is saved when the dialog is cancelled.
                if (setupForm.ShowDialog() == DialogResult.OK)
                {
                    // Invariant culture keeps the stored text parseable by int.TryParse in GetMT4.
                    importContext.SecureContainer.AddData(PortKey, setupForm.PortNumber.ToString(CultureInfo.InvariantCulture));

                    importContext.SecureContainer.AddData(SupportedBroker_Key, setupForm.Broker.ToString());

                    // Stored as "True" to record that setup has completed at least once.
                    importContext.SecureContainer.AddData(SetupFinishedOnce, true.ToString());

                    SaveCFDSData(importContext, setupForm.Data);
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Returns null when no list is stored or when decoding fails, because the catch swallows
        /// every exception; Setup then substitutes an empty list.
        /// </summary>
        public static BindingList<CFD> DeserializeCFDs(ImportContext importContext)
        {      
            BinaryFormatter bf = new BinaryFormatter();
            try
            {
           
                var data = importContext.SecureContainer.GetData(Settings_Key);
                if (!String.IsNullOrEmpty(data))
                {
                    using (MemoryStream flowStream = new MemoryStream(Convert.FromBase64String(data)))
                    {
                        using (var binder = new DBSerializationBinder())
                        {
                            bf.Binder = binder;
                            return (BindingList<CFD>)bf.Deserialize(flowStream);
                        }
                    }
                }
            }catch(Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// A null list leaves the previously stored value untouched.
        /// </summary>
        private static void SaveCFDSData(ImportContext importContext, BindingList<CFD> cfds)
        {
            if (cfds != null)
            {
                BinaryFormatter bf = new BinaryFormatter();

                string bit64;
                using (var m = new MemoryStream())
                {
                    bf.Serialize(m, cfds);
                    bit64 = Convert.ToBase64String(m.GetBuffer());
                }
                importContext.SecureContainer.AddData(Settings_Key, bit64);
            }
        }
    }
}
