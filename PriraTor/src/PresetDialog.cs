// Names a preset (a layout, a grid or a filter preset): a new name, or an existing preset of the type picked from the list to overwrite.
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using PriraTor.Database.Extensibility.Enums;
using PriraTor.Framework.DbServices;

/// <summary>
/// Modal naming dialog; callers call SetPresetType before showing it so the list of existing names
/// is filled, then read the trimmed name with GetName or GetSelectedPreset.
/// </summary>
internal sealed class PresetDialog : XtraForm
{
    private readonly IPresetDatabaseService presetService;
    private readonly TextEdit textEditName = new TextEdit();
    private readonly ListBoxControl listBoxPresets = new ListBoxControl();

    public PresetDialog(IPresetDatabaseService presetService)
    {
        this.presetService = presetService;
        // Picking an existing entry copies its name into the text box, so accepting returns that
        // name; typing afterwards can still change it.
        listBoxPresets.SelectedIndexChanged += (sender, e) =>
        {
            if (listBoxPresets.SelectedItem != null)
                textEditName.Text = listBoxPresets.SelectedItem.ToString();
        };
        SimpleButton okButton = DialogLayout.Button("OK", DialogResult.OK);
        // Setting DialogResult back to None for an empty or whitespace-only name keeps the form
        // from closing with OK.
        okButton.Click += (sender, e) =>
        {
            if (string.IsNullOrWhiteSpace(GetName()))
                DialogResult = DialogResult.None;
        };
        DialogLayout.Arrange(this, "Save as", DialogLayout.Fields(
            new LabelControl { Text = "Name" }, textEditName,
            new LabelControl { Text = "Existing" }, listBoxPresets),
            DialogLayout.Button("Cancel", DialogResult.Cancel), okButton);
    }

    public void SetPresetType(PresetType presetType)
    {
        listBoxPresets.Items.Clear();
        // Items are plain name strings, not preset objects, so ToString in the selection handler
        // yields the name itself; clearing first keeps repeated calls from piling up entries.
        listBoxPresets.Items.AddRange(presetService.LoadByType(presetType).Select(p => (object)p.Name).ToArray());
    }

    public void SetName(string name)
    {
        textEditName.Text = name;
    }

    public string GetName()
    {
        return textEditName.Text.Trim();
    }

    /// <summary>
    /// SetCurrentPreset and GetSelectedPreset are aliases of SetName and GetName and work on the
    /// same text box.
    /// </summary>
    public void SetCurrentPreset(string name)
    {
        SetName(name);
    }

    public string GetSelectedPreset()
    {
        return GetName();
    }
}
