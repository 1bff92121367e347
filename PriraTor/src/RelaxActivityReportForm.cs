/*
 * ProgressEventArgs carries a text and an index range for progress events. TagsSelectorControl
 * lets the user pick tags from a sorted set of known tags and add new ones. It keeps two sets:
 * _possibleTags decides which rows the checked list shows, and _TagsChecked decides which of those
 * rows are checked. Every change to either set is followed by _PopulateCheckedListBox, which
 * rebuilds the list from both. User clicks flow back into _TagsChecked through the ItemCheck
 * handler, while rebuilds run inside the _disableChangeByUser scope that this handler tests.
 */
using System;
using DevExpress.XtraEditors;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using PriraTor.DomainModel;
using PriraTor.ServiceModel;

public sealed class ProgressEventArgs : EventArgs
{
    /// <summary>
    /// Values are fixed at construction, and nothing here checks that FirstIndex does not exceed
    /// LastIndex.
    /// </summary>
    public readonly string Text;
    public readonly int FirstIndex;
    public readonly int LastIndex;

    public ProgressEventArgs(string text, int firstIndex, int lastIndex)
    {
        this.Text = text;
        this.FirstIndex = firstIndex;
        this.LastIndex = lastIndex;
    }
}

internal sealed class TagsSelectorControl : XtraUserControl
{
    private System.ComponentModel.IContainer components;
    private DevExpress.XtraEditors.PanelControl panel1;
    private DevExpress.XtraEditors.SimpleButton buttonAdd;
    private DevExpress.XtraEditors.TextEdit m_TagTextBox;
    private DevExpress.XtraEditors.PanelControl panel2;
    private DevExpress.XtraEditors.PanelControl panel3;
    private System.Windows.Forms.Label label1;
    private DevExpress.XtraEditors.CheckedListBoxControl m_checkedListBoxControl;

    /// <summary>
    /// Sorted by key, so the list shows tags in the default string comparer's order; each key and
    /// its value are the same string.
    /// </summary>
    private readonly SortedDictionary<string, string> _possibleTags = new SortedDictionary<string, string>();
    private readonly PriraTor.Utils.Scope<bool> _disableChangeByUser = new PriraTor.Utils.Scope<bool>();

    /// <summary>
    /// Can hold tags that are not in _possibleTags, for example after SetSelectedTags. Such tags
    /// are returned by GetSelectedTags but have no row in the list.
    /// </summary>
    private readonly Dictionary<string, string> _TagsChecked = new Dictionary<string, string>();


    #region "Constructor/Load"
    /// <summary>
    /// Constructor of the class.
    /// </summary>
    public TagsSelectorControl()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Populates the <see cref="CheckedListBoxControl"/> with the Tags in the database.
    /// </summary>
    private void _PopulateCheckedListBox()
    {
        // Skipped at design time, so the designer's instance never has its items rebuilt.
        if (this.Site != null && this.Site.DesignMode) return;

        // The rebuild runs inside a scope opened with true on _disableChangeByUser, the same flag
        // the ItemCheck handler tests before it touches _TagsChecked.
        using (_disableChangeByUser.CreateNewScope(true))
        {
            //Add the entries
            this.m_checkedListBoxControl.Items.Clear();

            foreach(var tag in _possibleTags.Keys)
            {
                var value = new DevExpress.XtraEditors.Controls.CheckedListBoxItem(tag);
                if (_TagsChecked.ContainsKey(tag))
                {
                    value.CheckState = CheckState.Checked;
                }
                else
                {
                    value.CheckState = CheckState.Unchecked;
                }
                this.m_checkedListBoxControl.Items.Add(value);
            }
        }
    }

    private void TagsSelectorControl_Load(object sender, EventArgs e)
    {
        _PopulateCheckedListBox();
    }
    #endregion //"Constructor"

    #region "View"
    /// <summary>
    /// Button event that adds an entry.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void m_addNewSymbol_ButtonClick(object sender, EventArgs e)
    {
        _AddNewTag();
    }

    private void _AddNewTag()
    {
        // Only null and empty text are rejected, so whitespace-only text becomes a tag.
        if (string.IsNullOrEmpty(m_TagTextBox.Text) == false)
        {
            // Indexer assignment means re-adding an existing tag keeps a single entry and marks it
            // checked. For example, typing alpha and pressing Return adds alpha to both sets and
            // rebuilds the list with alpha checked.
            _possibleTags[this.m_TagTextBox.Text] = this.m_TagTextBox.Text;

            _TagsChecked[this.m_TagTextBox.Text] = this.m_TagTextBox.Text;

            this._PopulateCheckedListBox();
            // The tag filter is created only when the general setting AutoGenerateFiltersFromTags
            // is on, and only after the list already shows the new tag.
            if(AppState.Resolve<ISettingsService>().GeneralSettings.AutoGenerateFiltersFromTags)
                FilterSettings.CreateTagFilter(this.m_TagTextBox.Text);
            this.m_TagTextBox.Text = "";
        }
    }


    void m_TagTextBox_KeyDown(object sender, KeyEventArgs e)
    {
        if (e.KeyCode == Keys.Return)
        {
            _AddNewTag();
            this.m_TagTextBox.Text = "";
        }
    }

    void m_checkedListBoxControl_ItemCheck(object sender, DevExpress.XtraEditors.Controls.ItemCheckEventArgs e)
    {
        // Only changes made outside a rebuild update _TagsChecked; the row's string value is used
        // as the tag key.
        if(_disableChangeByUser.Current == false)
        {
            var value = (string)this.m_checkedListBoxControl.Items[e.Index].Value;
            // Add throws if the tag is already a key, so _TagsChecked has to agree with the list's
            // check states whenever the user clicks.
            if(e.State == CheckState.Checked)
            {
                //Add the value to the list
                _TagsChecked.Add(value, value);
            }
            else if(e.State == CheckState.Unchecked)
            {
                _TagsChecked.Remove(value);
            }
        }
    }
    #endregion //"View"

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            if (components != null)
            {
                components.Dispose();
            }
        }
        base.Dispose(disposing);
    }

    public string[] GetSelectedTags()
    {
        // The order follows _TagsChecked's enumeration, not the sorted order of the list.
        return new List<string>(_TagsChecked.Keys).ToArray();
    }

    public void SetSelectedTags(string[] tags)
    {
        // The checked set is replaced, not merged. A null array throws in the foreach after the
        // set has already been cleared.
        _TagsChecked.Clear();
        foreach(var tag in tags)
        {
            _TagsChecked[tag] = tag;
        }
        _PopulateCheckedListBox();
    }

    public string[] GetAllTags()
    {
        return new List<string>(_possibleTags.Keys).ToArray();
    }

    public void SetAllTags(string[] tags)
    {
        // Replaces the visible tags but leaves _TagsChecked untouched, so earlier selections stay
        // checked if they appear in the new set.
        _possibleTags.Clear();
        foreach (var tag in tags)
        {
            _possibleTags[tag] = tag;
        }
        _PopulateCheckedListBox();
    }

    /// <summary>
    /// Clicking the add button and pressing Return in the text box both lead to _AddNewTag, and the
    /// Load event performs the first population of the list.
    /// </summary>
    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TagsSelectorControl));
        this.panel1 = new DevExpress.XtraEditors.PanelControl();
        this.buttonAdd = new DevExpress.XtraEditors.SimpleButton();
        this.m_TagTextBox = new DevExpress.XtraEditors.TextEdit();
        this.panel2 = new DevExpress.XtraEditors.PanelControl();
        this.m_checkedListBoxControl = new DevExpress.XtraEditors.CheckedListBoxControl();
        this.panel3 = new DevExpress.XtraEditors.PanelControl();
        this.label1 = new System.Windows.Forms.Label();
        ((System.ComponentModel.ISupportInitialize)(this.panel1)).BeginInit();
        this.panel1.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.m_TagTextBox.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.panel2)).BeginInit();
        this.panel2.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.m_checkedListBoxControl)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.panel3)).BeginInit();
        this.panel3.SuspendLayout();
        this.SuspendLayout();
        // 
        // panel1
        // 
        this.panel1.Controls.Add(this.buttonAdd);
        this.panel1.Controls.Add(this.m_TagTextBox);
        resources.ApplyResources(this.panel1, "panel1");
        this.panel1.Name = "panel1";
        // 
        // buttonAdd
        // 
        resources.ApplyResources(this.buttonAdd, "buttonAdd");
        this.buttonAdd.Name = "buttonAdd";
        this.buttonAdd.Click += new System.EventHandler(this.m_addNewSymbol_ButtonClick);
        // 
        // m_TagTextBox
        // 
        resources.ApplyResources(this.m_TagTextBox, "textBoxNew");
        this.m_TagTextBox.Name = "textBoxNew";
        this.m_TagTextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.m_TagTextBox_KeyDown);
        // 
        // panel2
        // 
        this.panel2.Controls.Add(this.m_checkedListBoxControl);
        this.panel2.Controls.Add(this.panel3);
        resources.ApplyResources(this.panel2, "panel2");
        this.panel2.Name = "panel2";
        // 
        // m_checkedListBoxControl
        // 
        this.m_checkedListBoxControl.CheckOnClick = true;
        resources.ApplyResources(this.m_checkedListBoxControl, "checkedListBoxControl1");
        this.m_checkedListBoxControl.HorizontalScrollbar = true;
        this.m_checkedListBoxControl.Name = "checkedListBoxControl1";
        this.m_checkedListBoxControl.ItemCheck += new DevExpress.XtraEditors.Controls.ItemCheckEventHandler(this.m_checkedListBoxControl_ItemCheck);
        // 
        // panel3
        // 
        this.panel3.Controls.Add(this.label1);
        resources.ApplyResources(this.panel3, "panel3");
        this.panel3.Name = "panel3";
        // 
        // label1
        // 
        resources.ApplyResources(this.label1, "label1");
        this.label1.Name = "label1";
        // 
        // TagsSelectorControl
        // 
        this.AllowDrop = true;
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.panel2);
        this.Controls.Add(this.panel1);
        this.Name = "TagsSelectorDXControl";
        this.Load += new System.EventHandler(this.TagsSelectorControl_Load);
        ((System.ComponentModel.ISupportInitialize)(this.panel1)).EndInit();
        this.panel1.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.m_TagTextBox.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.panel2)).EndInit();
        this.panel2.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.m_checkedListBoxControl)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.panel3)).EndInit();
        this.panel3.ResumeLayout(false);
        this.panel3.PerformLayout();
        this.ResumeLayout(false);
    }
}
