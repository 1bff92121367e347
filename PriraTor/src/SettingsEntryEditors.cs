using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraVerticalGrid;
using PriraTor.Common.Settings;
using PriraTor.Configuration.AppSettings;
using PriraTor.ServiceModel;

/// <summary>
/// Settings page that shows the public properties of the bound entry in a property grid and writes edits straight into it.
/// </summary>
public class EntryPropertyGridEditor : XtraUserControl, ISettingsEntryBindable
{
    private readonly PropertyGridControl propertyGrid = new PropertyGridControl { Dock = DockStyle.Fill };
    private ISettingsEntry entry;

    public EntryPropertyGridEditor()
    {
        Controls.Add(propertyGrid);
    }

    public ISettingsEntry Entry
    {
        get { return entry; }
        set
        {
            entry = value;
            propertyGrid.SelectedObject = GetEditedObject(value);
        }
    }

    protected virtual object GetEditedObject(ISettingsEntry value)
    {
        return value;
    }
}

public sealed class BackupSettingsEditor : EntryPropertyGridEditor { }

/// <summary>
/// Edits the display flags of the ChartCommonSettings that owns the Chart1Settings entry.
/// </summary>
public sealed class Chart1SettingsEditor : EntryPropertyGridEditor
{
    protected override object GetEditedObject(ISettingsEntry value)
    {
        return ((Chart1Settings)value).Owner;
    }
}

public sealed class GeneralSettingsEditor : EntryPropertyGridEditor { }

public sealed class ProfitInNonBaseCurrencySettingsEditor : EntryPropertyGridEditor { }

public sealed class GridColumnFormatEditor : EntryPropertyGridEditor { }

public sealed class IntradaySettingsEditor : EntryPropertyGridEditor { }

public sealed class LookAndFeelSettingsEditor : EntryPropertyGridEditor { }

public sealed class StockChartSettingsEditor : EntryPropertyGridEditor { }

public sealed class SystemTraySettingsControl : EntryPropertyGridEditor { }

public sealed class TaxSettingsEditor : EntryPropertyGridEditor { }
