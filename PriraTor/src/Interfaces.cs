/*
 * Declares small contracts implemented elsewhere: resetting, price feeds that publish per-account
 * updates, stop and target handlers for a chart, binding traded markets to grid views, a boolean
 * flag, activation, zoom and docking control.
 */
using System.Collections.Generic;
using System.Reactive.Subjects;
using DevExpress.XtraBars.Docking;
using DevExpress.XtraBars.Docking2010;
using DevExpress.XtraGrid.Views.Grid;
using StockChartXDevExpress;
using PriraTor.Common;
using PriraTor.Framework.ModelExtension;
using PriraTor.ServiceModel;

public interface IRefreshable
{
  void Reset();
}

public interface IPriceFeed
{
  /// <summary>
  /// Each update maps an account to values keyed by string; a subject lets callers both observe and
  /// push updates.
  /// </summary>
  ISubject<Dictionary<AccountExt, Dictionary<string, object>>> GetUpdates();
  void Reload();
  void Apply(PanelSelection selection);
  void Flush();
}

public interface IStopTargetProvider
{
  void Select(InstrumentExt instrument);
  StockChartXtraUserControl.StopTargetHandler CreateStopHandler(PositionDirection direction, decimal entryPrice, decimal price);
  StockChartXtraUserControl.StopTargetHandler CreateTargetHandler(PositionDirection direction, decimal entryPrice, decimal price);
  void Close();
}

/// <summary>
/// Values are explicit, so code storing or comparing them as integers gets Put as 0, Call as 1 and
/// Underlying as 2.
/// </summary>
public enum OptionKind
{
  Put = 0,
  Call = 1,
  Underlying = 2,
}

public interface IMarketViewBinder
{
  void ApplyMarketView(TradedMarkets markets, GridView[] views);
}

public interface IFlagToggle
{
  bool GetFlag();
  void SetFlag(bool value);
}

internal interface IActivatable
{
  void Activate();
}

internal interface ISourceProvider
{
  PanelSelection CreateSource();
}

public interface IOverwritable<T>
{
  void Overwrite(T value);
}

internal delegate void ValueChangedHandler(object sender, PropertyAccessArgs e);

internal interface IZoomable
{
  float Zoom { get; set; }
}

public interface IDockHost : IDockableContent
{
  void ArrangeDocking(DockManager dockManager, DocumentManager documentManager, DevExpress.XtraBars.Docking2010.Views.BaseView view);
  bool IsDocked();
  void Undock();
  void Dock();
}
