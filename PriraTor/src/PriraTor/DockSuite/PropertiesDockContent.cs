/*
 * Shows a read-only vertical grid with one category per account, each holding an
 * account-information section and, when it has entries, a general-statistics section. Selections
 * arrive from the observable given to Initialize or through SelectedObjects. Each selection
 * rebuilds the grid after recording which categories were expanded, keyed by account ID in
 * _Expands. The last selection is kept so a look-and-feel change can rebuild the grid with fresh
 * skin colours. SaveState and InitState carry the expand list and grid layout through the host's
 * string dictionary.
 */
using PriraTor.Framework.ModelExtension;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Windows.Forms;
using DevExpress.Data;
using PriraTor.Framework;
using DevExpress.XtraVerticalGrid.Events;
using DevExpress.XtraVerticalGrid.Rows;


namespace PriraTor.DockSuite
{
    public class PropertiesDockContent : PropertiesDockContentBase
    {
        #region constants

        /// <summary>
        /// Expanded flags for one account's rows, XML-serializable so SaveState can store the list;
        /// All is the account category, AccountInfo and GeneralInfo its two sections.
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
        /// Tags set on the two section rows so SaveExpandState can tell them apart when reading
        /// their expanded flags back.
        /// </summary>
        private const string _DBItem = "DBITEM";
        private const string _GSITEM = "GSITEM";

        #endregion

        #region member variables

        /// <summary>
        /// One entry per account ID seen so far; entries are never removed, so an account that
        /// drops out of the selection keeps its state for when it returns.
        /// </summary>
        List<Expand> _Expands = new List<Expand>();
        IPriceFeed _SelectionService;
        IDisposable _SelectionSubscription;
        /// <summary>
        /// Most recent selection, replayed by GUIServiceLookAndFeelChanged; null until the first
        /// selection.
        /// </summary>
        Dictionary<AccountExt, Dictionary<string, object>> _LastSelection;

        #endregion

        #region constructors

        public PropertiesDockContent()
        {
            InitializeComponent();

            vGridControl1.CustomDrawRowValueCell += vGridControl1_CustomDrawRowValueCell;

            vGridControl1.CustomDrawRowHeaderCell += vGridControl1_CustomDrawRowHeaderCell;

            ServiceLocator.SubscribeLookAndFeelChanged(GUIServiceLookAndFeelChanged);
        }

        /// <summary>
        /// Skin colours are copied into row appearances when rows are built, so a skin change
        /// rebuilds the grid from the last selection; before any selection nothing happens.
        /// </summary>
        private void GUIServiceLookAndFeelChanged(object sender, EventArgs e)
        {
            if (_LastSelection != null)
            {
                SetSelection(_LastSelection);
            }
        }

        /// <summary>
        /// ObserveOnDispatcher delivers each selection dictionary on the dispatcher thread before
        /// the grid is rebuilt.
        /// </summary>
        public void Initialize(IPriceFeed selectionService)
        {
            _SelectionService = selectionService;
            _SelectionSubscription = _SelectionService.SelectedAccountChanged
                .ObserveOnDispatcher()
                .Subscribe(Observer);
        }

        private void Observer(Dictionary<AccountExt, Dictionary<string, object>> data)
        {
            SetSelection(data);
        }

        /// <summary>
        /// Both draw handlers force the skin's window text colour on every header and value cell at
        /// paint time, overriding the fore colour set in SetSkinAppearance.
        /// </summary>
        private void vGridControl1_CustomDrawRowHeaderCell(object sender, CustomDrawRowHeaderCellEventArgs e)
        {
            e.Appearance.ForeColor = SkinColorHelper.GetWindowTextColor();
            e.Appearance.Options.UseForeColor = true;
        }

        private void vGridControl1_CustomDrawRowValueCell(object sender, CustomDrawRowValueCellEventArgs e)
        {
            e.Appearance.ForeColor = SkinColorHelper.GetWindowTextColor();
            e.Appearance.Options.UseForeColor = true;
        }

        #endregion


        #region properties

        /// <summary>
        /// Anything that is not the expected dictionary type becomes null and leaves the grid
        /// empty.
        /// </summary>
        public object SelectedObjects
        {
            set { SetSelection(value as Dictionary<AccountExt, Dictionary<string, object>>); }
        }

        #endregion


        #region methods

        /// <summary>
        /// SaveExpandState must read the old rows before Rows.Clear removes them, or the user's
        /// collapse choices would be lost. A saved Expand entry for the account, if any, overrides
        /// each row's default expanded flag.
        /// </summary>
        private void SetSelection(Dictionary<AccountExt, Dictionary<string, object>> selection)
        {
            _LastSelection = selection;
            if (vGridControl1.IsDisposed) return;
            SaveExpandState();

            vGridControl1.Rows.Clear();

            if (selection != null)
            {
                foreach (var account in selection.Keys)
                {
                    var exp = _Expands.FirstOrDefault(exp_ => exp_.AccountID == account.ID);
                    var catA = new CategoryRow(account.Name) {Tag = account};

                    SetSkinAppearance(catA.Appearance);
                    vGridControl1.Rows.Add(catA);

                    var catDBInfo = new CategoryRow(UiStrings.AccountInformation());
                    SetSkinAppearance(catDBInfo.Appearance);
                    catDBInfo.Tag = _DBItem;
                    if (exp != null)
                        catDBInfo.Expanded = exp.AccountInfo;

                    var cat = new CategoryRow(UiStrings.GeneralStatistic());
                    cat.Tag = _GSITEM;
                    SetSkinAppearance(cat.Appearance);
                    cat.Appearance.Options.UseTextOptions = true;
                    cat.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;

                    if (exp != null)
                        cat.Expanded = exp.GeneralInfo;
                    
                    // Each value picks its section by type: ValueWrapper goes to general
                    // statistics, ClassifiedValue to account information, anything else is
                    // skipped. Example: one ClassifiedValue "Balance" with Format "Currency" gives
                    // a single account-information row using the currency editor and an empty
                    // general section.
                    var dic = selection[account];
                    foreach (var key in dic.Keys)
                    {
                        var val = dic[key];
                        var d = val as ValueWrapper;
                        EditorRow editorRow;
                        if (d != null)
                        {
                            editorRow = new EditorRow();
                            editorRow.Properties.UnboundType = UnboundColumnType.String;
                            editorRow.Properties.Caption = key;
                            editorRow.Properties.Value = d.Value;
                            editorRow.Properties.ReadOnly = true;
                            SetSkinAppearance(editorRow.Appearance);
                            cat.ChildRows.Add(editorRow);
                        }
                        var cy = val as ClassifiedValue;
                        if (cy != null)
                        {
                            editorRow = new EditorRow
                            {
                                Properties = { UnboundType = UnboundColumnType.String, Caption = key, Value = cy.Value, ReadOnly = true }
                            };
                            SetSkinAppearance(editorRow.Appearance);
                            // Only the exact format "Currency" swaps in the currency editor; any
                            // other format shows the value as a plain string.
                            if (cy.Format != null && (string)cy.Format == "Currency")
                                editorRow.Properties.RowEdit = repositoryItemCurrencyEditor;
                            catDBInfo.ChildRows.Add(editorRow);
                        }
                    }

                    // Account information is always added, even when empty; general statistics
                    // only when it received at least one row.
                    catA.ChildRows.Add(catDBInfo);
                    if (cat.ChildRows.Count > 0)
                        catA.ChildRows.Add(cat);

                    if (exp != null)
                        catA.Expanded = exp.All;
                }
            }
        }

        /// <summary>
        /// The Use flags must be set, or the grid ignores the assigned colours.
        /// </summary>
        private void SetSkinAppearance(DevExpress.Utils.AppearanceObjectEx ex)
        {
            ex.Options.UseForeColor = true;
            ex.ForeColor = SkinColorHelper.GetControlTextColor();
            ex.Options.UseBackColor = true;
            ex.BackColor = SkinColorHelper.GetControlColor();
        }

        /// <summary>
        /// Walks top-level account categories only, skipping rows not tagged with an AccountExt.
        /// Creates the account's entry on first sight, then copies the account and section expanded
        /// flags; sub-rows with other tags change nothing.
        /// </summary>
        private void SaveExpandState()
        {
            foreach (var row in vGridControl1.Rows)
            {
                var cat = row as CategoryRow;
                if (cat == null) continue;
                var acc = cat.Tag as AccountExt;
                if (acc == null) continue;

                var exp = _Expands.FirstOrDefault(exp_ => exp_.AccountID == acc.ID);
                if (exp == null)
                {
                    exp = new Expand { AccountID = acc.ID };
                    _Expands.Add(exp);
                }

                exp.All = cat.Expanded;

                foreach (var subRow in cat.ChildRows)
                {
                    var catSub = subRow as CategoryRow;
                    if (catSub == null) continue;

                    switch ((string)catSub.Tag)
                    {
                        case _DBItem:
                            exp.AccountInfo = catSub.Expanded;
                            break;
                        case _GSITEM:
                            exp.GeneralInfo = catSub.Expanded;
                            break;
                    }
                }
            }
        }

        #endregion

        #region design helpers

        /// <summary>
        /// Refreshes _Expands from the grid before serializing, so the stored XML matches what is
        /// on screen.
        /// </summary>
        internal override void SaveState(IDictionary<string, string> statesOnly)
        {
            base.SaveState(statesOnly);
            SaveExpandState();
            System.IO.StringWriter sw = new System.IO.StringWriter();
            var ser = new System.Xml.Serialization.XmlSerializer(typeof(List<Expand>));
            ser.Serialize(sw, _Expands);
            statesOnly["Expands"] = sw.ToString();

            statesOnly["_Layout"] = LayoutStore.WriteXmlToString(vGridControl1);
        }

        /// <summary>
        /// Replaces the whole expand list from stored XML; the next SetSelection applies it.
        /// </summary>
        internal override void InitState(IDictionary<string, string> statesOnly)
        {
            base.InitState(statesOnly);
            TryApplyStateValue(statesOnly, "Expands", s =>
            {
                var ser = new System.Xml.Serialization.XmlSerializer(typeof(List<Expand>));
                using (var sr = new System.IO.StringReader(s))
                    _Expands = (List<Expand>)ser.Deserialize(sr);
            }, false);
            TryApplyStateValue(statesOnly, "_Layout", s => LayoutStore.ReadXmlFromString(vGridControl1, s), false);
        }

        private void PropertiesDockContent_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            ServiceLocator.OpenHelpPage(this, "properties window");
        }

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
        
        #region initializ designer generated controls

        private System.ComponentModel.IContainer components;
        private DevExpress.XtraVerticalGrid.VGridControl vGridControl1;
        private PriraTor.DomainControls.RepositoryEditors.RepositoryItemCurrencyEditor repositoryItemCurrencyEditor;

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PropertiesDockContent));
            vGridControl1 = new DevExpress.XtraVerticalGrid.VGridControl();
            repositoryItemCurrencyEditor = new PriraTor.DomainControls.RepositoryEditors.RepositoryItemCurrencyEditor();
            ((System.ComponentModel.ISupportInitialize)vGridControl1).BeginInit();
            ((System.ComponentModel.ISupportInitialize)repositoryItemCurrencyEditor).BeginInit();
            SuspendLayout();
            // 
            // vGridControl1
            // 
            vGridControl1.Appearance.Category.ForeColor = ((System.Drawing.Color)(resources.GetObject("vGridControl1.Appearance.Category.ForeColor")));
            vGridControl1.Appearance.Category.Options.UseForeColor = true;
            vGridControl1.Appearance.DisabledRecordValue.ForeColor = ((System.Drawing.Color)(resources.GetObject("vGridControl1.Appearance.DisabledRecordValue.ForeColor")));
            vGridControl1.Appearance.DisabledRecordValue.Options.UseForeColor = true;
            vGridControl1.Appearance.DisabledRow.ForeColor = ((System.Drawing.Color)(resources.GetObject("vGridControl1.Appearance.DisabledRow.ForeColor")));
            vGridControl1.Appearance.DisabledRow.Options.UseForeColor = true;
            vGridControl1.Appearance.ReadOnlyRecordValue.ForeColor = ((System.Drawing.Color)(resources.GetObject("vGridControl1.Appearance.ReadOnlyRecordValue.ForeColor")));
            vGridControl1.Appearance.ReadOnlyRecordValue.Options.UseForeColor = true;
            vGridControl1.Appearance.ReadOnlyRow.ForeColor = ((System.Drawing.Color)(resources.GetObject("vGridControl1.Appearance.ReadOnlyRow.ForeColor")));
            vGridControl1.Appearance.ReadOnlyRow.Options.UseForeColor = true;
            vGridControl1.Appearance.RecordValue.ForeColor = ((System.Drawing.Color)(resources.GetObject("vGridControl1.Appearance.RecordValue.ForeColor")));
            vGridControl1.Appearance.RecordValue.Options.UseForeColor = true;
            resources.ApplyResources(vGridControl1, "vGridControl1");
            vGridControl1.Name = "vGridControl1";
            vGridControl1.OptionsView.AutoScaleBands = true;
            vGridControl1.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] { repositoryItemCurrencyEditor });
            // 
            // repositoryItemCurrencyEditor
            // 
            repositoryItemCurrencyEditor.Name = "repositoryItemCurrencyEditor";
            repositoryItemCurrencyEditor.UseLongNames = false;
            repositoryItemCurrencyEditor.UseSmallImagesOny = false;
            // 
            // PropertiesDockContent
            // 
            resources.ApplyResources(this, "$this");
            Controls.Add(vGridControl1);
            Name = "PropertiesDockContent";
            HelpRequested += PropertiesDockContent_HelpRequested;
            Controls.SetChildIndex(vGridControl1, 0);
            ((System.ComponentModel.ISupportInitialize)vGridControl1).EndInit();
            ((System.ComponentModel.ISupportInitialize)repositoryItemCurrencyEditor).EndInit();
            ResumeLayout(false);
        }

        #endregion

        #endregion
    }
}
