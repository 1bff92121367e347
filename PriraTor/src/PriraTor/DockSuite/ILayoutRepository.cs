/*
 * Declares the interfaces, enums and one delegate that the docking, layout, charting and filtering
 * parts of the program code against, with no implementations here. Some types sit in the global
 * namespace and others in PriraTor sub-namespaces. IDockPanelManager and IDocumentLayoutHost both
 * extend IDockLayoutState, so each carries the byte-array layout save and restore members and the
 * panel registry. IFlaggedList extends IFlaggable, pairing a boolean flag with an item list and a
 * separate change marker. Layout persistence is reached through ILayoutRepository by name and
 * through the byte-array methods by content.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using DevExpress.XtraBars.Docking;
using static StockChartXDevExpress.StockChartXtraUserControl;
using PriraTor.Common;
using PriraTor.Framework.ModelExtension;
using PriraTor.Framework.ServiceModel;

/// <summary>
/// MaintainLayoutsForm depends only on GetLayoutNames and DeleteLayout from this contract: it lists
/// names first, then deletes each one the user checked.
/// </summary>
public interface ILayoutRepository
{
    void SaveLayout(string name);
    void DeleteLayout(string name);
    /// <summary>
    /// The includeDefault switch lets a caller leave out the default layout; the maintenance form
    /// passes false so only deletable names appear.
    /// </summary>
    List<string> GetLayoutNames(bool includeDefault);
    string GetCurrentLayoutName();
    void Initialize();
    void SelectLayout(string name);
    void LoadLayout(string name);
    string GetCurrentLayout();
    void ApplyPreset(string name);
}

public interface IDockablePanel
{
    string TabText { get; }
    DevExpress.XtraBars.Docking.DockVisibility Visibility { get; }
    void Close();
    void FiltersChanged();
    void ClearTemporaryValues();
    void CleanUp();
}

namespace PriraTor.DockSuite
{
    internal interface IFilterChangeProvider
    {
        void OnFilterChanged();
    }
}

namespace PriraTor.DockSuite.Charts
{
    public interface IChartSettingsProvider
    {
        void ShowSettingsPanel();
        void HideSettingsPanel();
    }
}

namespace PriraTor.DockSuite.Charts.ChartSettings
{
    /// <summary>
    /// The TypeConverter attribute routes conversions of these values to and from text through
    /// EnumDescriptionConverter, for example in property grids and other designer-style editors.
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionConverter))]
    public enum TreeState
    {
        /// <summary>
        /// None is value 0, so a TreeState field that was never assigned reads as None.
        /// </summary>
        None,
        Default,
        SpecificSettings
    }
}

internal interface IApplicable
{
    void Apply();
}

namespace PriraTor.DockSuite.Charts.Controls
{
    public enum AxisType
    {
        Qualitative,
        Percent,
        Price,
        DateTime,
        Number,
        Pips,
        /// <summary>
        /// Pip is an alias with the same value as Pips, so a switch cannot have separate cases for
        /// both, and ToString of that value yields just one of the two names.
        /// </summary>
        Pip = Pips
    }
}

public interface IStopTargetProvider
{
    void SetInstrument(InstrumentExt instrument);
    StopTargetHandler CreateStopTarget(PositionDirection direction, decimal price, decimal quantity);
    StopTargetHandler CreateTargetHandler(PositionDirection direction, decimal price, decimal quantity);
    void ClearHandlers();
}

/// <summary>
/// GetRegisteredPanels is also declared on IDockLayoutState with the same signature, so a single
/// implementation satisfies both interfaces.
/// </summary>
public interface IDockPanelManager : IDockLayoutState
{
    DockPanelHost GetPanelHost(Image image);
    void ResetPanels();
    PriraTor.DockPanels.PriraTorBaseDockPanel FindPanel(DockPanel panel);
    void HideAll();
    /// <summary>
    /// Takes the DevExpress dock and document managers, the tabbed view, the form's control
    /// collection, the account data source and the Autofac container in one call.
    /// </summary>
    void Initialize(DevExpress.XtraBars.Docking.DockManager dockManager, DevExpress.XtraBars.Docking2010.DocumentManager documentManager, DevExpress.XtraBars.Docking2010.Views.Tabbed.TabbedView tabbedView, System.Windows.Forms.Form.ControlCollection controls, IAccountDataSource accountDataSource, Autofac.IContainer container);
    void ClosePanel(PriraTor.DockPanels.PriraTorBaseDockPanel panel);
    /// <summary>
    /// The generic add and show methods constrain T to a dock user control or sub-dock content
    /// type, so the panel content type is fixed at compile time.
    /// </summary>
    PriraTor.DockPanels.PriraTorBaseDockPanel AddDocumentPanel<T>(Image image) where T: PriraTor.DockPanels.PriraTorDockBaseUserControl;
    PriraTor.DockPanels.PriraTorBaseDockPanel AddDockPanel<T>(Image image) where T: PriraTor.DockPanels.PriraTorDockBaseUserControl;
    PriraTor.DockPanels.PriraTorBaseDockPanel GetActivePanel();
    void SetActivePanel(PriraTor.DockPanels.PriraTorBaseDockPanel panel);
    void AddSubDockContent<T>(Image image) where T : PriraTor.DockSuite.PriraTorSubDockContentBase;
    void ShowDockContent<T>(Image image) where T : PriraTor.DockPanels.PriraTorDockBaseUserControl;
    void ShowDocumentDockContent<T>(Image image) where T : PriraTor.DockPanels.PriraTorDockBaseUserControl;
    void ShowChartDockContent<T>(Image image) where T : PriraTor.DockSuite.PriraTorSubDockContentBase;
    void ShowNewChartContainer(Image image);
    void CloseAllDocuments();
    PriraTor.DockPanels.PriraTorBaseDockPanel GetActiveDocument();
    PriraTor.DockPanels.PriraTorBaseDockPanel[] GetRegisteredPanels();
    /// <summary>
    /// SaveLayoutToXml and LoadLayoutFromXml exchange the layout as raw bytes rather than a string
    /// or a file path.
    /// </summary>
    byte[] SaveLayoutToXml();
    void LoadLayoutFromXml(byte[] data);
    void ShowAll();
}

namespace PriraTor.DockSuite.Charts.Providers
{
    public interface ISubPanelDataProvider
    {
        /// <summary>
        /// Unlike FilterPositions, this overload filters a caller-supplied sequence and skips the
        /// date criterion.
        /// </summary>
        System.Collections.Generic.IEnumerable<PriraTor.Framework.ModelExtension.PositionExt> FilterPositionsExceptDate(System.Collections.Generic.IEnumerable<PriraTor.Framework.ModelExtension.PositionExt> positions);
        System.Collections.Generic.IEnumerable<PriraTor.Framework.ModelExtension.PositionExt> FilterPositions();
        System.Collections.Generic.IEnumerable<PriraTor.Framework.ModelExtension.TradeExt> FilterTrades(System.Collections.Generic.IEnumerable<PriraTor.Framework.ModelExtension.TradeExt> trades);
        System.Collections.Generic.IEnumerable<PriraTor.Database.Extensibility.Model.IEquity> FilterEquities();
        System.Collections.Generic.IEnumerable<PriraTor.Database.Extensibility.Extensions.CashTransactionExt> FilterCashTransactions();
        /// <summary>
        /// The overload with no arguments and this one with includeInitial differ in whether
        /// initial cash transactions may be included.
        /// </summary>
        System.Collections.Generic.IEnumerable<PriraTor.Database.Extensibility.Extensions.CashTransactionExt> FilterCashTransactions(bool includeInitial);
        System.Collections.Generic.IEnumerable<PriraTor.Framework.ModelExtension.PositionExt> FilterPositionAllOpens(System.Collections.Generic.IEnumerable<PriraTor.Framework.ModelExtension.PositionExt> positions);

        DateTime StartDate { get; }
        DateTime EndDate { get; }
        bool IsAllDateSelected { get; }
        AccountExt VirtualAccount { get; }
        void StartProgress();
        void EndProgress();

        void ClearCache();

        IPositionCalculationService PositionCalculationService { get; }
    }
}

namespace PriraTor.ServiceModel
{
    /// <summary>
    /// Each member is a distinct power of two so markets combine bitwise; for example, Stocks |
    /// Options is 5, and all eight members together are 255. No member has the value 0.
    /// </summary>
    [Flags]
    public enum TradedMarkets
    {
        Stocks = 1,
        Futures = 2,
        Options = 4,
        MultiCurrency = 8,
        Forex = 16,
        FuturesOptions = 32,
        Warrant = 64,
        CFD = 128
    }
}

namespace PriraTor.ServicesAndTools
{
    public enum PivotLayout
    {
        Default,
        InstrumentPerformance,
        SpreadType
    }
}

internal interface IZoomable
{
    float Zoom { get; set; }
}

namespace PriraTor.Configuration.AppSettings
{
    public interface IPriceFormatSettings
    {
        Int32 Precision { get; }
        Boolean FixedFraction { get; }
        Int32 FractionDigits { get; }
    }
}

public interface IRecalculable
{
    void Recalculate();
}

internal interface ILayoutSourceProvider
{
    AccountValueHolder GetLayoutSource();
}

public interface IPivotLayoutExporter
{
    System.IO.MemoryStream ExportLayout(PriraTor.ServicesAndTools.PivotLayout layout);
    PriraTor.ServicesAndTools.PivotLayout[] GetLayouts();
}

public interface IAccountDataSource
{
    void Reset();
    /// <summary>
    /// The Rx subject both publishes and receives snapshots that map each account to a
    /// name-to-value dictionary.
    /// </summary>
    System.Reactive.Subjects.ISubject<Dictionary<AccountExt, Dictionary<string, object>>> GetAccountSubject();
    void Initialize();
    void SetValueHolder(AccountValueHolder valueHolder);
}

public interface IDocumentLayoutHost : IDockLayoutState
{
    bool IsActive();
    void Activate();
    void Deactivate();
    void Initialize(DevExpress.XtraBars.Docking.DockManager dockManager, DevExpress.XtraBars.Docking2010.DocumentManager documentManager, DevExpress.XtraBars.Docking2010.Views.BaseView view);
}

public interface ILayoutLoadGuard
{
    bool IgnoreLayoutLoad { get; set; }
}

public interface IOverwritable<T>
{
    void Overwrite(T source);
}

/// <summary>
/// RestoreLayout returns bool while LoadPanelsFromXml returns nothing; both take the byte array
/// that SaveLayout produces.
/// </summary>
public interface IDockLayoutState {
    bool RestoreLayout(byte[] data);
    void LoadPanelsFromXml(byte[] data);
    byte[] SaveLayout();
    /// <summary>
    /// The add and remove methods form a pair, so a subscriber detaches by passing the same handler
    /// instance it attached.
    /// </summary>
    void AddPanelSelectionChanged(System.EventHandler<EventArgs> handler);
    void RemovePanelSelectionChanged(System.EventHandler<EventArgs> handler);
    void RegisterPanel(PriraTor.DockPanels.PriraTorBaseDockPanel panel);
    PriraTor.DockPanels.PriraTorBaseDockPanel[] GetRegisteredPanels();
}

public interface IMarketGridBinder
{
    /// <summary>
    /// Binds a set of grid views against the market combination given as a TradedMarkets flag
    /// value.
    /// </summary>
    void BindMarketGrids(
        PriraTor.ServiceModel.TradedMarkets tradedMarkets,
        DevExpress.XtraGrid.Views.Grid.GridView[] gridViews);
}

public interface IFlaggable
{
    bool GetFlag();
    void SetFlag(bool value);
}

/// <summary>
/// HasChanges and MarkChanged track changes separately from the GetFlag and SetFlag value inherited
/// from IFlaggable.
/// </summary>
public interface IFlaggedList<T0> : IFlaggable
{
    List<T0> GetItems();

    bool HasChanges();

    void MarkChanged(bool changed);
}

/// <summary>
/// Its second parameter is an ISettingsValue rather than an EventArgs-derived type.
/// </summary>
internal delegate void PanelEventHandler(object sender, ISettingsValue e);

public enum OptionKind
{
    Put,
    Call,
    Underlying
}
