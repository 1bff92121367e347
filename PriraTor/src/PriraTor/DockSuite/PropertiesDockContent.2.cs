/*
 * Shows a read-only property grid of per-account details, rebuilt from scratch each time a
 * selection arrives through the account subject, the SelectedObjects setter or a skin change. Each
 * account becomes a top-level category with a database-info category, holding CurrencyItem values,
 * and a general-statistics category, holding ValueHolder values. Before every rebuild the current
 * expansion of these categories is copied into _Expands by account ID and reapplied to the new
 * rows. SaveState and InitState persist that list as XML together with the grid layout. Initialize
 * must be called to start receiving selections, and Dispose ends that subscription.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraVerticalGrid;
using DevExpress.XtraVerticalGrid.Events;
using DevExpress.XtraVerticalGrid.Rows;
using PriraTor.DockPanels;
using PriraTor.DomainControls.RepositoryEditors;
using PriraTor.Framework.ModelExtension;

namespace PriraTor.DockSuite
{
	public class PropertiesDockContent : PropertiesDockContentBase
    {
        #region Events
        /// <summary>
        /// Wires the per-cell draw handlers and registers for skin changes, which replay the last
        /// selection.
        /// </summary>
        public PropertiesDockContent()
        {
            InitializeComponent();
            vGridControl1.CustomDrawRowValueCell += vGridControl1_CustomDrawRowValueCell;
            vGridControl1.CustomDrawRowHeaderCell += vGridControl1_CustomDrawRowHeaderCell;
            AppState.AddSkinChangedHandler(GUIServiceLookAndFeelChanged);
        }

        /// <summary>
        /// Row appearances are set only when rows are created in SetSelection, so rebuilding from
        /// the last selection is what applies the new skin colours to existing rows.
        /// </summary>
        private void GUIServiceLookAndFeelChanged(object sender, EventArgs e)
        {
            if(_LastSelection != null)
            {
                SetSelection(_LastSelection);
            }
        }

        /// <summary>
        /// The synchronization context is read when this runs, so calling it on the UI thread makes
        /// each selection rebuild the grid on that thread.
        /// </summary>
        public void Initialize(IAccountDataSource selectionService)
        {
            _SelectionService = selectionService;

            // The subscription is kept so Dispose can end it.
            _SelectionSubscription = _SelectionService.GetAccountSubject().ObserveOn(System.Threading.SynchronizationContext.Current).Subscribe(Observer);
        }

        private void Observer(Dictionary<AccountExt, Dictionary<string, object>> data)
        {
            SetSelection(data);
        }

        /// <summary>
        /// Runs for every header cell each time it is painted and sets its text colour for that
        /// paint.
        /// </summary>
        void vGridControl1_CustomDrawRowHeaderCell(object sender, CustomDrawRowHeaderCellEventArgs e)
        {
            e.Appearance.ForeColor = ChartColors.GetBorder();
            e.Appearance.Options.UseForeColor = true;
        }

        void vGridControl1_CustomDrawRowValueCell(object sender, CustomDrawRowValueCellEventArgs e)
        {
            e.Appearance.ForeColor = ChartColors.GetBorder();
            e.Appearance.Options.UseForeColor = true;
        }

        /// <summary>
        /// Write-only; a value that is not this exact dictionary type becomes null through the
        /// cast, which clears the grid.
        /// </summary>
        public object SelectedObjects
        { 
            set
            {
                var selection = value as Dictionary<AccountExt, Dictionary<string, object>>;
                SetSelection(selection);
            }
        }
        #endregion

        #region Variables
        /// <summary>
        /// Expansion memory keyed by account ID; in this class entries are only added here or
        /// replaced wholesale by InitState, so it outlives each rebuild.
        /// </summary>
        private List<Expand> _Expands = new List<Expand>();
        #endregion

        /// <summary>
        /// XmlSerializer stores these public fields; all flags default to true, which is also what
        /// a missing element deserializes to.
        /// </summary>
        [Serializable]
        public class Expand
        {
            public long AccountID;
            public bool All = true;
            public bool AccountInfo = true;
            public bool GeneralInfo = true;
        }

        /// <summary>
        /// Tags on the two child categories, letting SaveExpandState tell which flag a category's
        /// expansion belongs to.
        /// </summary>
        const string _DBItem = "DBITEM";
        const string _GSItem = "GSITEM";
        private IAccountDataSource _SelectionService;
        private IDisposable _SelectionSubscription;

        /// <summary>
        /// Kept so a skin change can rebuild the grid without a new selection.
        /// </summary>
        private Dictionary<AccountExt, Dictionary<string, object>> _LastSelection;

        private System.ComponentModel.IContainer components;
        private VGridControl vGridControl1;
        private RepositoryItemCurrencyEditor repositoryItemCurrencyEditor;

        private void SetSelection(Dictionary<AccountExt, Dictionary<string, object>> selection)
        {
        	// Stored before the disposed check, so the latest selection is remembered even when
        	// nothing is drawn.
        	_LastSelection = selection;
            if (vGridControl1.IsDisposed)
                return;

            // Must run before the rows are cleared, otherwise the expansion the user last saw
            // would be lost.
            SaveExpandState();

            vGridControl1.Rows.Clear();

            if (selection != null)
            {
                foreach (var account in selection.Keys)
                {
                    // Null for an account not seen before; its categories then keep the grid's
                    // default expansion.
                    var exp = _Expands.FirstOrDefault(x => x.AccountID == account.ID);
                    CategoryRow categoryAccount = new CategoryRow(account.Name);
                    categoryAccount.Tag = account;
                    SetSkinAppearance(categoryAccount.Appearance);
                    vGridControl1.Rows.Add(categoryAccount);

                    var caDBinfo = new CategoryRow(StringResources.GetPgDatabaseInfo());
                    SetSkinAppearance(caDBinfo.Appearance);
                    caDBinfo.Tag = _DBItem;
                    if(exp != null)
                    caDBinfo.Expanded = exp.AccountInfo;

                    CategoryRow cGeneralInfo = new CategoryRow(StringResources.GetPgGeneralStatitics());
                    cGeneralInfo.Tag = _GSItem;
                    SetSkinAppearance(cGeneralInfo.Appearance);
                    cGeneralInfo.Appearance.Options.UseTextOptions = true;
                    cGeneralInfo.Appearance.TextOptions.HAlignment = HorzAlignment.Near;
                    if(exp != null)
                    cGeneralInfo.Expanded = exp.GeneralInfo;

                    // Each key becomes one read-only row under the category that matches its value
                    // type; values of neither type are skipped. Example: "Balance" holding a
                    // CurrencyItem whose Editor is "Currency" and "Server" holding a ValueHolder
                    // give Account > database info > Balance, using the currency editor, and
                    // Account > general statistics > Server.
                    foreach (string key in selection[account].Keys)
                    {
                        var settingsInfo = selection[account][key] as ValueHolder;
                        if(settingsInfo != null)
                        {
                            EditorRow CommonINFO = new EditorRow();
                            CommonINFO.Properties.UnboundType = UnboundColumnType.String;
                            CommonINFO.Properties.Caption = key;
                            CommonINFO.Properties.Value = settingsInfo.ReadOnlyValue;
                            CommonINFO.Properties.ReadOnly = true;
                            SetSkinAppearance(CommonINFO.Appearance);
                            cGeneralInfo.ChildRows.Add(CommonINFO);
                        }

                        var dbInfo = selection[account][key] as CurrencyItem;
                        if(dbInfo != null)
                        {
                            EditorRow DB_INFO = new EditorRow();
                            DB_INFO.Properties.UnboundType = UnboundColumnType.String;
                            DB_INFO.Properties.Caption = key;
                            DB_INFO.Properties.Value = dbInfo.Object;
                            DB_INFO.Properties.ReadOnly = true;
                            SetSkinAppearance(DB_INFO.Appearance);
                            // Only the string "Currency" switches the row to the currency editor;
                            // other rows keep the default string display.
                            if(dbInfo.Editor != null && (string)dbInfo.Editor == "Currency")
                            DB_INFO.Properties.RowEdit = repositoryItemCurrencyEditor;
                            caDBinfo.ChildRows.Add(DB_INFO);
                        }
                    }
                    // The database category is always added, even with no rows, while the general
                    // category is added only when it has rows.
                    categoryAccount.ChildRows.Add(caDBinfo);

                    if (cGeneralInfo.ChildRows.Count > 0)
                        categoryAccount.ChildRows.Add(cGeneralInfo);

                    if(exp != null)
                    categoryAccount.Expanded = exp.All;
                }
            }
        }

        private void SetSkinAppearance(DevExpress.Utils.AppearanceObjectEx ex)
        {
            ex.Options.UseForeColor = true;
            ex.ForeColor = ChartColors.GetBorderActive();
            ex.Options.UseBackColor = true;
            ex.BackColor = ChartColors.GetBackColor();
        }

        /// <summary>
        /// Walks the top-level rows, which SetSelection creates only as category rows tagged with
        /// their account, and writes their expansion and their tagged children's expansion into the
        /// matching Expand, creating one for a new account ID.
        /// </summary>
        private void SaveExpandState()
        {
            foreach (CategoryRow item in vGridControl1.Rows)
            {
                var account = item.Tag as AccountExt;
                if (account == null)
                    continue;
                var exp = _Expands.FirstOrDefault(x => x.AccountID == account.ID);
                if (exp == null)
                {
                    exp = new Expand() { AccountID = account.ID };
                    _Expands.Add(exp);
                }
                exp.All = item.Expanded;
                foreach (BaseRow child in item.ChildRows)
                {
                    var row = child as CategoryRow;
                    if (row == null)
                        continue;
                    // Child categories are tagged only with the two string constants, so the cast
                    // matches exactly one case.
                    switch ((string)row.Tag)
                    {
                        case _DBItem:
                            exp.AccountInfo = row.Expanded;
                            break;
                        case _GSItem:
                            exp.GeneralInfo = row.Expanded;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Captures the on-screen expansion first, so the saved list matches what the user sees,
        /// then stores it under "Expands" and the grid layout under "_Layout".
        /// </summary>
        internal override void SaveState(IDictionary<string, string> statesOnly)
        {
            base.SaveState(statesOnly);

            SaveExpandState();

            var sw = new System.IO.StringWriter();
            var serializer = new System.Xml.Serialization.XmlSerializer(typeof(List<Expand>));
            serializer.Serialize(sw, _Expands);
            statesOnly["Expands"] = sw.ToString();

            statesOnly["_Layout"] = LayoutSerializer.SerializeLayout(vGridControl1);
        }

        internal override void InitState(IDictionary<string, string> statesOnly)
        {
            base.InitState(statesOnly);

            // Replaces the whole list; the restored flags apply the next time SetSelection builds
            // rows.
            SafeInvokeStateValue(statesOnly, "Expands", str =>
            {
                var serializer = new System.Xml.Serialization.XmlSerializer(typeof(List<Expand>));
                using (var m = new System.IO.StringReader(str))
                {
                    _Expands = (List<Expand>)serializer.Deserialize(m);
                }
            }, false);

            SafeInvokeStateValue(statesOnly, "_Layout", str =>
            {
                LayoutSerializer.RestoreLayout(vGridControl1, str);
            }, false);
        }

		private void PropertiesDockContent_HelpRequested(object sender, HelpEventArgs hlpevent)
		{
			AppState.ShowHelpForControl(this, "properties window");
		}

        /// <summary>
        /// The subscription is disposed and cleared first, so no further selection can rebuild the
        /// grid during teardown and a second Dispose skips it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && _SelectionSubscription != null)
            {
                _SelectionSubscription.Dispose();
                _SelectionSubscription = null;
            }
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Creates the grid and the currency editor and registers the editor in the grid's
        /// repository, which lets SetSelection assign it as a row editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PropertiesDockContent));
            this.vGridControl1 = new DevExpress.XtraVerticalGrid.VGridControl();
            this.repositoryItemCurrencyEditor = new PriraTor.DomainControls.RepositoryEditors.RepositoryItemCurrencyEditor();
            ((System.ComponentModel.ISupportInitialize)(this.vGridControl1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCurrencyEditor)).BeginInit();
            this.SuspendLayout();
            // 
            // vGridControl1
            // 
            this.vGridControl1.Appearance.Category.ForeColor = ((System.Drawing.Color)(resources.GetObject("vGridControl1.Appearance.Category.ForeColor")));
            this.vGridControl1.Appearance.Category.Options.UseForeColor = true;
            this.vGridControl1.Appearance.DisabledRecordValue.ForeColor = ((System.Drawing.Color)(resources.GetObject("vGridControl1.Appearance.DisabledRecordValue.ForeColor")));
            this.vGridControl1.Appearance.DisabledRecordValue.Options.UseForeColor = true;
            this.vGridControl1.Appearance.DisabledRow.ForeColor = ((System.Drawing.Color)(resources.GetObject("vGridControl1.Appearance.DisabledRow.ForeColor")));
            this.vGridControl1.Appearance.DisabledRow.Options.UseForeColor = true;
            this.vGridControl1.Appearance.ReadOnlyRecordValue.ForeColor = ((System.Drawing.Color)(resources.GetObject("vGridControl1.Appearance.ReadOnlyRecordValue.ForeColor")));
            this.vGridControl1.Appearance.ReadOnlyRecordValue.Options.UseForeColor = true;
            this.vGridControl1.Appearance.ReadOnlyRow.ForeColor = ((System.Drawing.Color)(resources.GetObject("vGridControl1.Appearance.ReadOnlyRow.ForeColor")));
            this.vGridControl1.Appearance.ReadOnlyRow.Options.UseForeColor = true;
            this.vGridControl1.Appearance.RecordValue.ForeColor = ((System.Drawing.Color)(resources.GetObject("vGridControl1.Appearance.RecordValue.ForeColor")));
            this.vGridControl1.Appearance.RecordValue.Options.UseForeColor = true;
            resources.ApplyResources(this.vGridControl1, "vGridControl1");
            this.vGridControl1.Name = "vGridControl1";
            this.vGridControl1.OptionsView.AutoScaleBands = true;
            this.vGridControl1.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemCurrencyEditor});
            // 
            // repositoryItemCurrencyEditor
            // 
            this.repositoryItemCurrencyEditor.Name = "repositoryItemCurrencyEditor";
            this.repositoryItemCurrencyEditor.UseLongNames = false;
            this.repositoryItemCurrencyEditor.UseSmallImagesOny = false;
            // 
            // PropertiesDockContent
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.vGridControl1);
            this.Name = "PropertiesDockContent";
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.PropertiesDockContent_HelpRequested);
            this.Controls.SetChildIndex(this.vGridControl1, 0);
            ((System.ComponentModel.ISupportInitialize)(this.vGridControl1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCurrencyEditor)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
	}

	/// <summary>
	/// Supplies the panel caption for the properties dock panel.
	/// </summary>
	public class PropertiesDockContentBase: PriraTorDockBaseUserControl
	{
		public override string PanelText => StringResources.GetNgProperties();
	}
}
