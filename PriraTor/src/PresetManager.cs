/*
 * Keeps an in-memory map of saved dock layouts, keyed by name and mirrored to the preset database
 * service. Load or Initialize fills the map from the service and must run before any lookup; until
 * then, every name except the default is unknown. Loading a layout applies either the embedded
 * default XML or the stored content to the dock manager. Saving captures the dock manager's
 * current XML and either updates the existing preset or creates a new one.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PriraTor.Database.Extensibility.Enums;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Framework.DbServices;

public sealed class PresetManager : ILayoutRepository
{
    private readonly IDockPanelManager _dockManager;

    private readonly IPresetDatabaseService _dock_layout_database_service;

    /// <summary>
    /// Name reserved for the embedded default layout; LoadDockLayout checks for it before looking
    /// in _presets.
    /// </summary>
    public string DefaultName = StringResources.GetGeDefault();

    private readonly Dictionary<string, IPreset> _presets = new Dictionary<string, IPreset>();

    public PresetManager(
        IDockPanelManager dockManager, 
        IPresetDatabaseService dock_layout_database_service)
    {
        _dockManager = dockManager;
        _dock_layout_database_service = dock_layout_database_service;
    }

    public void Load()
    {
        _presets.Clear();
        foreach (var preset in _dock_layout_database_service.LoadByType(PresetType.DockLayout))
        {
            // Indexer assignment means a later preset with the same name replaces an earlier one
            // instead of throwing.
            _presets[preset.Name] = preset;
        }
    }

    private void _LoadDefaultLayout()
    {
        using (var reader = new BinaryReader(GetType().Assembly.GetManifestResourceStream("PriraTor.Resources.DefaultDockLayout.xml")))
        {
            // The whole resource stream is read into one byte array. GetManifestResourceStream
            // returns null for a missing resource name, and that null makes the BinaryReader
            // constructor throw.
            _dockManager.LoadLayoutFromXml(reader.ReadBytes((int)reader.BaseStream.Length));
        } 
    }

    public void LoadDockLayout(string name)
    {
        // A name that is neither the default nor a stored preset is ignored, and the current
        // layout stays as it is.
        if (name == DefaultName) _LoadDefaultLayout();
        else if (_presets.TryGetValue(name, out var layout)) _dockManager.LoadLayoutFromXml(layout.Content);
    }

    public void SelectLayout(string name)
    {
        // An existing preset object is updated and passed to Update; a new name goes through
        // Create, and the returned preset is cached.
        if (_presets.ContainsKey(name))
        {
            _presets[name].Content = _dockManager.SaveLayoutToXml();
            _dock_layout_database_service.Update(_presets[name]);
        }
        else _presets[name] = _dock_layout_database_service.Create(name, PresetType.DockLayout, _dockManager.SaveLayoutToXml());
    }

    public void Initialize() => Load();

    public void LoadLayout(string name) => LoadDockLayout(name);

    public void SaveLayout(string name) => SelectLayout(name);

    public string GetCurrentLayout() => GetCurrentLayoutName();

    /// <summary>
    /// Takes the same path as SaveLayout, so the current dock layout is stored under this name.
    /// </summary>
    public void ApplyPreset(string name) => SelectLayout(name);

    public void DeleteLayout(string name)
    {
        if (_presets.TryGetValue(name, out var preset))
        {
            // The service delete runs first, so if it throws, the preset stays in the map.
            _dock_layout_database_service.Delete(preset);
            _presets.Remove(name);
        }
    }

    public List<string> GetLayoutNames(bool includeDefault = true)
    {
        var items = new List<string>();
        // The default name comes first, followed by the stored names in dictionary enumeration
        // order.
        if (includeDefault) items.Add(DefaultName);

        items.AddRange(_presets.Values.Select(p => p.Name));
        return items;
    }

    public string GetCurrentLayoutName()
    {
        // Returns the first unused name made of the resource text plus a counter that starts at 1.
        // If the suffixes 1 and 2 are taken, the loop stops at 3.
        var newName = StringResources.GetGeLayout();
        var value = 1;
        var nameToCheck = newName + value.ToString();

        while (_presets.ContainsKey(nameToCheck))
        {
            value++;
            nameToCheck = newName + value.ToString();
        }

        return nameToCheck;
    }
}
