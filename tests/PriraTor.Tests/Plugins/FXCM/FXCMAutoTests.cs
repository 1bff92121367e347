/*
 * Runs imports through the FXCMAuto plugin into the shared journal, with its login dialog answered
 * before each run. One test covers a full import of trades, open positions and a deposit, one a
 * rejected password, and one a retry on the same plugin instance after that failure.
 */
using System.Windows.Forms;
using PriraTor.Tests.Framework;
using Xunit;

namespace PriraTor.Tests.Plugins
{
    // The FXCM API connector against the stand-in of FXCM's trading server (stubs/WebServices/Brokers/Fxcm.cs,
    // ledger.csv) through the ForexConnect stand-in: its login dialog is filled in and confirmed as a user does.
    public class FXCMAutoTests : IClassFixture<JournalFixture>
    {
        private readonly JournalFixture _Journal;

        public FXCMAutoTests(JournalFixture journal) => _Journal = journal;

        /// <summary>
        /// The predicate accepts any LoginForm. The first text box found takes the user and the
        /// second takes the password, so the test depends on the order in which FindAll returns
        /// them. Setting DialogResult to OK confirms the form.
        /// </summary>
        private static void Answer(string user, string password) => JournalImport.Answer<FXCM.LoginForm>(f => true, form =>
        {
            var boxes = Program.FormDriver.FindAll<TextBox>(form, b => true);
            boxes[0].Text = user;
            boxes[1].Text = password;
            form.DialogResult = DialogResult.OK;
        });

        [Fact]
        public void ImportsTheLedgersTradesAndDepositIntoANewJournal()
        {
            var import = new JournalImport(_Journal.Container, "FXCM_AUTO", "USD");
            var plugin = new FXCM.FXCMAuto();
            Answer("D2450118", "fx-demo");

            Assert.NotEmpty(import.Run(plugin));
            plugin.Destruct();

            // The first EUR/USD pair and the GBP/USD pair each net to zero. That leaves the last
            // 20000 EUR/USD as the only open position.
            Assert.Equal("EUR/USD:10000 EUR/USD:-10000 GBP/USD:-5000 GBP/USD:5000 EUR/USD:20000", import.Trades);
            Assert.Equal("EUR/USD:20000", import.OpenPositions);
            Assert.Equal(new[] { 10000m }, import.Cash);
        }

        [Fact]
        public void AWrongPasswordEndsInTheLoginMessage()
        {
            var import = new JournalImport(_Journal.Container, "FXCM_AUTO", "USD");
            Answer("D2450118", "fx-real");

            // A failed login makes Run return an empty result rather than throw, and the message
            // is left in the status texts.
            Assert.Empty(import.Run(new FXCM.FXCMAuto()));

            Assert.Contains("Unable to login to FXCM: Wrong user name or password", import.StatusTexts);
        }

        [Fact]
        public void AfterAFailedLoginTheNextImportLogsInAgain()
        {
            var import = new JournalImport(_Journal.Container, "FXCM_AUTO", "USD");
            var plugin = new FXCM.FXCMAuto();
            Answer("D2450118", "fx-real");
            Assert.Empty(import.Run(plugin));

            // Each Run shows the login dialog again, so a fresh answer is registered before the
            // second run on the same plugin object.
            Answer("D2450118", "fx-demo");
            Assert.NotEmpty(import.Run(plugin));
            plugin.Destruct();

            Assert.Equal("EUR/USD:20000", import.OpenPositions);
        }
    }
}
