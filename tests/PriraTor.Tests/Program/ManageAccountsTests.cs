// The Manage accounts job (ManageAccountsForm, run headless): New writes an account, an edit in its property grid is
// stored, and the journal gives back the importer module, the base currency picked for New (fixed once written), the
// assigning method and the date of creation after a reopen.
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autofac;
using PriraTor.Database.Extensibility.Enums;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.ModelExtension;
using PriraTor.Framework.ServiceModel;
using PriraTor.ServiceModel;
using PriraTor.Tests.Framework;
using Xunit;

namespace PriraTor.Tests.Program
{
    /// <summary>
    /// The fixture's FileName is used both to reload the journal from disk and to find the backups
    /// written beside it.
    /// </summary>
    public class ManageAccountsTests : IClassFixture<JournalFixture>
    {
        private readonly JournalFixture _journal;

        public ManageAccountsTests(JournalFixture journal)
        {
            _journal = journal;
        }

        [Fact]
        public void NewAndEditedAccountIsKeptInTheJournal()
        {
            var accounts = _journal.Container.Resolve<IAccountDatabaseService>();
            // The IDs that exist before New is clicked, so that the selected account can be shown
            // to be a new one.
            var before = accounts.GetAll().Select(a => a.ID).ToArray();
            var formType = typeof(SettingsForm).Assembly.GetType("ManageAccountsForm");
            // The form type is found by name in the program assembly and built with the account
            // service; it is never shown, and its controls are driven through FormDriver.
            using (var form = (Form)Activator.CreateInstance(formType, accounts))
            {
                // The base currency is picked before New, and the stored account is expected to
                // carry EUR after the reopen.
                FormDriver.Find<CurrencyFlagComboBox>(form, c => true).EditValue = "EUR";
                FormDriver.Click(form, "New");
                var grid = FormDriver.Find<PropertyGrid>(form, g => true);
                // After New, the property grid's selected object is the account that was just
                // written.
                var account = (AccountExt)grid.SelectedObject;
                Assert.DoesNotContain(account.ID, before);
                account.Name = "Edited";
                account.ImporterModule = "CSVImporter";
                account.AssigningMethod = ForexPositionSortingMethod.SingleInstrumentSorting;
                // Raising OnPropertyValueChanged directly has the same effect as an edit made in
                // the grid; its event args carry no changed item and no old value.
                FormDriver.Raise(grid, "OnPropertyValueChanged", new PropertyValueChangedEventArgs(null, null));
            }

            var db = _journal.Container.Resolve<IDatabaseService>();
            db.CloseDatabase();
            db.LoadDatabase(_journal.FileName);
            // Closing and loading the same file, then announcing the reload, makes the values
            // checked below come from the file rather than from objects already in memory.
            _journal.Container.Resolve<IMessagingService>().DatabaseReloaded();
            var saved = accounts.GetAll().Single(a => a.Name == "Edited");
            Assert.Equal("CSVImporter", saved.ImporterModule);
            Assert.Equal("EUR", saved.BaseCurrency);
            // Duration drops the sign of the difference, so a creation time slightly ahead of now
            // passes as well.
            Assert.True((DateTime.UtcNow - saved.CreatedOn).Duration() < TimeSpan.FromDays(1));
            Assert.Equal(ForexPositionSortingMethod.SingleInstrumentSorting, saved.AssigningMethod);
        }

        [Fact]
        public void DeletingAnAccountWritesABackupFirstAndTheMasterIsNeverDeleted()
        {
            var accounts = _journal.Container.Resolve<IAccountDatabaseService>();
            var master = accounts.Create("Master", "", "", "", "", null, null, "USD", ForexPositionSortingMethod.FirstInFirstOut, "");
            master.Master = true;
            accounts.Update(master);
            var doomed = accounts.Create("Doomed", "", "", "", "", null, null, "USD", ForexPositionSortingMethod.FirstInFirstOut, "");
            // Backups are matched by the journal's name, any middle part and the fixed suffix, in
            // the journal's folder.
            var pattern = Path.GetFileNameWithoutExtension(_journal.FileName) + "_*_account_delete_backup.tdbx";

            accounts.Delete(master);
            // Deleting the master writes no backup, and the master is still listed afterwards.
            Assert.Empty(Directory.GetFiles(Path.GetDirectoryName(_journal.FileName), pattern));
            accounts.Delete(doomed);
            var backup = Assert.Single(Directory.GetFiles(Path.GetDirectoryName(_journal.FileName), pattern));
            Assert.Contains(accounts.GetAll(), a => a.ID == master.ID);
            Assert.DoesNotContain(accounts.GetAll(), a => a.ID == doomed.ID);

            var db = _journal.Container.Resolve<IDatabaseService>();
            try
            {
                // Loading the backup as the journal shows that it still holds the deleted account,
                // so it was written before the delete.
                db.LoadDatabase(backup);
                _journal.Container.Resolve<IMessagingService>().DatabaseReloaded();
                Assert.Contains(accounts.GetAll(), a => a.ID == doomed.ID);
            }
            finally
            {
                // The fixture's own journal is loaded and announced again so the class's other
                // tests work on it, and then the backup is removed.
                db.LoadDatabase(_journal.FileName);
                _journal.Container.Resolve<IMessagingService>().DatabaseReloaded();
                File.Delete(backup);
            }
        }
    }
}
