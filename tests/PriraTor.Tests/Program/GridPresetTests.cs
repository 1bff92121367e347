// The grid presets job (the grid menu's presets, named in PresetDialog): a layout saved under a name is stored as a
// preset of the grid's type, a second save of that name overwrites it, and loading the preset gives the layout back.
using System.Reflection;
using Autofac;
using DevExpress.XtraBars;
using DevExpress.XtraGrid.Views.Grid;
using PriraTor.Database.Extensibility.Enums;
using PriraTor.DockSuite;
using PriraTor.Framework.DbServices;
using PriraTor.Tests.Framework;
using Xunit;

namespace PriraTor.Tests.Program
{
    public class GridPresetTests : IClassFixture<JournalFixture>
    {
        private readonly Autofac.IContainer _c;

        public GridPresetTests(JournalFixture journal)
        {
            _c = journal.Container;
        }

        private static void Call(PresetGridController controller, string method, params object[] args)
        {
            typeof(PresetGridController).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(controller, args);
        }

        [Fact]
        public void ASavedLayoutIsOverwrittenByNameAndRestoredOnLoad()
        {
            var presets = _c.Resolve<IPresetDatabaseService>();
            var grid = new GridView();
            var column = grid.Columns.AddField("Ticker");
            var controller = new PresetGridController(presets, grid, new PopupMenu { Manager = new BarManager() }, PresetType.Trades);

            column.Width = 150;
            Call(controller, "OnPresetSaveRequested", "Mine", PresetType.Trades);
            column.Width = 220;
            Call(controller, "OnPresetSaveRequested", "Mine", PresetType.Trades);
            column.Width = 40;
            var preset = Assert.Single(presets.LoadByTypeAndName(PresetType.Trades, "Mine"));
            Assert.Empty(presets.LoadByTypeAndName(PresetType.Positions, "Mine"));
            Call(controller, "OnPresetLoaded", preset);

            Assert.Equal(220, column.Width);
        }
    }
}
