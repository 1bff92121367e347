// The settings job (Tools > Options: SettingsForm and its editors, then SettingsService.Save): every entry of the tree
// the form shows has an editor, and all of them are stored in the journal and read back with the values edited.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autofac;
using DevExpress.XtraEditors;
using PriraTor.Common.Settings;
using PriraTor.Configuration.AppSettings;
using PriraTor.Framework.DbServices;
using PriraTor.ServiceModel;
using PriraTor.ServicesAndTools.AppSettings.LookAndFeel;
using PriraTor.Tests.Framework;
using Xunit;

namespace PriraTor.Tests.Program
{
    public class SettingsTests : IClassFixture<JournalFixture>
    {
        private readonly Autofac.IContainer _c;

        public SettingsTests(JournalFixture journal)
        {
            _c = journal.Container;
        }

        private ISettingsService Load()
        {
            // A fresh SettingsService on each call, so a Load after Save reads what was written
            // rather than objects held in memory.
            var settings = new SettingsService(_c.Resolve<ISettingDatabaseService>(), _c.Resolve<IUIFeedbackService>(), _c.Resolve<INetworkSettings>(), _c.Resolve<IGeneralSettings>());
            settings.Initialize();
            return settings;
        }

        // The entries of the form's tree: those below the root and below each ensured entry, through their properties.
        private static ISettingsEntry[] Tree(ISettingsService settings)
        {
            // Declared null first so the lambda can call itself.
            Func<ISettingsEntry, IEnumerable<ISettingsEntry>> below = null;
            // For one entry, each public property whose value is an ISettingsEntry is taken,
            // followed by everything below it, depth first; other values fall out at the as and
            // the null check.
            below = e => e.GetType().GetProperties().Select(p => p.GetValue(e, null) as ISettingsEntry).Where(c => c != null).SelectMany(c => new[] { c }.Concat(below(c)));
            // The root's children (the root itself is left out) come first, then each ensured
            // entry with those below it; an entry reached twice is listed twice.
            return below(settings.Root).Concat(settings.Entries.SelectMany(e => new[] { e }.Concat(below(e)))).ToArray();
        }

        [Fact]
        public void EveryEntryOfTheOptionsHasAnEditorAndIsSavedAndReadBack()
        {
            var settings = Load();
            // The entries the program ensures.
            foreach (var type in new[] { typeof(ChartCommonSettings), typeof(LookAndFeelSettings), typeof(RiskAnalysisSettings), typeof(TaxSettings) })
                settings.EnsureSettings(type);
            Dictionary<Type, Type> editors;
            using (var form = new SettingsForm(settings))
                editors = (Dictionary<Type, Type>)typeof(SettingsForm).GetField("settings_to_form_map", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
            var types = Tree(settings).Select(e => e.GetType()).ToArray();
            // Except leaves each entry type that has no editor, so an empty result means every
            // entry has one.
            Assert.Empty(types.Except(editors.Keys));
            ((MarketsSettings)Tree(settings).Single(e => e is MarketsSettings)).TradedMarkets = TradedMarkets.Forex;
            // Flipping the stored value makes the check independent of whatever value the journal
            // started with.
            settings.GeneralSettings.AutoGenerateFiltersFromTags = !settings.GeneralSettings.AutoGenerateFiltersFromTags;
            settings.Save();

            var read = Load();
            // After the reload the same entry types appear in the same order.
            Assert.Equal(types, Tree(read).Select(e => e.GetType()));
            Assert.Equal(TradedMarkets.Forex, ((MarketsSettings)Tree(read).Single(e => e is MarketsSettings)).TradedMarkets);
            // The reread value must match the flipped value of the first service.
            Assert.Equal(settings.GeneralSettings.AutoGenerateFiltersFromTags, read.GeneralSettings.AutoGenerateFiltersFromTags);
        }

        // A stored blob that no longer reads (a read error, a changed type) stays as it is; the defaults stay in memory.
        [Fact]
        public void AnUnreadableStoredBlobIsNotOverwrittenByTheDefaults()
        {
            var db = _c.Resolve<ISettingDatabaseService>();
            var setting = db.Ensure("__Options");
            var stored = setting.Value;
            setting.ValueAsAsciiString = "unreadable";
            // The stored options are replaced with text and saved, so the Load below meets a blob
            // it cannot read.
            db.Update(setting);
            try
            {
                Load();
                // Loading must leave the stored text as it was.
                Assert.Equal("unreadable", db.GetByName("__Options").ValueAsAsciiString);
            }
            finally
            {
                // The original bytes are put back so the class's other tests load their options
                // normally.
                setting.Value = stored;
                db.Update(setting);
            }
        }

        // A web request made for an import goes through the proxy of the network settings with the password typed in their editor.
        [Fact]
        public void AWebRequestThroughTheProxyCarriesThePasswordTypedInTheNetworkEditor()
        {
            var network = _c.Resolve<INetworkSettings>();
            // The network settings come from the shared container, so all six values are kept and
            // restored in the finally block.
            bool useProxy = network.UseProxy, useAuth = network.UseAuth;
            string proxyName = network.ProxyName, userName = network.UserName, password = network.Password;
            int proxyPort = network.ProxyPort;
            try
            {
                network.UseProxy = network.UseAuth = true;
                network.ProxyName = "localhost";
                network.ProxyPort = 8080;
                network.UserName = "trader";
                // The editor is bound to the same network settings object; Entry takes an
                // ISettingsEntry, hence the cast.
                using (var editor = new NetworkSettingsEditor { Entry = (ISettingsEntry)network })
                {
                    var box = (TextEdit)typeof(NetworkSettingsEditor).GetField("textBoxPassword", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(editor);
                    box.Text = "secret";
                    // OnValidated is raised on the password box as leaving it would; the final
                    // assertion checks that the typed text reached the settings.
                    typeof(Control).GetMethod("OnValidated", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(box, new object[] { EventArgs.Empty });
                }
                var uri = new Uri("http://localhost/quotes");
                // The request is made by a NetworkService over a fresh Load, and the proxy's
                // credentials are asked for with the Basic scheme for the same URI.
                var credential = new NetworkService(Load()).CreateWebRequest(uri).Proxy.Credentials.GetCredential(uri, "Basic");
                Assert.Equal("trader", credential.UserName);
                Assert.Equal("secret", credential.Password);
            }
            finally
            {
                network.UseProxy = useProxy;
                network.UseAuth = useAuth;
                network.ProxyName = proxyName;
                network.ProxyPort = proxyPort;
                network.UserName = userName;
                network.Password = password;
            }
        }
    }
}
