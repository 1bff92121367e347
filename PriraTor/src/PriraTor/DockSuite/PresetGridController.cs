using System.Collections.Generic;
using System.Linq;
using DevExpress.XtraBars;
using DevExpress.XtraGrid.Views.Grid;
using PriraTor.Database.Extensibility.Enums;
using PriraTor.Database.Extensibility.Model;
using PriraTor.Framework.DbServices;

namespace PriraTor.DockSuite
{
    /// <summary>
    /// Grid form of the preset menu (as PivotGridExtension is for the pivot grid): the grid's
    /// popup menu gets print, preview, export and layout-preset items. A preset stores the layout
    /// of the grid and, under the same name, the layouts of its detail views.
    /// </summary>
    public sealed class PresetGridController : PresetMenuBase
    {
        private readonly GridView _GridView;
        private readonly Dictionary<PresetType, GridView> _DetailViews;

        public PresetGridController(IPresetDatabaseService presetDatabaseService, GridView gridView, PopupMenu popupMenu, PresetType presetType,
            Dictionary<PresetType, GridView> detailViews = null)
            : base(popupMenu, presetType, presetDatabaseService)
        {
            _GridView = gridView;
            _DetailViews = detailViews ?? new Dictionary<PresetType, GridView>();
            _GridView.PopupMenuShowing += GridView_PopupMenuShowing;
            ApplyDefaultPreset();
        }

        /// <summary>
        /// Switches to the presets of another type (a view sharing the grid of its base class) and
        /// applies that type's default layout.
        /// </summary>
        public void LoadLayout(PresetType type)
        {
            SetPresetType(type);
            ApplyDefaultPreset();
        }

        public void DetachPopupHandler()
        {
            _GridView.PopupMenuShowing -= GridView_PopupMenuShowing;
        }

        private void GridView_PopupMenuShowing(object sender, PopupMenuShowingEventArgs e)
        {
            presetMenu.ShowPopup(_GridView.GridControl.PointToScreen(e.Point));
        }

        protected override void OnNewItemClick(object sender, ItemClickEventArgs e)
        {
            _GridView.GridControl.Print();
        }

        protected override void OnSaveItemClick(object sender, ItemClickEventArgs e)
        {
            _GridView.GridControl.ShowPrintPreview();
        }

        protected override void OnPresetSaveRequested(string name, PresetType type)
        {
            SavePresetLayout(name, type, _GridView);
            foreach (var detail in _DetailViews)
                SavePresetLayout(name, detail.Key, detail.Value);
        }

        protected override void OnPresetLoaded(IPreset preset)
        {
            RestorePresetLayout(preset, _GridView);
            foreach (var detail in _DetailViews)
            {
                var detailPreset = presetService.LoadByTypeAndName(detail.Key, preset.Name).FirstOrDefault();
                if (detailPreset != null)
                    RestorePresetLayout(detailPreset, detail.Value);
            }
        }

        /// <summary>
        /// The tag is the row of exportFormats the user picked.
        /// </summary>
        protected override void OnFileExported(string fileName, int tag)
        {
            switch ((string)exportFormats.GetValue(tag, 0))
            {
                case "Excel": _GridView.ExportToXlsx(fileName); break;
                case "HTML": _GridView.ExportToHtml(fileName); break;
                case "MHT": _GridView.GridControl.ExportToMht(fileName); break;
                case "PDF": _GridView.ExportToPdf(fileName); break;
                case "RTF": _GridView.ExportToRtf(fileName); break;
                case "Text": _GridView.ExportToText(fileName); break;
                case "CSV": _GridView.ExportToCsv(fileName); break;
                default: return;
            }
            OpenExportedFile(fileName);
        }
    }
}
