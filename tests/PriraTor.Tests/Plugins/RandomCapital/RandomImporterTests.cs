/*
 * Runs the Random Capital importer end to end through JournalImport, registering an answer for its
 * login form before Run. One test logs in and checks trades, open positions and cash; the other
 * leaves the password blank and expects the login failure text.
 */
using System;
using System.Windows.Forms;
using PriraTor.Tests.Framework;
using Xunit;

namespace PriraTor.Tests.Plugins
{
    // The Random Capital importer against the stand-in of its server (stubs/WebServices/Brokers, ledger.csv): its login
    // dialog is filled in and confirmed as a user does.
    public class RandomImporterTests : IClassFixture<JournalFixture>
    {
        private readonly JournalFixture _Journal;

        public RandomImporterTests(JournalFixture journal) => _Journal = journal;

        /// <summary>
        /// Handles the next UserDataXtraForm: the first text box gets the user, the second the
        /// password, the date picker 1 March 2026, and OK closes the form. This relies on FindAll
        /// returning the boxes in that order.
        /// </summary>
        private static void Answer(string user, string password) => JournalImport.Answer<RandomCapital.UserDataXtraForm>(f => true, form =>
        {
            var boxes = Program.FormDriver.FindAll<TextBox>(form, b => true);
            boxes[0].Text = user;
            boxes[1].Text = password;
            Program.FormDriver.Find<DateTimePicker>(form, d => true).Value = new DateTime(2026, 3, 1);
            form.DialogResult = DialogResult.OK;
        });

        [Fact]
        public void ImportsTradesAndMoneyMovementsIntoANewJournal()
        {
            var import = new JournalImport(_Journal.Container, "Random_Capital", "HUF");
            Answer("RC100200", "secret");

            Assert.Single(import.Run(new RandomCapital.RandomImporter()));

            // OTP:-8 sells part of the 20 bought, so OTP:12 stays open next to MOL:50.
            Assert.Equal("OTP:20 MOL:50 OTP:-8", import.Trades);
            Assert.Equal("MOL:50 OTP:12", import.OpenPositions);
            Assert.Equal(new[] { 1000000m, 2000m }, import.Cash);
        }

        [Fact]
        public void ABlankPasswordEndsInTheLoginMessage()
        {
            var import = new JournalImport(_Journal.Container, "Random_Capital", "HUF");
            Answer("RC100200", "");

            Assert.Empty(import.Run(new RandomCapital.RandomImporter()));

            Assert.Contains("Unable to login to Random Capital", import.StatusTexts);
        }
    }
}
