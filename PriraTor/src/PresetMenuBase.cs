/*
 * Builds and drives a DevExpress popup menu for saving, loading, deleting and exporting named
 * layout presets of one preset type, backed by an IPresetDatabaseService. The constructor creates
 * the fixed buttons and the export submenu once, while the load and delete submenus are rebuilt
 * from the service each time the menu opens. Clicks flow into the abstract hooks, so a subclass
 * decides what exporting, saving and loading mean. Subclasses can use SavePresetLayout and
 * RestorePresetLayout to turn a control's layout into a preset's byte content and back.
 * ApplyDefaultPreset loads the preset named "DEFAULT_PRESET".
 */
using DevExpress.Utils.Serializing;
using DevExpress.XtraBars;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PriraTor.Common;
using PriraTor.Database.Extensibility.Enums;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Framework;
using PriraTor.Framework.DbServices;

#pragma warning disable 1591

public abstract class PresetMenuBase
{
    /// <summary>
    /// Must be non-null and attached to a bar manager before InitializeMenu runs, because item
    /// links and every created item are registered through presetMenu.Manager.
    /// </summary>
    protected PopupMenu presetMenu;
    /// <summary>
    /// Selects which presets the load, delete, create and save-default actions work on;
    /// SetPresetType can change it after construction.
    /// </summary>
    protected PresetType presetType;
    protected IPresetDatabaseService presetService;

    protected BarButtonItem newItemButton;
    protected BarButtonItem saveItemButton;
    protected BarSubItem loadPresetsMenu;
    protected BarSubItem deletePresetsMenu;
    protected BarSubItem exportPresetsMenu;
    protected BarButtonItem createPresetButton;
    protected BarButtonItem exportTemplateButton;

    /// <summary>
    /// Column 0 is the format name, used in the item caption and as the item Name; column 1 is the
    /// SaveFileDialog filter. The row index becomes the export item's Tag and is what
    /// OnFileExported receives.
    /// </summary>
    protected string[,] exportFormats = new string[,]
    {
            { "Excel", "Excel Files (*.xlsx)|*.xlsx" },
            { "HTML", "HTML(*.html;*.htm)|*.html;*.htm" },
            { "MHT", "MHTML(*.mht)|*.mht" },
            { "PDF", "PDF Files(*.pdf) |*.pdf" },
            { "PNG", "PNG files(*.png)|*.png" },
            { "RTF", "RTF Files(*.rtf)|*.rtf" },
            { "Text", "Text Files (*.txt)|*.txt" },
            { "Word", "Word Documents(*.docx)|*.docx" },
            { "CSV", "CSV Files(*.csv)|*.csv" }
    };
    /// <summary>
    /// Incremented for each bar item this instance creates, including the items made on every
    /// popup, so ids keep growing and are not reused within one instance.
    /// </summary>
    protected int itemIdCounter;

    /// <summary>
    /// Receives the chosen path and the exportFormats row index of the clicked format, only after
    /// the user confirmed the save dialog.
    /// </summary>
    protected abstract void OnFileExported(string fileName, int tag);
    protected abstract void OnSaveItemClick(object sender, ItemClickEventArgs e);
    protected abstract void OnNewItemClick(object sender, ItemClickEventArgs e);
    /// <summary>
    /// Called with "DEFAULT_PRESET" by the save-default button, or with the name the user confirmed
    /// in the create dialog.
    /// </summary>
    protected abstract void OnPresetSaveRequested(string name, PresetType type);
    /// <summary>
    /// Called with a preset picked from the load submenu or found by ApplyDefaultPreset.
    /// </summary>
    protected abstract void OnPresetLoaded(IPreset preset);

    protected PresetMenuBase()
    {
        InitializeMenu();
    }

    protected PresetMenuBase(PopupMenu presetMenu, PresetType presetType, IPresetDatabaseService presetService)
    {
        // The fields are assigned before InitializeMenu because it reads presetMenu and
        // presetType.
        this.presetMenu = presetMenu;
        this.presetType = presetType;
        this.presetService = presetService;
        InitializeMenu();
    }

    private void InitializeMenu()
    {
        newItemButton = new BarButtonItem();
        saveItemButton = new BarButtonItem();
        loadPresetsMenu = new BarSubItem();
        deletePresetsMenu = new BarSubItem();
        exportPresetsMenu = new BarSubItem();
        createPresetButton = new BarButtonItem();
        exportTemplateButton = new BarButtonItem();

        // 
        // newItemButton
        // 
        newItemButton.Caption = StringResources.GetGePrint();
        // Ids are taken from the shared counter in creation order, so the seven fixed items get 0
        // to 6 and later items continue from 7.
        newItemButton.Id = itemIdCounter++;
        newItemButton.Name = "barButtonItem1";
        newItemButton.ItemClick += OnNewItemClick;
        // 
        // saveItemButton
        // 
        saveItemButton.Caption = StringResources.GetGePrintPreview();
        saveItemButton.Id = itemIdCounter++;
        saveItemButton.Name = "barButtonItem2";
        saveItemButton.ItemClick += OnSaveItemClick;
        // 
        // loadPresetsMenu
        // 
        loadPresetsMenu.Caption = StringResources.GetGeApplyTemplate();
        loadPresetsMenu.Id = itemIdCounter++;
        loadPresetsMenu.Name = "barSubItem1";
        // 
        // deletePresetsMenu
        // 
        deletePresetsMenu.Caption = StringResources.GetGeDeleteTemplate();
        deletePresetsMenu.Id = itemIdCounter++;
        deletePresetsMenu.Name = "barSubItemDeleteTemplate";
        // 
        // exportPresetsMenu
        // 
        exportPresetsMenu.Caption = StringResources.GetGeExportTo();
        exportPresetsMenu.Id = itemIdCounter++;
        exportPresetsMenu.Name = "barSubItemExport";
        // 
        // createPresetButton
        // 
        createPresetButton.Caption = StringResources.GetGeSaveAsNewTemplate();
        createPresetButton.Id = itemIdCounter++;
        createPresetButton.Name = "barButtonItem3";
        createPresetButton.ItemClick += OnCreatePresetClick;
        // 
        // exportTemplateButton
        // 
        exportTemplateButton.Caption = StringResources.GetGeSaveAsDefaultTemplate();
        exportTemplateButton.Id = itemIdCounter++;
        exportTemplateButton.Name = "barButtonItemExportTemplate";
        exportTemplateButton.ItemClick += OnSaveDefaultClick;
        // 
        // presetMenu
        // 
        presetMenu.LinksPersistInfo.AddRange(new LinkPersistInfo[] {
        new LinkPersistInfo(newItemButton, true),
        new LinkPersistInfo(saveItemButton),
        new LinkPersistInfo(loadPresetsMenu, true),
        new LinkPersistInfo(deletePresetsMenu),
        new LinkPersistInfo(createPresetButton),
        new LinkPersistInfo(exportTemplateButton),
        new LinkPersistInfo(exportPresetsMenu, true)});
        // Hooking BeforePopup means the preset lists are refreshed from the database each time the
        // menu opens.
        presetMenu.BeforePopup += PopupMenuPresets_BeforePopup;

        AddMenuFormats();
    }
    private void AddMenuFormats()
    {
        for (int i = 0; i < exportFormats.GetLength(0); i++)
        {
            string format = (string)exportFormats.GetValue(i, 0);
            // Reads presetType during construction, before SetPresetType can be called, so this
            // check sees only the default value; SetPresetType hides the entry for a type set later.
            if ((presetType == PresetType.Char) && (format == "CSV"))
                continue; //skip adding...
            BarButtonItem item = new BarButtonItem();
            item.Caption = format + " " + StringResources.GetGeDocument();
            item.Id = itemIdCounter++;
            item.Name = format;
            // Tag holds the row index, not the position in the submenu, so skipping a row keeps
            // item_ItemClick reading the matching format and filter.
            item.Tag = i;

            item.ItemClick += item_ItemClick;
            this.exportPresetsMenu.LinksPersistInfo.Add(new LinkPersistInfo(item));
            this.exportPresetsMenu.ItemLinks.Add(item);
            presetMenu.Manager.Items.Add(item);
        }
    }
    public void SetPresetType(PresetType presetType)
    {
        this.presetType = presetType;
        // Toggles visibility rather than removing the item, so switching types back and forth
        // needs no rebuild.
        foreach (BarItemLink link in exportPresetsMenu.ItemLinks)
        {
            if (link.Item.Name == "CSV")
                link.Item.Visibility = presetType == PresetType.Char ? BarItemVisibility.Never : BarItemVisibility.Always;
        }
    }

    private void ClearSubItems(BarSubItem menu)
    {
        // The items are captured before the links are cleared, because afterwards the submenu no
        // longer refers to them and they could not be removed from the manager and disposed.
        BarItem[] oldItems = menu.ItemLinks.Cast<BarItemLink>().Select(l => l.Item).ToArray();
        menu.ItemLinks.Clear();
        menu.LinksPersistInfo.Clear();
        foreach (BarItem old in oldItems)
        {
            presetMenu.Manager.Items.Remove(old);
            old.Dispose();
        }
    }

    private string Export(string ext, string filter)
    {
        SaveFileDialog dialog = new SaveFileDialog();

        // The default file name is the part of the product name after its last dot. For example
        // "Suite.App" gives index 6 and "App"; with no dot LastIndexOf returns -1, index is 0, and
        // the whole name stays.
        string fileName = Application.ProductName;
        int index = fileName.LastIndexOf(".") + 1;

        if (index > 0)
        {
            fileName = fileName.Substring(index, fileName.Length - index);
        }
        dialog.Title = "Export To " + ext;
        dialog.FileName = fileName;
        dialog.Filter = filter;
        if (dialog.ShowDialog() == DialogResult.OK)
            return dialog.FileName;
        // An empty string signals that the dialog was cancelled, and item_ItemClick checks for it.
        return "";
    }

    private void PopupMenuPresets_BeforePopup(object sender, CancelEventArgs e)
    {
        // The presets are read before the update block opens, so a failing service call leaves the
        // menu unchanged.
        IPreset[] presets = presetService.LoadByType(presetType).ToArray();

        // The manager and menu updates are begun and ended in reverse order, so the whole rebuild
        // is shown once when the menu appears.
        presetMenu.Manager.BeginUpdate();
        presetMenu.BeginUpdate();

        ClearSubItems(loadPresetsMenu);
        ClearSubItems(deletePresetsMenu);

        foreach (IPreset preset in presets)
        {
            BarButtonItem item = new BarButtonItem();
            // The stored default preset shows a localized caption, while Name keeps the raw preset
            // name.
            item.Caption = preset.Name == "DEFAULT_PRESET" ? StringResources.GetGeDefault() : preset.Name;
            item.Id = itemIdCounter++;
            item.Name = preset.Name;
            // Tag carries the preset ID, which the load and delete handlers unbox as long to fetch
            // the preset again.
            item.Tag = preset.ID;
            item.ItemClick += item_Load_ItemClick;
            this.loadPresetsMenu.LinksPersistInfo.Add(new LinkPersistInfo(item));
            this.loadPresetsMenu.ItemLinks.Add(item);
            presetMenu.Manager.Items.Add(item);

            // Each preset gets two separate items, because a bar item here is linked into only one
            // submenu with its own click handler.
            BarButtonItem itemDelete = new BarButtonItem();
            itemDelete.Caption = preset.Name == "DEFAULT_PRESET" ? StringResources.GetGeDefault() : preset.Name;
            itemDelete.Id = itemIdCounter++;
            itemDelete.Name = preset.Name;
            itemDelete.Tag = preset.ID;
            itemDelete.ItemClick += item_Delete_ItemClick;
            this.deletePresetsMenu.LinksPersistInfo.Add(new LinkPersistInfo(itemDelete));
            this.deletePresetsMenu.ItemLinks.Add(itemDelete);
            presetMenu.Manager.Items.Add(itemDelete);
        }

        presetMenu.EndUpdate();
        presetMenu.Manager.EndUpdate();
    }

    private void item_ItemClick(object sender, ItemClickEventArgs e)
    {
        BarButtonItem item = e.Item as BarButtonItem;
        if (item != null)
        {
            // Tag was set from the row index in AddMenuFormats, so the same index selects the
            // title text and the filter.
            int tag = (int)item.Tag;
            string FileName = Export(exportFormats.GetValue(tag, 0).ToString(), exportFormats.GetValue(tag, 1).ToString());
            if (FileName == string.Empty)
                return;
            OnFileExported(FileName, tag);
        }
    }

    protected virtual void OnSaveDefaultClick(object sender, ItemClickEventArgs e)
    {
        OnPresetSaveRequested("DEFAULT_PRESET", presetType);
    }

    protected virtual void OnCreatePresetClick(object sender, ItemClickEventArgs e)
    {
        // Finds the first free numbered name among presets of the current type. For example, with
        // the template text plus 1 and plus 2 already taken, the loop stops at 3.
        string newName = StringResources.GetGeTemplate();
        var presets = presetService.LoadByType(presetType).ToArray();

        int i = 1;
        newName = StringResources.GetGeTemplate() + i;
        while (presets.Where(x => x.Name == newName).Count() != 0)
        {
            i++;
            newName = StringResources.GetGeTemplate() + i;
        }

        // The dialog is disposed on leaving the block, whether or not the user confirms. Only OK
        // passes the possibly edited name on for saving.
        using (PresetDialog creator = new PresetDialog(presetService))
        {
            creator.SetName(newName);
            creator.SetPresetType(presetType);
            if (creator.ShowDialog() == DialogResult.OK)
            {
                this.OnPresetSaveRequested(creator.GetName(), presetType);
            }
        }
    }

    private void item_Load_ItemClick(object sender, ItemClickEventArgs e)
    {
        BarButtonItem item = e.Item as BarButtonItem;
        if (item != null)
        {
            // The preset is loaded again by ID rather than reused from the popup, so the subclass
            // gets the stored content as it is when the item is clicked.
            IPreset preset = presetService.Load((long)item.Tag);
            OnPresetLoaded(preset);
        }
    }

    private void item_Delete_ItemClick(object sender, ItemClickEventArgs e)
    {
        BarButtonItem item = e.Item as BarButtonItem;
        // The confirmation title uses item.Name, so the default preset appears under its raw name
        // here. The deleted entry stays in the submenus until the next popup rebuilds them.
        if (item != null && DevExpress.XtraEditors.XtraMessageBox.Show(AppState.MainForm, StringResources.GetCoAreYouSure(), StringResources.GetGeDeleteTemplate() + @" " + item.Name, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
        {
            IPreset preset = presetService.Load((long)item.Tag);
            presetService.Delete(preset);
        }
    }

    /// <summary>
    /// Serializes the layout and upserts it by type and name. When no preset matches, a new one is
    /// created, and a "DEFAULT_PRESET" is also marked predefined with a second update. When one or
    /// more match, only the first has its content replaced.
    /// </summary>
    protected void SavePresetLayout(string name, PresetType type, ISupportXtraSerializer supportXtraSerializer)
    {
        using (MemoryStream ms = new MemoryStream())
        {
            supportXtraSerializer.SaveLayoutToStream(ms);
            ms.Seek(0, SeekOrigin.Begin);

            IPreset[] presets = presetService.LoadByTypeAndName(type, name);

            if (presets.Length == 0)
            {
                IPreset res = presetService.Create(name, type, ms.ToArray());

                if (name == "DEFAULT_PRESET")
                {
                    res.Predefined = true;
                    presetService.Update(res);
                }
                return;
            }
            presets[0].Content = ms.ToArray();
            presetService.Update(presets[0]);
        }
    }

    /// <summary>
    /// Restores the layout from the preset's raw byte content. Those bytes must come from
    /// SaveLayoutToStream of a compatible control for the restore to succeed.
    /// </summary>
    protected void RestorePresetLayout(IPreset preset, ISupportXtraSerializer supportXtraSerializer)
    {
        using (var ms = new MemoryStream(preset.Content))
        {
            supportXtraSerializer.RestoreLayoutFromStream(ms);
        }
    }

    protected void ApplyDefaultPreset()
    {
        // Looks up by the current presetType, so the default is per type and should be called
        // after SetPresetType if the type changes.
        IPreset[] presets = presetService.LoadByTypeAndName(presetType, "DEFAULT_PRESET");

        // First would throw on an empty array, so it is reached only through this collection
        // check; with no stored default nothing is loaded.
        if (presets.IsNotNullORemptyCollection())
        {
            OnPresetLoaded(presets.First());
        }
    }

    protected void OpenExportedFile(string filePath)
    {
        if (DevExpress.XtraEditors.XtraMessageBox.Show(
            StringResources.GetGeDoYouWantOpenFile(),
            StringResources.GetGeExportTo(),
            MessageBoxButtons.YesNo,
            MessageBoxIcon.Question) == DialogResult.Yes)
        {
            try
            {
                // Starting the exported file with the "Open" verb hands it to whatever program is
                // registered for that file type.
                using (System.Diagnostics.Process proc = new System.Diagnostics.Process())
                {
                    proc.StartInfo.FileName = filePath;
                    proc.StartInfo.Verb = "Open";
                    proc.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Normal;
                    proc.Start();
                }
            }
            catch
            {
                // Any failure to start, for example no program registered for the extension, shows
                // this message instead of propagating the exception.
                DevExpress.XtraEditors.XtraMessageBox.Show(StringResources.GetGeCannotFindApplication(),
                    Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
