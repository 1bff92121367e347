/*
 * Connects a DevExpress pivot grid to the preset menu supplied by PresetMenuBase. Right-clicks on
 * cells, values or empty space open that menu, and the base class's menu actions are routed to
 * printing, print preview, saving and restoring layouts, and exporting this grid to a file. The
 * constructor subscribes to the grid's events and then applies the default preset, so the grid
 * must already exist when the extension is created. Exports go through SaveGrid, which picks the
 * DevExpress export call from an extension string taken from the base class's format table.
 */
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using PriraTor.Database.Extensibility.Enums;
using PriraTor.Database.Extensibility.Model;
using PriraTor.DomainModel;
using PriraTor.Framework.DbServices;
using PriraTor.ServiceModel;

public sealed class PivotGridExtension : PresetMenuBase
{
    private readonly DevExpress.XtraPivotGrid.PivotGridControl _pivotGridControl;

    public PivotGridExtension(IPresetDatabaseService presetDatabaseService, DevExpress.XtraPivotGrid.PivotGridControl pivotGridControl, PopupMenu popupMenu, PresetType presetType) :
        base(popupMenu, presetType, presetDatabaseService)
    {
        _pivotGridControl = pivotGridControl;

        _pivotGridControl.PopupMenuShowing += PivotGridControlOnPopupMenuShowing;
        _pivotGridControl.MouseUp += PivotGridControlOnMouseUp;

        // Runs last, after the grid field is set and the handlers are attached, so the default
        // preset is applied to this grid.
        ApplyDefaultPreset();
    }

    private void PivotGridControlOnMouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
    {
        // Only the right button opens the preset menu; other buttons pass through untouched.
        if (e.Button == System.Windows.Forms.MouseButtons.Right)
        {
            _pivotGridControl.PointToClient(e.Location);
            var hitInfo = _pivotGridControl.CalcHitInfo(e.Location);
            // The preset menu opens for data cells, field values and empty space; a click on any
            // other hit area does not open it.
            if (hitInfo.HitTest == DevExpress.XtraPivotGrid.PivotGridHitTest.Cell ||
                hitInfo.HitTest == DevExpress.XtraPivotGrid.PivotGridHitTest.None ||
                hitInfo.HitTest == DevExpress.XtraPivotGrid.PivotGridHitTest.Value)
            {
                // e.Location is in grid client coordinates, so it is converted to screen
                // coordinates before being passed to ShowPopup.
                presetMenu.ShowPopup(_pivotGridControl.PointToScreen(e.Location));
            }
        }
    }

    private void PivotGridControlOnPopupMenuShowing(object sender, DevExpress.XtraPivotGrid.PopupMenuShowingEventArgs e)
    {
        var grid = sender as DevExpress.XtraPivotGrid.PivotGridControl;
        if (grid != null)
        {
            var hitInfo = grid.CalcHitInfo(e.Point);
            var hittest = hitInfo.HitTest;
        }
    }

    #region Base methods overrides

    /// <summary>
    /// For this grid the base menu's new-item action prints the grid.
    /// </summary>
    protected override void OnNewItemClick(object sender, ItemClickEventArgs e)
    {
        _pivotGridControl.Print();
    }

    /// <summary>
    /// The save-item action opens the print preview; layout saving goes through
    /// OnPresetSaveRequested instead.
    /// </summary>
    protected override void OnSaveItemClick(object sender, ItemClickEventArgs e)
    {
        _pivotGridControl.ShowPrintPreview();
    }

    protected override void OnPresetSaveRequested(string fileName, PresetType filter_preset_type)
    {
        SavePresetLayout(fileName, filter_preset_type, _pivotGridControl);
    }


    protected override void OnCreatePresetClick(object sender, ItemClickEventArgs e)
    {
        base.OnCreatePresetClick(sender, e);
    }

    protected override void OnFileExported(string newName, int i)
    {
        // Row i of the base class's exportFormats table holds the extension string in column 2,
        // and SaveGrid matches that string to an export call; the file is opened after the export
        // returns.
        SaveGrid(newName, exportFormats.GetValue(i, 2).ToString(), _pivotGridControl);
        OpenExportedFile(newName);
    }

    protected override void OnPresetLoaded(IPreset preset)
    {
        RestorePresetLayout(preset, _pivotGridControl);
    }

    void SaveGrid(string fileName, string extension, DevExpress.XtraPivotGrid.PivotGridControl pivotGridControl)
    {
        // Both spreadsheet exports use TextExportMode.Text, so cells are written as their
        // displayed text rather than as typed values.
        var xlsExportOptions = new DevExpress.XtraPrinting.XlsExportOptions { TextExportMode = DevExpress.XtraPrinting.TextExportMode.Text };
        var xlsxExportOptions = new DevExpress.XtraPrinting.XlsxExportOptions { TextExportMode = DevExpress.XtraPrinting.TextExportMode.Text };

        // The current cursor is kept so that it can be put back once the export call returns.
        var cache = System.Windows.Forms.Cursor.Current;
        System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

        // Matching is exact and case-sensitive, so "pdf" exports but "PDF" matches no branch; at
        // most one branch runs because the strings all differ.
        if (extension == "rtf")
        {
            pivotGridControl.ExportToRtf(fileName);
        }
        if (extension == "pdf")
        {
            pivotGridControl.ExportToPdf(fileName);
        }
        if (extension == "mht")
        {
            pivotGridControl.ExportToMht(fileName);
        }
        if (extension == "htm")
        {
            pivotGridControl.ExportToHtml(fileName);
        }
        if (extension == "txt")
        {
            pivotGridControl.ExportToText(fileName);
        }
        if (extension == "xls")
        {
            pivotGridControl.ExportToXls(fileName, xlsExportOptions);
        }
        if (extension == "xlsx")
        {
            pivotGridControl.ExportToXlsx(fileName, xlsxExportOptions);
        }

        System.Windows.Forms.Cursor.Current = cache;
    }

    #endregion
}
