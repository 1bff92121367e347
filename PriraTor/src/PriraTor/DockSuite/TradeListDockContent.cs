/*
 * Shows trades from the trade store, narrowed by the inherited filter bar, in an editable grid
 * whose instrument and account columns are lookups. A right-click menu on rows can duplicate,
 * hide, tag, untag and delete trades, open the instrument list, and fetch a currency rate. UIShown
 * loads instruments, accounts and then trades, and update-service events call the same reload
 * methods again later. Edits already applied to a row raise TradesChanged inside
 * _InInternalRefresh, so other listeners refresh but this grid keeps its rows. Slow work such as
 * repartitioning positions, rate lookups and deletes runs on Task.Factory threads before
 * TradesChanged is raised. Handlers subscribed in the constructor are removed again in CleanUp,
 * and grid layout and tag popup size round-trip through SaveState and InitState.
 */
using DevExpress.Export;
using DevExpress.Printing;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using PriraTor.Common;
using PriraTor.Common.Feedback;
using PriraTor.Common.License;
using PriraTor.Common.Services;
using PriraTor.Configuration.AppSettings;
using PriraTor.Database.Extensibility.Enums;
using PriraTor.Database.Extensibility.Services;
using PriraTor.DockPanels;
using PriraTor.Framework.ModelExtension;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.PositionAssignment;
using PriraTor.Framework.ServiceModel;
using PriraTor.ServiceModel;
using PriraTor.Utils;
using PriraTor.View;

namespace PriraTor.DockSuite
{
    /// <summary>
    /// Derives from FilterBarBaseDockContent. The base supplies FilterTrades, the filter bar items,
    /// progressPanel1 and the update, settings, trade and account services, none of which are
    /// declared in this class.
    /// </summary>
    public class TradeListDockContent : FilterBarBaseDockContent
    {
        /// <summary>
        /// Fills the tag picker from the current tag store each time it opens, so tags created
        /// elsewhere appear, then pre-selects the focused trade's tags.
        /// </summary>
        private void repositoryItemTagEdit_Popup(object sender, EventArgs e)
        {
            // The as cast yields null for any focused row object that is not a TradeView, and the
            // popup is then left as it was.
            var trade = gridViewTrades.GetRow(gridViewTrades.FocusedRowHandle) as TradeView;
            if (trade != null)
            {
                // Tag entities are reduced to their names, and the full list is set before the
                // selection so the selection applies to the list just loaded.
                tagsSelectorControl1.SetAllTags(_TagDatabaseService.GetAll().Select(p => p.Name).ToArray());
                tagsSelectorControl1.SetSelectedTags(trade.TagsAsArray);
            }
        }

        /// <summary>
        /// While set, UpdateTrades skips rebuilding the binding list. Edits already applied to the
        /// TradeView in place (notes, tags, hidden flag) raise TradesChanged inside this scope so
        /// other listeners refresh while this grid keeps its rows, focus and scroll position.
        /// </summary>
        private readonly Scope<bool> _InInternalRefresh = new Scope<bool>();
        /// <summary>
        /// Set while the menu's Hidden check mark is synced to the focused trade, so
        /// barCheckItemHidden_CheckedChanged does not treat that sync as a user toggle and flip the
        /// trade.
        /// </summary>
        private readonly Scope<bool> _InChechChanged = new Scope<bool>();


        /// <summary>
        /// Writes the notes back only when the text actually changed, so closing the popup without
        /// editing raises no change event.
        /// </summary>
        private void repositoryItemNotesEdit_CloseUp(object sender, CloseUpEventArgs e)
        {
            var trade = gridViewTrades.GetRow(gridViewTrades.FocusedRowHandle) as TradeView;
            // Strings are compared by value, so reopening and closing with identical text writes
            // nothing and raises nothing.
            if (trade != null && trade.Notes != textBoxPopupNotes.Text)
            {
                trade.Notes = textBoxPopupNotes.Text;
                // The scope is disposed when the using block ends, after RaiseTradesChanged has
                // returned.
                using (_InInternalRefresh.CreateNewScope(true))
                {
                    _UpdateService.RaiseTradesChanged();
                }
            }
        }

        /// <summary>
        /// Loads the focused trade's notes into the shared popup text box; the same box serves
        /// every row.
        /// </summary>
        private void repositoryItemNotesEdit_Popup(object sender, EventArgs e)
        {
            var trade = gridViewTrades.GetRow(gridViewTrades.FocusedRowHandle) as TradeView;
            if (trade != null)
            {
                textBoxPopupNotes.Text = trade.Notes;
            }
        }

        /// <summary>
        /// The Delete key goes through the same confirmation and repartition path as the menu
        /// command.
        /// </summary>
        private void gridViewTrades_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                // The sender here is gridViewTrades, because KeyDown is wired on the view, and
                // DeleteTrades needs a GridView sender.
                DeleteTrades(sender);
            }
        }
        /// <summary>
        /// Row-specific menu items are shown only when the right-click lands on a row; on headers,
        /// footer or empty space they are all hidden.
        /// </summary>
        private void gridViewTrades_PopupMenuShowing(object sender, PopupMenuShowingEventArgs e)
        {
            // A sender that is not a GridView leaves the menu items as they were on the last
            // opening.
            var gridView = sender as GridView;
            if (gridView != null)
            {
                // CalcHitInfo turns the click point into hit information; InRow is false for
                // headers, the footer and empty grid space.
                if (gridView.CalcHitInfo(e.Point).InRow)
                {
                    // These five items are always shown for a row, and the conversion-rate item is
                    // decided separately below.
                    barButtonItemGoToInstruments.Visibility = BarItemVisibility.Always;
                    barButtonItemCreateTrade.Visibility = BarItemVisibility.Always;
                    barButtonItemDeleteTrades.Visibility = BarItemVisibility.Always;
                    barCheckItemHidden.Visibility = BarItemVisibility.Always;
                    barSubItemSetTag.Visibility = BarItemVisibility.Always;

                    var trade = gridViewTrades.GetRow(gridViewTrades.FocusedRowHandle) as TradeView;
                    // Converting only makes sense when the trade's currency differs from the
                    // master account's base currency. A null trade, such as the new-item row, also
                    // hides the item.
                    if (trade != null && trade.ISOCurrencySymbol != _AccountDatabaseService.MasterAccount().BaseCurrency)
                    {
                        // MasterAccount() is queried every time the menu opens, so a changed base
                        // currency takes effect at the next right-click.
                        barButtonItemUpdateConversionRate.Visibility = BarItemVisibility.Always;
                    }
                    else
                    {
                        barButtonItemUpdateConversionRate.Visibility = BarItemVisibility.Never;
                    }

                    if (trade != null)
                    {
                        // The check mark is set programmatically here; the scope keeps
                        // CheckedChanged from toggling the trade.
                        using (_InChechChanged.CreateNewScope(true))
                        {
                            barCheckItemHidden.Checked = trade.Hidden;
                        }
                    }
                }
                else
                {
                    barButtonItemGoToInstruments.Visibility = BarItemVisibility.Never;
                    barButtonItemCreateTrade.Visibility = BarItemVisibility.Never;
                    barButtonItemUpdateConversionRate.Visibility = BarItemVisibility.Never;
                    barCheckItemHidden.Visibility = BarItemVisibility.Never;
                    barButtonItemDeleteTrades.Visibility = BarItemVisibility.Never;
                    barSubItemSetTag.Visibility = BarItemVisibility.Never;
                }
            }
        }
        /// <summary>
        /// Opens the instrument list at the focused trade's instrument, and does nothing on
        /// negative handles such as the new-item row.
        /// </summary>
        private void barButtonItemGoToInstruments_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (gridViewTrades.FocusedRowHandle >= 0)
            {
                var trade = gridViewTrades.GetRow(gridViewTrades.FocusedRowHandle) as TradeView;
                if (trade != null)
                {
                    // GetTrade returns the trade entity behind the view row, whose Instrument is
                    // handed to the instrument list.
                    AppState.ShowInstrumentList(trade.GetTrade().Instrument);
                }
            }
        }

        /// <summary>
        /// Opens the add-trade form in Duplicate mode, prefilled from the focused row.
        /// </summary>
        private void barButtonItemCreateTrade_ItemClick(object sender, ItemClickEventArgs e)
        {
            // GetFocusedRow yields null when no row object is focused, and then no form opens.
            var trade = gridViewTrades.GetFocusedRow() as TradeView;
            if (trade != null)
            {
                // The form comes from AppState's resolver and is disposed by the using block after
                // the modal dialog closes.
                using (var f = AppState.Resolve<AddNewTradeForm>())
                {
                    // Setup must come before ShowDialog so the form opens already prefilled from
                    // this trade.
                    f.Setup(AddNewTradeForm.FormMode.Duplicate, trade);
                    f.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Rows still carrying the placeholder ticker are rejected, so no trade is committed
        /// without a real instrument. Rows that are not TradeView pass.
        /// </summary>
        private void gridViewTrades_ValidateRow(object sender, ValidateRowEventArgs e)
        {
            var trade = e.Row as TradeView;
            if (trade != null)
            {
                // DummyTicker is the ticker a row carries until an instrument has been picked in
                // the lookup column.
                if (trade.Ticker == InstrumentExt.DummyTicker)
                {
                    // With Valid false, the grid shows ErrorText and keeps the row in edit mode,
                    // so RowUpdated does not fire for it.
                    e.ErrorText = StringResources.GetTvSelectAnInstrument();
                    e.Valid = false;
                    return;
                }
            }
            // Rows that pass validation and rows that are not TradeView objects are both accepted.
            e.Valid = true;
        }

        /// <summary>
        /// After a row edit is committed, positions are rebuilt for the whole account the trade
        /// belongs to, not just its instrument. The rebuild runs off the UI thread; TradesChanged
        /// is raised after it finishes, so the list reloads with the new position assignment.
        /// </summary>
        private async void gridViewTrades_RowUpdated(object sender, RowObjectEventArgs e)
        {
            // A negative focused handle, such as the new-item row or a group row, ends the handler
            // with no rebuild.
            if (gridViewTrades == null || gridViewTrades.FocusedRowHandle < 0)
            {
                return;
            }
            var tradeView = gridViewTrades.GetRow(gridViewTrades.FocusedRowHandle) as TradeView;
            if (tradeView == null)
            {
                return;
            }
            // Rows without an instrument are skipped and trigger no rebuild.
            long? instrumentId = tradeView.InstrumentID;
            if (!instrumentId.HasValue)
            {
                return;
            }
            // The instrument is loaded on the UI thread before the task, and its ticker is used in
            // both status messages.
            var instrument = _InstrumentDatabaseService.Load(instrumentId.Value);
            var task = Task.Factory.StartNew(() =>
            {
                try
                {
                    if (instrument != null)
                    {
                        // The Progress message is posted from the worker thread before the rebuild
                        // starts.
                        UiFeedbackHost.GetUiFeedbackService().AddStatusText(StringResources.GetMfRebuildPositions() + " " + instrument.Ticker, MessageType.Progress);
                        // The account is loaded by the row's AccountID, and every position of that
                        // account is repartitioned.
                        _PositionAssignmentService.RepartitionPositionsAllByAccount(_AccountDatabaseService.Load(tradeView.AccountID), true);
                    }
                }
                catch (Exception ex)
                {
                    // Errors inside the background rebuild are reported here instead of reaching
                    // the awaiting handler.
                    UiFeedbackHost.ShowExceptionReport(ex);
                }
            });
            // The await resumes on the UI thread, so TradesChanged below is raised there, outside
            // any internal-refresh scope.
            await task;
            // Raised even when the rebuild failed and was reported, so the grid reloads either
            // way.
            _UpdateService.RaiseTradesChanged();
            // The Info message marks the rebuild for this ticker as finished.
            if (instrument != null)
                UiFeedbackHost.GetUiFeedbackService().AddStatusText(StringResources.GetMfRebuildPositions() + " " + instrument.Ticker, MessageType.Info);
        }

        /// <summary>
        /// Looks up the rate from the instrument's currency to the account's base currency on the
        /// trade's date. Only an OK result is written, both onto the trade and into the stored
        /// currency-rate table, so later lookups for the same date, currency and account reuse it.
        /// Any other result leaves the trade unchanged, but the list still refreshes.
        /// </summary>
        private async void barButtonItemUpdateConversionRate_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Negative handles such as the new-item row end the handler without a lookup.
            if (gridViewTrades.FocusedRowHandle >= 0)
            {
                var tradeView = gridViewTrades.GetRow(gridViewTrades.FocusedRowHandle) as TradeView;
                if (tradeView != null)
                {
                    // The trade entity is taken on the UI thread, before the task starts.
                    var origTrade = tradeView.GetTrade();
                    var task = Task.Factory.StartNew(() =>
                    {
                        try
                        {
                            // The account is loaded inside the task, so the database read does not
                            // block the UI thread.
                            var account = _AccountDatabaseService.Load(tradeView.AccountID);
                            // A new CurrencyRateService is built for each click from the account
                            // and the four rate-related services.
                            var rate = new CurrencyRateService(account, _CurrencyRateSeachService,
                                         _SettingsService, _CurrencyRateDownloader)
                                         .GetCurrencyRate(origTrade.Date, origTrade.Instrument.ISOCurrencySymbol,
                                             account.BaseCurrency);
                            // Any result other than OK skips both writes, and the trade keeps its
                            // previous ExchangeRateToBase.
                            if (rate.Message == Plugin.Import.CurrencyQueryResult.OK)
                            {
                                // ExchangeRateToBase is the field shown in the colRate column once
                                // the list reloads.
                                origTrade.ExchangeRateToBase = rate.Value;
                                // The trade is saved before the rate record, so if the rate table
                                // write throws, the trade already holds the new rate.
                                _TradeDatabaseService.Update(origTrade);
                                // Ensure returns the stored rate record for this date, currency
                                // and account, creating it if absent; Update then saves the new
                                // value into it.
                                var r = _CurrencyRateDatabaseService.Ensure(origTrade.Date,
                                     origTrade.Instrument.ISOCurrencySymbol,
                                    account.ID, rate.Value);
                                _CurrencyRateDatabaseService.Update(r);
                            }
                        }
                        catch (Exception ex)
                        {
                            // The exception is reported on the worker thread and the task still
                            // completes normally, so the await below does not throw.
                            UiFeedbackHost.ShowExceptionReport(ex);
                        }
                    });
                    await task;
                    // Raised outside the internal-refresh scope, so this grid reloads and shows
                    // the new rate.
                    _UpdateService.RaiseTradesChanged();
                }
            }
        }


        /// <summary>
        /// Toggles Hidden on the focused trade and saves it at once. Hidden trades change position
        /// assignment, so positions for that instrument are rebuilt in the background. Ignored
        /// while the check mark is only being synced.
        /// </summary>
        private void barCheckItemHidden_CheckedChanged(object sender, ItemClickEventArgs e)
        {
            // Both a real row and a user toggle are required; a sync from the menu-opening handler
            // sets the scope and is ignored here.
            if (gridViewTrades.FocusedRowHandle >= 0 && !_InChechChanged.Current)
            {
                var trade = gridViewTrades.GetRow(gridViewTrades.FocusedRowHandle) as TradeView;
                if (trade != null)
                {
                    // The new value is the opposite of the trade's stored Hidden flag, not the
                    // check item's Checked state.
                    if (trade.Hidden)
                        trade.Hidden = false;
                    else
                        trade.Hidden = true;
                    // The flag is saved before the background task starts, so the repartition runs
                    // after the write.
                    trade.Update();
                    // The task is not awaited: the handler returns at once and the task runs on
                    // its own.
                    Task.Factory.StartNew(() =>
                   {
                       try
                       {
                           // Only the trade's own instrument is repartitioned here, while
                           // RowUpdated rebuilds a whole account and DeleteTrades rebuilds
                           // everything.
                           _PositionAssignmentService.RepartitionPositions(true, trade.GetTrade().Instrument);
                           // TradesChanged is raised back on the UI thread, inside the
                           // internal-refresh scope, because the row already shows the new state.
                           AppState.InvokeOnUi(new Action(() =>
                           {
                               using (_InInternalRefresh.CreateNewScope(true))
                               {
                                   _UpdateService.RaiseTradesChanged();
                               }
                           }));
                       }
                       catch (Exception ex)
                       {
                           UiFeedbackHost.ShowExceptionReport(ex);
                       }
                   });
                }
            }
        }


        /// <summary>
        /// Hidden trades get the configured background colour; other rows keep the default.
        /// Negative handles (new-item and group rows) are skipped.
        /// </summary>
        private void gridViewTrades_RowStyle(object sender, RowStyleEventArgs e)
        {
            if (e.RowHandle >= 0)
            {
                var trade = gridViewTrades.GetRow(e.RowHandle) as TradeView;
                if (trade != null)
                {
                    if (trade.Hidden)
                    {
                        // The colour is read from LookAndFeelSettings on every styled hidden row,
                        // so a changed setting applies at the next repaint.
                        e.Appearance.BackColor = ((LookAndFeelSettings)_SettingsService.EnsureSettings(typeof(LookAndFeelSettings))).HiddenTradeColor;
                    }
                }
            }
        }
        /// <summary>
        /// The Set Tag submenu is rebuilt from the tag store each time the menu opens. Reset drops
        /// the previous entries so tags are not listed twice.
        /// </summary>
        private void popupMenu1_BeforePopup(object sender, CancelEventArgs e)
        {
            // Tag names are read once, before the old items are removed.
            string[] tagNames = _TagDatabaseService.GetAll().Select(p => p.Name).ToArray();
            // ToList copies the links first, because the loop removes and disposes the items while
            // it walks them.
            foreach (BarItemLink oldLink in barSubItemSetTag.ItemLinks.Cast<BarItemLink>().ToList())
            {
                BarItem oldItem = oldLink.Item;
                // The shared click handler is detached before Dispose, so a disposed item keeps no
                // reference to this control.
                oldItem.ItemClick -= barButtonItemTag_ItemClick;
                // Removing the item from barManager1.Items matters because the loop below adds new
                // ones there; without it the manager would gain items at every opening.
                barManager1.Items.Remove(oldItem);
                oldItem.Dispose();
            }
            barSubItemSetTag.Reset();
            // Dynamic item ids start above the designer ids (MaxItemId is 23). n is incremented
            // before use, so three tags get ids 201, 202 and 203.
            int n = 200;
            // With no tags in the store the submenu ends up empty.
            for (int j = 0; j < tagNames.Length; j++)
            {
                string tagName = tagNames[j];
                n++;
                BarButtonItem tagItem = new BarButtonItem();
                tagItem.Caption = tagName;
                tagItem.Id = n;
                // Each item is linked into the submenu and also registered with barManager1, which
                // owns the bar items of this control.
                barSubItemSetTag.AddItem(tagItem);
                barManager1.Items.Add(tagItem);
                // Every tag item shares one handler; the caption is the tag name it applies.
                tagItem.ItemClick += new ItemClickEventHandler(barButtonItemTag_ItemClick);
            }
        }


        /// <summary>
        /// Adds the clicked tag to every selected trade. Trades that already carry it are skipped,
        /// so a tag is never linked twice. The cached tag text is cleared and only that row is
        /// redrawn, with no full reload.
        /// </summary>
        private void barButtonItemTag_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Rows come from gridViewTrades itself; the sender here is the clicked bar item, not
            // the grid.
            var gridView = gridViewTrades;
            if (gridView != null)
            {
                // MultiSelect is on, so GetSelectedRows can return several handles, each handled
                // on its own.
                foreach (int rowIndex in gridView.GetSelectedRows())
                {
                    var trade = gridView.GetRow(rowIndex) as TradeView;
                    if (trade != null)
                    {
                        TradeExt tradeEntity = trade.GetTrade();
                        // Contains uses exact, case-sensitive string equality, so a tag named "x"
                        // does not block adding "X".
                        if (!trade.TagsAsArray.Contains(e.Item.Caption)) // guard against duplicates
                        {
                            // The link is added through the tag service, then the trade entity is
                            // saved.
                            _TagDatabaseService.AddTrade(tradeEntity, e.Item.Caption);
                            _TradeDatabaseService.Update(tradeEntity);
                            // The cached tag text is dropped so TagsAsString is built again from
                            // the entity when the row repaints.
                            trade.ClearTagCache();
                            gridView.RefreshRow(rowIndex);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Passes gridViewTrades explicitly because this sender is the bar item and DeleteTrades
        /// needs the GridView.
        /// </summary>
        private void barButtonItemDeleteTrades_ItemClick(object sender, ItemClickEventArgs e)
        {
            DeleteTrades(gridViewTrades);
        }
        /// <summary>
        /// After a yes/no confirmation, removes every tag from each selected trade and redraws only
        /// that row.
        /// </summary>
        private void barButtonItemClearTag_ItemClick(object sender, ItemClickEventArgs e)
        {
            // The control is passed as the owner of the confirmation dialog.
            if (UiFeedbackHost.ConfirmYesNo(this))
            {
                var gridView = gridViewTrades;
                if (gridView != null)
                {
                    foreach (int rowIndex in gridView.GetSelectedRows())
                    {
                        var trade = gridView.GetRow(rowIndex) as TradeView;
                        if (trade != null)
                        {
                            var tradeEntity = trade.GetTrade();
                            if (!trade.TagsAsArray.Contains(e.Item.Caption))
                            {
                                // A copy of the entity's current tag list is passed, so all of its
                                // tags are removed in one call.
                                _TagDatabaseService.RemoveTrades(tradeEntity, tradeEntity.Tags.ToArray());
                                _TradeDatabaseService.Update(tradeEntity);
                                trade.ClearTagCache();
                                gridView.RefreshRow(rowIndex);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Deletes all selected trades after one confirmation, singular or plural wording by
        /// selection count. Trade entities are collected on the UI thread, since grid rows are read
        /// there. Deletion and a single repartition of all positions then run in the background.
        /// </summary>
        private async void DeleteTrades(object sender)
        {
            // A sender that is not a GridView makes the method do nothing, with no confirmation
            // shown.
            var gridView = sender as GridView;
            if (gridView != null)
            {
                var selRows = gridView.GetSelectedRows();
                var instruments = new Dictionary<long, InstrumentExt>();
                string message = StringResources.GetTlDeleteTrade();
                // Only a selection of two or more rows gets the plural wording; one row, or none,
                // keeps the singular text.
                if (selRows.Count() > 1)
                {
                    message = StringResources.GetTlDeleteTrades();
                }
                if (XtraMessageBox.Show(message, StringResources.GetCtConfirmation(),
                    MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    if (selRows != null)
                    {
                        try
                        {
                            // The feedback service is fetched once on the UI thread and also used
                            // from the task for progress reports.
                            IFeedbackService feedback = UiFeedbackHost.GetUiFeedbackService();
                            try
                            {
                                // StartProgress is called inside the inner try, so its finally
                                // ends progress even when collecting the rows fails.
                                feedback.StartProgress();
                                // Rows that are not TradeView, such as the new-item row, are left
                                // out of the delete list.
                                var deleteCandidates = new List<TradeExt>();
                                foreach (int rowIndex in selRows)
                                {
                                    var trade = gridView.GetRow(rowIndex) as TradeView;
                                    if (trade != null)
                                    {
                                        deleteCandidates.Add(trade.GetTrade());
                                    }
                                }
                                // The task reads deleteCandidates, built on the UI thread above;
                                // grid rows are never touched inside it.
                                var task = Task.Factory.StartNew(() =>
                                {
                                    int deleteCounter = 0;
                                    foreach (TradeExt trade in deleteCandidates)
                                    {
                                        // Each deleted trade's instrument is recorded by ID, so an
                                        // instrument shared by several trades appears once.
                                        instruments[trade.Instrument.ID] = trade.Instrument;
                                        _TradeDatabaseService.Delete(trade);
                                        deleteCounter++;
                                        // The total is selRows.Length, the full selection count;
                                        // with four selected trades the reports run 1 of 4, 2 of
                                        // 4, 3 of 4 and 4 of 4.
                                        feedback.ReportProgress(StringResources.GetFbDeleting(), selRows.Length, deleteCounter);
                                    }
                                    // Positions are repartitioned once, after every delete, rather
                                    // than once per trade.
                                    _PositionAssignmentService.RepartitionPositionsAll();
                                });
                                // An exception in a delete or the repartition is rethrown here,
                                // the finally ends progress, and the outer catch then shows the
                                // report.
                                await task;
                            }
                            finally
                            {
                                // Progress is always ended, even if a delete or the repartition
                                // throws, so the progress display does not stay open.
                                feedback.EndProgress();
                            }
                        }
                        catch (Exception ex)
                        {
                            // The report is shown on the UI thread, because the await resumed
                            // there.
                            UiFeedbackHost.ShowExceptionReport(ex);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reloads all trades through the filter bar's FilterTrades in the background and swaps the
        /// binding source on the UI thread. Does nothing while an internal refresh scope is open.
        /// </summary>
        private void UpdateTrades()
        {
            // The task is not awaited, so UpdateTrades returns at once and the grid keeps its old
            // rows until the UI callback runs.
            Task task = Task.Factory.StartNew(() =>
            {
                // The internal-refresh flag is read inside the task, on the worker thread, not at
                // the moment UpdateTrades is called.
                if (tradeBindingSource != null && !_InInternalRefresh.Current)
                {
                    // Every stored trade is passed through the base filter, and the view list is
                    // built on the worker thread.
                    var elements = _ViewFactory.CreateTradeViewBindingList(FilterTrades(_TradeDatabaseService.GetAll()));
                    AppState.InvokeOnUi(new Action(() =>
                    {
                        // Assigning DataSource on the UI thread replaces the grid's whole row list
                        // in one step.
                        tradeBindingSource.DataSource = elements;
                        this.Invalidate();
                    }));
                }
            });
        }

        /// <summary>
        /// Instruments of Undefined type are left out of the lookup. With none left, the new-item
        /// row is removed, the user is told adding trades is disabled, and the instrument list is
        /// opened; otherwise the new-item row returns to the top.
        /// </summary>
        private void UpdateInstruments()
        {
            // The binding-source check and the database read both run on the calling thread; only
            // the assignment below is marshaled.
            if (instrumentViewBindingSource != null)
            {
                // ToArray runs the query at once, so the later Count and binding use the same
                // list.
                var instruments = _InstrumentDatabaseService.GetAll().Where(instrum =>
                                  instrum.Type != InstrumentType.Undefined).ToArray();
                AppState.InvokeOnUi(new Action(() =>
                {
                    instrumentViewBindingSource.DataSource = _ViewFactory.CreateInstrumentViewBindingList(instruments);
                    if (instruments.Count() == 0)
                    {
                        // NewItemRowPosition None takes away the row used to enter new trades,
                        // since no instrument can be picked.
                        gridViewTrades.OptionsView.NewItemRowPosition = NewItemRowPosition.None;
                        UiFeedbackHost.ShowMessage(StringResources.GetTvAddOneInstrument(), StringResources.GetTvAddNewTradeDisabled());
                        // The instrument list is brought up so the user can add an instrument
                        // straight away.
                        AppState.DockingService.ShowDockContent<InstrumentListDockContent>(null);
                    }
                    else
                    {
                        // Top puts the entry row back, matching the position set in
                        // InitializeComponent.
                        gridViewTrades.OptionsView.NewItemRowPosition = NewItemRowPosition.Top;
                    }
                }));
            }
        }

        /// <summary>
        /// Only non-virtual accounts are offered in the account column's lookup.
        /// </summary>
        private void UpdateAccounts()
        {
            // The whole body is marshaled, so GetAllNonVirtual also runs on the UI thread.
            AppState.InvokeOnUi(new Action(() =>
           {
               if (accountViewBindingSource != null)
               {
                   // The lookup editor's DataSource is replaced directly, in place of
                   // accountViewBindingSource, which InitializeComponent set.
                   repositoryItemGridLookUpEdit2.DataSource =
                       _ViewFactory.CreateAccountViewBindingList(_AccountDatabaseService.GetAllNonVirtual());
               }
           }));
        }

        /// <summary>
        /// Dependencies are stored before InitializeComponent, and the grid's market columns,
        /// preset controller and profit formatter are attached right after it, since they need the
        /// built grid view.
        /// </summary>
        public TradeListDockContent(
                    IPositionAssignmentService positionAssignmentService,
                    IPositionCalculationService positionCalculationService,
                    IInstrumentDatabaseService instrumentDatabaseService,
                    IAccountDatabaseService accountDatabaseService,
                    ITradeDatabaseService tradeDatabaseService,
                    IEquityDatabaseService equityDatabaseService,
                    ICashTransactionDatabaseService cashTransactionDatabaseService,
                    IFilterDatabaseService filterDatabaseService,
                    ITagDatabaseService tagDatabaseService,
                    ICurrencyRateDatabaseService currencyRateDatabaseService,
                    ICurrencyRateSeachService currencyRateSeachService,
                    IPresetDatabaseService presetDatabaseService,
                    IPositionDatabaseService positionDatabaseService,
                    ISettingsService settingsService,
            ILicenseService licenseService,
            View.IViewFactory viewFactory,
            IUpdateService updateService,
            ICurrencyRateDownloader currencyRateDownloader,
            IMarketGridBinder gridColumnSelectorService
            )
                    : base(
                    equityDatabaseService,
                    cashTransactionDatabaseService,
                    tradeDatabaseService,
                    accountDatabaseService,
                    filterDatabaseService,
                    positionDatabaseService,
                    settingsService,
                    updateService
            )
        {
            _PositionCalculationService = positionCalculationService;
            _PositionAssignmentService = positionAssignmentService;
            _InstrumentDatabaseService = instrumentDatabaseService;
            _TagDatabaseService = tagDatabaseService;
            _ViewFactory = viewFactory;
            _CurrencyRateDatabaseService = currencyRateDatabaseService;
            _CurrencyRateSeachService = currencyRateSeachService;
            _LicenseService = licenseService;
            _CurrencyRateDownloader = currencyRateDownloader;
            _GridColumnSelectorService = gridColumnSelectorService;

            // Builds all controls; gridViewTrades and the menu items are null before this call.
            InitializeComponent();

            GridConfigurator.FixHintTextColor(gridViewTrades);
            // The traded markets from LookAndFeelSettings decide which market columns are bound to
            // gridViewTrades.
            _GridColumnSelectorService.BindMarketGrids(
                ((LookAndFeelSettings)_SettingsService.EnsureSettings(typeof(LookAndFeelSettings))).Markets.TradedMarkets,
                new GridView[] { gridViewTrades });
            // The preset controller also gets popupMenu1, so preset commands share the grid's
            // context menu.
            _GridExtension = new PresetGridController(presetDatabaseService, gridViewTrades, this.popupMenu1, PresetType.Trades);
            // The formatter attaches handlers to gridViewTrades, which CleanUp detaches again.
            _GridViewPriceColorizer = new ProfitGridFormatter(new GridView[] { gridViewTrades }, _SettingsService);

            // The filter-bar items inherited from the base are hidden in this view.
            barEditItemFilters.Visibility = BarItemVisibility.Never;
            barButtonItemEditFilter.Visibility = BarItemVisibility.Never;
            // The same binding source InitializeComponent already assigned; UpdateTrades later
            // swaps its DataSource, not the grid's.
            gridControlTrades.DataSource = tradeBindingSource;

            // Manual editing is allowed only when it is not disabled in settings and the time-zone
            // offset is off.
            ManualModification(!((LookAndFeelSettings)_SettingsService.EnsureSettings(typeof(LookAndFeelSettings))).ManualModificationDisabled &&
                               !_SettingsService.GeneralSettings.TimeZoneOffsetEnabled);
            // This editor is shared by six columns: Price, PriceInBase, CommissionInBase, Amount,
            // AmountInBase and Rate.
            repositoryItemPriceTextEdit1.FormatSettings = (LookAndFeelSettings)_SettingsService.EnsureSettings(typeof(LookAndFeelSettings));
            // Removed in CleanUp, along with the four update-service subscriptions below.
            _LicenseService.LicenseChanged += LicenseService_LicenseChanged;
            // UpdateLicense runs after ManualModification and sets every column by read-only mode,
            // so in read-only mode the licence state is the last one applied.
            UpdateLicense();

            // TradesChanged and InstrumentsChanged handlers do their UI work through InvokeOnUi
            // themselves; the two OnUI events are named for the UI thread.
            _UpdateService.TradesChanged += UpdateService_TradesChaged;
            _UpdateService.InstrumentsChanged += UpdateService_InstrumentsChanged;
            _UpdateService.SettingsChangedOnUI += UpdateService_SettingsChanged;
            _UpdateService.AccountsChangedOnUI += UpdateService_AccountsChanged;

            // The dock caption is the localised trades title.
            Text = StringResources.GetNgTrades();
        }

        /// <summary>
        /// Applies the licence to every column; in read-only mode all columns, including Tags and
        /// Notes, become read-only.
        /// </summary>
        private void UpdateLicense()
        {
            foreach (GridColumn column in gridViewTrades.Columns)
            {
                // The flag follows ReadOnlyMode both ways, so a false value also clears read-only
                // on every column.
                column.OptionsColumn.ReadOnly = _LicenseService.ReadOnlyMode;
            }
        }
        /// <summary>
        /// In read-only mode nothing is changed, so the licence lock is never lifted here.
        /// Otherwise Tags and Notes stay editable regardless of the setting.
        /// </summary>
        private void ManualModification(bool enabled)
        {
            // Returning early leaves the columns exactly as UpdateLicense set them.
            if (_LicenseService.ReadOnlyMode)
            {
                return;
            }
            foreach (GridColumn column in gridViewTrades.Columns)
            {
                // Matched by column Name, so renaming these columns changes which ones stay
                // editable.
                if (column.Name != "colTags" && column.Name != "colNotes")
                {
                    // Example: ManualModificationDisabled true gives enabled false, so every
                    // column other than Tags and Notes becomes read-only.
                    column.OptionsColumn.ReadOnly = !enabled;
                }
            }
        }

        /// <summary>
        /// UpdateLicense runs through InvokeOnUi, because it writes column options.
        /// </summary>
        private void LicenseService_LicenseChanged(object sender, EventArgs e)
        {
            AppState.InvokeOnUi(new Action(UpdateLicense));
        }

        /// <summary>
        /// Also receives the TradesChanged events this control raises itself; UpdateTrades decides
        /// from the scope whether to reload.
        /// </summary>
        private void UpdateService_TradesChaged(object sender, EventArgs e)
        {
            UpdateTrades();
        }

        /// <summary>
        /// Reloads the instrument lookup and, through UpdateInstruments, may remove or restore the
        /// new-item row.
        /// </summary>
        private void UpdateService_InstrumentsChanged(object sender, EventArgs e)
        {
            UpdateInstruments();
        }

        /// <summary>
        /// Reloads the account lookup so added or renamed accounts appear in the account column.
        /// </summary>
        private void UpdateService_AccountsChanged(object sender, EventArgs e)
        {
            UpdateAccounts();
        }

        /// <summary>
        /// Settings changes may switch manual editing or price formatting; ResetBindings(false)
        /// redraws values without replacing the list.
        /// </summary>
        private void UpdateService_SettingsChanged(object sender, EventArgs e)
        {
            // Manual editing and price formatting are applied again with the same expressions the
            // constructor uses.
            AppState.InvokeOnUi(new Action(() =>
            {
                ManualModification(!((LookAndFeelSettings)_SettingsService.EnsureSettings(typeof(LookAndFeelSettings))).ManualModificationDisabled &&
                                   !_SettingsService.GeneralSettings.TimeZoneOffsetEnabled);
                repositoryItemPriceTextEdit1.FormatSettings = (LookAndFeelSettings)_SettingsService.EnsureSettings(typeof(LookAndFeelSettings));
                tradeBindingSource.ResetBindings(false);
            }));
        }

        private void TradeListDockContent_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            // The help topic is looked up by the fixed key "Trades view".
            AppState.ShowHelpForControl(this, "Trades view");
        }
        /// <summary>
        /// Amount and Shares are coloured by sign on every row but the focused one; zero keeps the
        /// default colour. Cells are cast to decimal, so these columns must hold decimals.
        /// </summary>
        private void gridViewTrades_RowCellStyle(object sender, RowCellStyleEventArgs e)
        {
            // Empty cells, such as those of the new-item row, keep the default style.
            if (e.CellValue == null)
                return;

            // The focused row is left uncoloured, so it keeps the grid's focus appearance.
            if (e.RowHandle != gridViewTrades.FocusedRowHandle)
            {
                // Columns are matched by Name, so a renamed Amount or Shares column would lose its
                // colouring.
                if (e.Column.Name == colAmount.Name || e.Column.Name == colShares.Name)
                {
                    // e.CellValue is of type object and it contains decimal
                    // if it is of any other type this would throw.
                    if ((decimal)e.CellValue > 0)
                    {
                        // Example: Shares of 10 get ProfitColor, -10 get LossColor, and 0 keeps
                        // the default.
                        e.Appearance.ForeColor = ((LookAndFeelSettings)_SettingsService.EnsureSettings(typeof(LookAndFeelSettings))).ProfitColor;
                    }
                    else if ((decimal)e.CellValue < 0)
                    {
                        e.Appearance.ForeColor = ((LookAndFeelSettings)_SettingsService.EnsureSettings(typeof(LookAndFeelSettings))).LossColor;
                    }
                }
            }
        }

        /// <summary>
        /// Raised without the internal-refresh scope, so it causes a full reload of this grid.
        /// </summary>
        private void repositoryItem_EditValueChanged(object sender, EventArgs e)
        {
            // Wired to both the tag and the notes editors in InitializeComponent.
            _UpdateService.RaiseTradesChanged();
        }

        /// <summary>
        /// Compares in order; the same tags in a different order count as a change and are written
        /// back.
        /// </summary>
        private void repositoryItemTagEdit_CloseUp(object sender, CloseUpEventArgs e)
        {
            var trade = gridViewTrades.GetRow(gridViewTrades.FocusedRowHandle) as TradeView;
            if (trade != null)
            {
                // Example: stored tags [A, B] against a selection [B, A] count as different and
                // are written back.
                if (!trade.TagsAsArray.SequenceEqual(tagsSelectorControl1.GetSelectedTags()))
                {
                    trade.TagsAsArray = tagsSelectorControl1.GetSelectedTags();
                    using (_InInternalRefresh.CreateNewScope(true))
                    {
                        _UpdateService.RaiseTradesChanged();
                    }
                }
            }
        }

        /// <summary>
        /// Instruments and accounts are loaded before trades so lookups can resolve the trade rows'
        /// IDs.
        /// </summary>
        public override void UIShown()
        {
            // The base runs first, then the lookups and the trade list load.
            base.UIShown();
            UpdateInstruments();
            UpdateAccounts();
            UpdateTrades();
        }

        /// <summary>
        /// Unsubscribes every handler added in the constructor so this closed view no longer
        /// receives update or licence events.
        /// </summary>
        public override void CleanUp()
        {
            // Every subscription made in the constructor is removed here; CleanUp must run once
            // for each constructor call.
            base.CleanUp();
            _UpdateService.TradesChanged -= UpdateService_TradesChaged;
            _UpdateService.InstrumentsChanged -= UpdateService_InstrumentsChanged;
            _LicenseService.LicenseChanged -= LicenseService_LicenseChanged;

            _UpdateService.SettingsChangedOnUI -= UpdateService_SettingsChanged;
            _UpdateService.AccountsChangedOnUI -= UpdateService_AccountsChanged;

            // Detaches the formatter created in the constructor from gridViewTrades.
            _GridViewPriceColorizer.DetachHandlers();
        }

        /// <summary>
        /// A filter change reloads the list through UpdateTrades, which applies the new filter in
        /// FilterTrades.
        /// </summary>
        protected override void OnFiltersChanged()
        {
            base.OnFiltersChanged();
            UpdateTrades();
        }

        /// <summary>
        /// Restores grid layout and tag popup size. Missing keys are skipped; sizes must be integer
        /// strings as written by SaveState.
        /// </summary>
        internal override void InitState(IDictionary<string, string> statesOnly)
        {
            // Base state is restored first, then the grid layout, then the popup size.
            base.InitState(statesOnly);
            // The "layout" key must match the one SaveState writes.
            PriraTorDockBaseUserControl.SafeInvokeStateValue(statesOnly, "layout",
                (string layout) => LayoutSerializer.RestoreLayout(gridViewTrades, layout), false);

            // int.Parse throws on text that is not an integer, so these values must come from
            // SaveState.
            PriraTorDockBaseUserControl.SafeInvokeStateValue(statesOnly, TagSelectorWidth, str => popupContainerControl1.Width = int.Parse(str), false);
            PriraTorDockBaseUserControl.SafeInvokeStateValue(statesOnly, TagSelectorHeight, str => popupContainerControl1.Height = int.Parse(str), false);
        }

        /// <summary>
        /// Writes the three keys InitState reads, after the base state.
        /// </summary>
        internal override void SaveState(IDictionary<string, string> statesOnly)
        {
            base.SaveState(statesOnly);
            statesOnly["layout"] = LayoutSerializer.SerializeLayout(gridViewTrades);
            // Sizes are written with ToString, the form int.Parse reads back.
            statesOnly[TagSelectorWidth] = popupContainerControl1.Width.ToString();
            statesOnly[TagSelectorHeight] = popupContainerControl1.Height.ToString();
        }

        /// <summary>
        /// This view reports no selection to the base.
        /// </summary>
        protected override Dictionary<AccountExt, Dictionary<string, object>> GetSelection()
        {
            // Null tells the base there is no selection in this view.
            return null;
        }

        /// <summary>
        /// State keys for the tag popup size; SaveState and InitState must use the same names.
        /// </summary>
        private const string TagSelectorWidth = "TagSelectorWidth";
        /// <summary>
        /// Key for the tag popup height, paired with TagSelectorWidth.
        /// </summary>
        private const string TagSelectorHeight = "TagSelectorHeight";
        /// <summary>
        /// Holds the preset controller created in the constructor for gridViewTrades.
        /// </summary>
        private PresetGridController _GridExtension;
        /// <summary>
        /// Kept in a field so CleanUp can detach its handlers.
        /// </summary>
        private readonly ProfitGridFormatter _GridViewPriceColorizer;
        private readonly IPositionCalculationService _PositionCalculationService;
        /// <summary>
        /// Used by three rebuilds: by account after a row edit, by instrument after a Hidden
        /// toggle, and for all positions after deletes.
        /// </summary>
        private readonly IPositionAssignmentService _PositionAssignmentService;
        private readonly IInstrumentDatabaseService _InstrumentDatabaseService;
        private readonly View.IViewFactory _ViewFactory;
        /// <summary>
        /// Feeds the tag picker and the Set Tag submenu, and adds and removes tag links.
        /// </summary>
        private readonly ITagDatabaseService _TagDatabaseService;
        /// <summary>
        /// Stores the rate found by a currency lookup, one record per date, currency and account.
        /// </summary>
        private readonly ICurrencyRateDatabaseService _CurrencyRateDatabaseService;
        /// <summary>
        /// Passed with the settings service and the downloader into each CurrencyRateService built
        /// for a rate lookup.
        /// </summary>
        private readonly ICurrencyRateSeachService _CurrencyRateSeachService;
        private readonly ILicenseService _LicenseService;
        private readonly ICurrencyRateDownloader _CurrencyRateDownloader;
        /// <summary>
        /// Binds the traded-market columns to gridViewTrades in the constructor.
        /// </summary>
        private readonly IMarketGridBinder _GridColumnSelectorService;

        /// <summary>
        /// Disposing the components container disposes what was registered in it: the binding
        /// sources, bar manager, image collection and popup menu.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds every control and wires the grid, editor, menu and help event handlers that the
        /// methods above rely on.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TradeListDockContent));
            this.gridControlTrades = new DevExpress.XtraGrid.GridControl();
            this.tradeBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.gridViewTrades = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.colInstrumentID = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemGridLookUpEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemGridLookUpEdit();
            this.instrumentViewBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.repositoryItemGridLookUpEdit1View = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.colTicker = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colDescription1 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colUnderlyingSymbol1 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colISOCurrencySymbol1 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemCurrencyEditor1 = new PriraTor.DomainControls.RepositoryEditors.RepositoryItemCurrencyEditor();
            this.colType1 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemAssetCategory1 = new PriraTor.DomainControls.RepositoryEditors.RepositoryItemAssetCategory();
            this.colMultiplier1 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colExpirationDate1 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemDateEdit4 = new DevExpress.XtraEditors.Repository.RepositoryItemDateEdit();
            this.colOptType = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemOptionType2 = new PriraTor.DomainControls.RepositoryEditors.RepositoryItemOptionType();
            this.colStrike1 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colDescription = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colDate = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemDateEdit5 = new DevExpress.XtraEditors.Repository.RepositoryItemDateEdit();
            this.colTradeDirection = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemTradeDirection1 = new PriraTor.DomainControls.RepositoryEditors.RepositoryItemTradeDirection();
            this.colType = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemImageComboBoxType = new PriraTor.DomainControls.RepositoryEditors.RepositoryItemAssetCategory();
            this.colShares = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colUnderlyingSymbol = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colPrice = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemPriceTextEdit1 = new PriraTor.DomainControls.RepositoryEditors.RepositoryItemPriceTextEdit();
            this.colPriceInBase = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colCommission = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colCommissionInBase = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colAmount = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colAmountInBase = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colMultiplier = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colRate = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colExchange = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colExpirationDate = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemDateEdit3 = new DevExpress.XtraEditors.Repository.RepositoryItemDateEdit();
            this.colTags = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemTagEdit = new DevExpress.XtraEditors.Repository.RepositoryItemPopupContainerEdit();
            this.popupContainerControl1 = new DevExpress.XtraEditors.PopupContainerControl();
            this.tagsSelectorControl1 = new TagsSelectorControl();
            this.colOptionType = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemOptionType1 = new PriraTor.DomainControls.RepositoryEditors.RepositoryItemOptionType();
            this.colStrike = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colTransactionID = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colISOCurrencySymbol = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemCurrencyComboBox = new PriraTor.DomainControls.RepositoryEditors.RepositoryItemCurrencyEditor();
            this.colNotes = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemNotesEdit = new DevExpress.XtraEditors.Repository.RepositoryItemPopupContainerEdit();
            this.popupContainerControlNotes = new DevExpress.XtraEditors.PopupContainerControl();
            this.textBoxPopupNotes = new System.Windows.Forms.TextBox();
            this.colAccountID = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemGridLookUpEdit2 = new DevExpress.XtraEditors.Repository.RepositoryItemGridLookUpEdit();
            this.accountViewBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.repositoryItemGridLookUpEdit2View = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.colAccountID1 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colBaseCurrency = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemCurrencyEditor2 = new PriraTor.DomainControls.RepositoryEditors.RepositoryItemCurrencyEditor();
            this.colName = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colConID = new DevExpress.XtraGrid.Columns.GridColumn();
            this.barManager1 = new DevExpress.XtraBars.BarManager(this.components);
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.imageCollection1 = new DevExpress.Utils.ImageCollection(this.components);
            this.barButtonItem1 = new DevExpress.XtraBars.BarButtonItem();
            this.barStaticItem1 = new DevExpress.XtraBars.BarStaticItem();
            this.barButtonItemGoToInstruments = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItemCreateTrade = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItemUpdateConversionRate = new DevExpress.XtraBars.BarButtonItem();
            this.barCheckItemHidden = new DevExpress.XtraBars.BarCheckItem();
            this.barSubItemSetTag = new DevExpress.XtraBars.BarSubItem();
            this.barButtonItem2 = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItemDeleteTrades = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItemClearTag = new DevExpress.XtraBars.BarButtonItem();
            this.repositoryItemTextEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
            this.repositoryItemDateEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemDateEdit();
            this.repositoryItemTextEdit2 = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
            this.repositoryItemTimeEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemTimeEdit();
            this.repositoryItemDateEdit2 = new DevExpress.XtraEditors.Repository.RepositoryItemDateEdit();
            this.repositoryItemComboBoxPeriod = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
            this.repositoryItemComboBoxDateIntervals = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
            this.repositoryItemComboBox4 = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
            this.popupMenu1 = new DevExpress.XtraBars.PopupMenu(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.gridControlTrades)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tradeBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewTrades)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemGridLookUpEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.instrumentViewBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemGridLookUpEdit1View)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCurrencyEditor1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemAssetCategory1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemDateEdit4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemDateEdit4.CalendarTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemOptionType2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemDateEdit5)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemDateEdit5.CalendarTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTradeDirection1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemImageComboBoxType)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemPriceTextEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemDateEdit3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemDateEdit3.CalendarTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTagEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupContainerControl1)).BeginInit();
            this.popupContainerControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemOptionType1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCurrencyComboBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemNotesEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupContainerControlNotes)).BeginInit();
            this.popupContainerControlNotes.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemGridLookUpEdit2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.accountViewBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemGridLookUpEdit2View)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCurrencyEditor2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.imageCollection1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemDateEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemDateEdit1.CalendarTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTimeEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemDateEdit2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemDateEdit2.CalendarTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBoxPeriod)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBoxDateIntervals)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBox4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupMenu1)).BeginInit();
            this.SuspendLayout();
            // 
            // progressPanel1
            // 
            this.progressPanel1.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("progressPanel1.Appearance.BackColor")));
            this.progressPanel1.Appearance.ForeColor = ((System.Drawing.Color)(resources.GetObject("progressPanel1.Appearance.ForeColor")));
            this.progressPanel1.Appearance.Options.UseBackColor = true;
            this.progressPanel1.Appearance.Options.UseForeColor = true;
            resources.ApplyResources(this.progressPanel1, "progressPanel1");
            // 
            // gridControlTrades
            // 
            this.gridControlTrades.DataSource = this.tradeBindingSource;
            resources.ApplyResources(this.gridControlTrades, "gridControlTrades");
            this.gridControlTrades.EmbeddedNavigator.Buttons.Append.Visible = false;
            this.gridControlTrades.EmbeddedNavigator.Buttons.CancelEdit.Visible = false;
            this.gridControlTrades.EmbeddedNavigator.Buttons.Edit.Visible = false;
            this.gridControlTrades.EmbeddedNavigator.Buttons.EndEdit.Visible = false;
            this.gridControlTrades.EmbeddedNavigator.Buttons.Remove.Visible = false;
            this.gridControlTrades.MainView = this.gridViewTrades;
            this.gridControlTrades.MenuManager = this.barManager1;
            this.gridControlTrades.Name = "gridControlTrades";
            this.gridControlTrades.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemTagEdit,
            this.repositoryItemNotesEdit,
            this.repositoryItemImageComboBoxType,
            this.repositoryItemCurrencyComboBox,
            this.repositoryItemOptionType1,
            this.repositoryItemPriceTextEdit1,
            this.repositoryItemTradeDirection1,
            this.repositoryItemDateEdit3,
            this.repositoryItemGridLookUpEdit1,
            this.repositoryItemDateEdit5,
            this.repositoryItemGridLookUpEdit2});
            this.gridControlTrades.ShowOnlyPredefinedDetails = true;
            this.gridControlTrades.UseEmbeddedNavigator = true;
            this.gridControlTrades.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridViewTrades});
            // 
            // tradeBindingSource
            // 
            this.tradeBindingSource.AllowNew = true;
            this.tradeBindingSource.DataSource = typeof(PriraTor.View.TradeView);
            // 
            // gridViewTrades
            // 
            this.gridViewTrades.Appearance.HeaderPanel.Options.UseTextOptions = true;
            this.gridViewTrades.Appearance.HeaderPanel.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.gridViewTrades.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.gridViewTrades.ColumnPanelRowHeight = 32;
            this.gridViewTrades.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colInstrumentID,
            this.colDescription,
            this.colDate,
            this.colTradeDirection,
            this.colType,
            this.colShares,
            this.colUnderlyingSymbol,
            this.colPrice,
            this.colPriceInBase,
            this.colCommission,
            this.colCommissionInBase,
            this.colAmount,
            this.colAmountInBase,
            this.colMultiplier,
            this.colRate,
            this.colExchange,
            this.colExpirationDate,
            this.colTags,
            this.colOptionType,
            this.colStrike,
            this.colTransactionID,
            this.colISOCurrencySymbol,
            this.colNotes,
            this.colAccountID,
            this.colConID});
            this.gridViewTrades.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.CellFocus;
            this.gridViewTrades.GridControl = this.gridControlTrades;
            this.gridViewTrades.Name = "gridViewTrades";
            resources.ApplyResources(this.gridViewTrades, "gridViewTrades");
            this.gridViewTrades.OptionsBehavior.AllowAddRows = DevExpress.Utils.DefaultBoolean.True;
            this.gridViewTrades.OptionsBehavior.AllowDeleteRows = DevExpress.Utils.DefaultBoolean.True;
            this.gridViewTrades.OptionsBehavior.AllowIncrementalSearch = true;
            this.gridViewTrades.OptionsBehavior.EditorShowMode = DevExpress.Utils.EditorShowMode.MouseDownFocused;
            this.gridViewTrades.OptionsClipboard.AllowHtmlFormat = DevExpress.Utils.DefaultBoolean.True;
            this.gridViewTrades.OptionsClipboard.ClipboardMode = DevExpress.Export.ClipboardMode.Formatted;
            this.gridViewTrades.OptionsClipboard.CopyCollapsedData = DevExpress.Utils.DefaultBoolean.True;
            this.gridViewTrades.OptionsCustomization.AllowFilter = false;
            this.gridViewTrades.OptionsDetail.AllowExpandEmptyDetails = true;
            this.gridViewTrades.OptionsFilter.AllowMRUFilterList = false;
            this.gridViewTrades.OptionsLayout.StoreAllOptions = true;
            this.gridViewTrades.OptionsLayout.StoreAppearance = true;
            this.gridViewTrades.OptionsMenu.ShowGroupSummaryEditorItem = true;
            this.gridViewTrades.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.gridViewTrades.OptionsSelection.MultiSelect = true;
            this.gridViewTrades.OptionsView.ColumnAutoWidth = false;
            this.gridViewTrades.OptionsView.NewItemRowPosition = DevExpress.XtraGrid.Views.Grid.NewItemRowPosition.Top;
            this.gridViewTrades.OptionsView.ShowFooter = true;
            this.gridViewTrades.OptionsView.ShowGroupPanel = false;
            this.gridViewTrades.OptionsView.ShowVerticalLines = DevExpress.Utils.DefaultBoolean.False;
            this.gridViewTrades.RowHeight = 15;
            this.gridViewTrades.SortInfo.AddRange(new DevExpress.XtraGrid.Columns.GridColumnSortInfo[] {
            new DevExpress.XtraGrid.Columns.GridColumnSortInfo(this.colTransactionID, DevExpress.Data.ColumnSortOrder.Ascending)});
            this.gridViewTrades.RowCellStyle += new DevExpress.XtraGrid.Views.Grid.RowCellStyleEventHandler(this.gridViewTrades_RowCellStyle);
            this.gridViewTrades.RowStyle += new DevExpress.XtraGrid.Views.Grid.RowStyleEventHandler(this.gridViewTrades_RowStyle);
            this.gridViewTrades.PopupMenuShowing += new DevExpress.XtraGrid.Views.Grid.PopupMenuShowingEventHandler(this.gridViewTrades_PopupMenuShowing);
            this.gridViewTrades.ValidateRow += new DevExpress.XtraGrid.Views.Base.ValidateRowEventHandler(this.gridViewTrades_ValidateRow);
            this.gridViewTrades.RowUpdated += new DevExpress.XtraGrid.Views.Base.RowObjectEventHandler(this.gridViewTrades_RowUpdated);
            this.gridViewTrades.KeyDown += new System.Windows.Forms.KeyEventHandler(this.gridViewTrades_KeyDown);
            // 
            // colInstrumentID
            // 
            resources.ApplyResources(this.colInstrumentID, "colInstrumentID");
            this.colInstrumentID.ColumnEdit = this.repositoryItemGridLookUpEdit1;
            this.colInstrumentID.FieldName = "InstrumentID";
            this.colInstrumentID.Name = "colInstrumentID";
            this.colInstrumentID.SortMode = DevExpress.XtraGrid.ColumnSortMode.DisplayText;
            // 
            // repositoryItemGridLookUpEdit1
            // 
            resources.ApplyResources(this.repositoryItemGridLookUpEdit1, "repositoryItemGridLookUpEdit1");
            this.repositoryItemGridLookUpEdit1.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("repositoryItemGridLookUpEdit1.Buttons"))))});
            this.repositoryItemGridLookUpEdit1.DataSource = this.instrumentViewBindingSource;
            this.repositoryItemGridLookUpEdit1.DisplayMember = "Ticker";
            this.repositoryItemGridLookUpEdit1.Name = "repositoryItemGridLookUpEdit1";
            this.repositoryItemGridLookUpEdit1.PopupFormMinSize = new System.Drawing.Size(600, 200);
            this.repositoryItemGridLookUpEdit1.PopupView = this.repositoryItemGridLookUpEdit1View;
            this.repositoryItemGridLookUpEdit1.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemCurrencyEditor1,
            this.repositoryItemAssetCategory1,
            this.repositoryItemDateEdit4,
            this.repositoryItemOptionType2});
            this.repositoryItemGridLookUpEdit1.ValueMember = "ID";
            // 
            // instrumentViewBindingSource
            // 
            this.instrumentViewBindingSource.DataSource = typeof(PriraTor.View.InstrumentView);
            // 
            // repositoryItemGridLookUpEdit1View
            // 
            this.repositoryItemGridLookUpEdit1View.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colTicker,
            this.colDescription1,
            this.colUnderlyingSymbol1,
            this.colISOCurrencySymbol1,
            this.colType1,
            this.colMultiplier1,
            this.colExpirationDate1,
            this.colOptType,
            this.colStrike1});
            this.repositoryItemGridLookUpEdit1View.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFocus;
            this.repositoryItemGridLookUpEdit1View.Name = "repositoryItemGridLookUpEdit1View";
            this.repositoryItemGridLookUpEdit1View.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.repositoryItemGridLookUpEdit1View.OptionsView.ShowGroupPanel = false;
            // 
            // colTicker
            // 
            this.colTicker.FieldName = "Ticker";
            this.colTicker.Name = "colTicker";
            this.colTicker.SortMode = DevExpress.XtraGrid.ColumnSortMode.DisplayText;
            resources.ApplyResources(this.colTicker, "colTicker");
            // 
            // colDescription1
            // 
            this.colDescription1.FieldName = "Description";
            this.colDescription1.Name = "colDescription1";
            resources.ApplyResources(this.colDescription1, "colDescription1");
            // 
            // colUnderlyingSymbol1
            // 
            this.colUnderlyingSymbol1.FieldName = "UnderlyingSymbol";
            this.colUnderlyingSymbol1.Name = "colUnderlyingSymbol1";
            resources.ApplyResources(this.colUnderlyingSymbol1, "colUnderlyingSymbol1");
            // 
            // colISOCurrencySymbol1
            // 
            this.colISOCurrencySymbol1.ColumnEdit = this.repositoryItemCurrencyEditor1;
            this.colISOCurrencySymbol1.FieldName = "ISOCurrencySymbol";
            this.colISOCurrencySymbol1.Name = "colISOCurrencySymbol1";
            resources.ApplyResources(this.colISOCurrencySymbol1, "colISOCurrencySymbol1");
            // 
            // repositoryItemCurrencyEditor1
            // 
            resources.ApplyResources(this.repositoryItemCurrencyEditor1, "repositoryItemCurrencyEditor1");
            this.repositoryItemCurrencyEditor1.Name = "repositoryItemCurrencyEditor1";
            this.repositoryItemCurrencyEditor1.UseLongNames = false;
            this.repositoryItemCurrencyEditor1.UseSmallImagesOny = false;
            // 
            // colType1
            // 
            this.colType1.ColumnEdit = this.repositoryItemAssetCategory1;
            this.colType1.FieldName = "Type";
            this.colType1.Name = "colType1";
            resources.ApplyResources(this.colType1, "colType1");
            // 
            // repositoryItemAssetCategory1
            // 
            resources.ApplyResources(this.repositoryItemAssetCategory1, "repositoryItemAssetCategory1");
            this.repositoryItemAssetCategory1.Name = "repositoryItemAssetCategory1";
            this.repositoryItemAssetCategory1.ShowIndexAssetCategory = false;
            // 
            // colMultiplier1
            // 
            this.colMultiplier1.FieldName = "Multiplier";
            this.colMultiplier1.Name = "colMultiplier1";
            resources.ApplyResources(this.colMultiplier1, "colMultiplier1");
            // 
            // colExpirationDate1
            // 
            this.colExpirationDate1.ColumnEdit = this.repositoryItemDateEdit4;
            this.colExpirationDate1.FieldName = "ExpirationDate";
            this.colExpirationDate1.Name = "colExpirationDate1";
            resources.ApplyResources(this.colExpirationDate1, "colExpirationDate1");
            // 
            // repositoryItemDateEdit4
            // 
            resources.ApplyResources(this.repositoryItemDateEdit4, "repositoryItemDateEdit4");
            this.repositoryItemDateEdit4.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("repositoryItemDateEdit4.Buttons"))))});
            this.repositoryItemDateEdit4.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.repositoryItemDateEdit4.Name = "repositoryItemDateEdit4";
            // 
            // colOptType
            // 
            this.colOptType.ColumnEdit = this.repositoryItemOptionType2;
            this.colOptType.FieldName = "OptType";
            this.colOptType.Name = "colOptType";
            resources.ApplyResources(this.colOptType, "colOptType");
            // 
            // repositoryItemOptionType2
            // 
            resources.ApplyResources(this.repositoryItemOptionType2, "repositoryItemOptionType2");
            this.repositoryItemOptionType2.Name = "repositoryItemOptionType2";
            // 
            // colStrike1
            // 
            this.colStrike1.FieldName = "Strike";
            this.colStrike1.Name = "colStrike1";
            resources.ApplyResources(this.colStrike1, "colStrike1");
            // 
            // colDescription
            // 
            this.colDescription.AppearanceCell.Font = ((System.Drawing.Font)(resources.GetObject("colDescription.AppearanceCell.Font")));
            this.colDescription.AppearanceCell.Options.UseFont = true;
            this.colDescription.FieldName = "Description";
            this.colDescription.Name = "colDescription";
            resources.ApplyResources(this.colDescription, "colDescription");
            // 
            // colDate
            // 
            this.colDate.ColumnEdit = this.repositoryItemDateEdit5;
            this.colDate.DisplayFormat.FormatString = "G";
            this.colDate.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.colDate.FieldName = "Date";
            this.colDate.Name = "colDate";
            resources.ApplyResources(this.colDate, "colDate");
            // 
            // repositoryItemDateEdit5
            // 
            resources.ApplyResources(this.repositoryItemDateEdit5, "repositoryItemDateEdit5");
            this.repositoryItemDateEdit5.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("repositoryItemDateEdit5.Buttons"))))});
            this.repositoryItemDateEdit5.CalendarTimeEditing = DevExpress.Utils.DefaultBoolean.True;
            this.repositoryItemDateEdit5.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.repositoryItemDateEdit5.CalendarView = DevExpress.XtraEditors.Repository.CalendarView.Classic;
            this.repositoryItemDateEdit5.DisplayFormat.FormatString = "G";
            this.repositoryItemDateEdit5.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.repositoryItemDateEdit5.EditFormat.FormatString = "G";
            this.repositoryItemDateEdit5.EditFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.repositoryItemDateEdit5.Mask.EditMask = resources.GetString("repositoryItemDateEdit5.Mask.EditMask");
            this.repositoryItemDateEdit5.Name = "repositoryItemDateEdit5";
            this.repositoryItemDateEdit5.VistaDisplayMode = DevExpress.Utils.DefaultBoolean.True;
            // 
            // colTradeDirection
            // 
            resources.ApplyResources(this.colTradeDirection, "colTradeDirection");
            this.colTradeDirection.ColumnEdit = this.repositoryItemTradeDirection1;
            this.colTradeDirection.FieldName = "TradeDirection";
            this.colTradeDirection.Name = "colTradeDirection";
            // 
            // repositoryItemTradeDirection1
            // 
            resources.ApplyResources(this.repositoryItemTradeDirection1, "repositoryItemTradeDirection1");
            this.repositoryItemTradeDirection1.Name = "repositoryItemTradeDirection1";
            // 
            // colType
            // 
            this.colType.AppearanceHeader.Options.UseTextOptions = true;
            this.colType.AppearanceHeader.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.colType.ColumnEdit = this.repositoryItemImageComboBoxType;
            this.colType.FieldName = "Type";
            this.colType.Name = "colType";
            resources.ApplyResources(this.colType, "colType");
            // 
            // repositoryItemImageComboBoxType
            // 
            resources.ApplyResources(this.repositoryItemImageComboBoxType, "repositoryItemImageComboBoxType");
            this.repositoryItemImageComboBoxType.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("repositoryItemImageComboBoxType.Buttons"))))});
            this.repositoryItemImageComboBoxType.DropDownRows = 8;
            this.repositoryItemImageComboBoxType.Name = "repositoryItemImageComboBoxType";
            this.repositoryItemImageComboBoxType.ShowIndexAssetCategory = false;
            // 
            // colShares
            // 
            resources.ApplyResources(this.colShares, "colShares");
            this.colShares.DisplayFormat.FormatString = "G29";
            this.colShares.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Custom;
            this.colShares.FieldName = "Shares";
            this.colShares.Name = "colShares";
            // 
            // colUnderlyingSymbol
            // 
            this.colUnderlyingSymbol.FieldName = "UnderlyingSymbol";
            this.colUnderlyingSymbol.Name = "colUnderlyingSymbol";
            resources.ApplyResources(this.colUnderlyingSymbol, "colUnderlyingSymbol");
            // 
            // colPrice
            // 
            this.colPrice.ColumnEdit = this.repositoryItemPriceTextEdit1;
            this.colPrice.FieldName = "Price";
            this.colPrice.Name = "colPrice";
            resources.ApplyResources(this.colPrice, "colPrice");
            // 
            // repositoryItemPriceTextEdit1
            // 
            resources.ApplyResources(this.repositoryItemPriceTextEdit1, "repositoryItemPriceTextEdit1");
            this.repositoryItemPriceTextEdit1.FormatSettings = null;
            this.repositoryItemPriceTextEdit1.Name = "repositoryItemPriceTextEdit1";
            // 
            // colPriceInBase
            // 
            this.colPriceInBase.ColumnEdit = this.repositoryItemPriceTextEdit1;
            this.colPriceInBase.FieldName = "PriceInBase";
            this.colPriceInBase.Name = "colPriceInBase";
            resources.ApplyResources(this.colPriceInBase, "colPriceInBase");
            // 
            // colCommission
            // 
            this.colCommission.FieldName = "Commission";
            this.colCommission.Name = "colCommission";
            resources.ApplyResources(this.colCommission, "colCommission");
            // 
            // colCommissionInBase
            // 
            this.colCommissionInBase.ColumnEdit = this.repositoryItemPriceTextEdit1;
            this.colCommissionInBase.FieldName = "CommissionInBase";
            this.colCommissionInBase.Name = "colCommissionInBase";
            resources.ApplyResources(this.colCommissionInBase, "colCommissionInBase");
            // 
            // colAmount
            // 
            this.colAmount.ColumnEdit = this.repositoryItemPriceTextEdit1;
            this.colAmount.FieldName = "Amount";
            this.colAmount.Name = "colAmount";
            this.colAmount.OptionsColumn.ReadOnly = true;
            resources.ApplyResources(this.colAmount, "colAmount");
            // 
            // colAmountInBase
            // 
            this.colAmountInBase.ColumnEdit = this.repositoryItemPriceTextEdit1;
            this.colAmountInBase.FieldName = "AmountInBase";
            this.colAmountInBase.Name = "colAmountInBase";
            resources.ApplyResources(this.colAmountInBase, "colAmountInBase");
            // 
            // colMultiplier
            // 
            this.colMultiplier.DisplayFormat.FormatString = "G29";
            this.colMultiplier.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Custom;
            this.colMultiplier.FieldName = "Multiplier";
            this.colMultiplier.Name = "colMultiplier";
            resources.ApplyResources(this.colMultiplier, "colMultiplier");
            // 
            // colRate
            // 
            this.colRate.ColumnEdit = this.repositoryItemPriceTextEdit1;
            this.colRate.FieldName = "ExchangeRateToBase";
            this.colRate.Name = "colRate";
            resources.ApplyResources(this.colRate, "colRate");
            // 
            // colExchange
            // 
            this.colExchange.FieldName = "Exchange";
            this.colExchange.Name = "colExchange";
            resources.ApplyResources(this.colExchange, "colExchange");
            // 
            // colExpirationDate
            // 
            this.colExpirationDate.ColumnEdit = this.repositoryItemDateEdit3;
            this.colExpirationDate.DisplayFormat.FormatString = "g";
            this.colExpirationDate.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.colExpirationDate.FieldName = "ExpirationDate";
            this.colExpirationDate.Name = "colExpirationDate";
            resources.ApplyResources(this.colExpirationDate, "colExpirationDate");
            // 
            // repositoryItemDateEdit3
            // 
            resources.ApplyResources(this.repositoryItemDateEdit3, "repositoryItemDateEdit3");
            this.repositoryItemDateEdit3.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("repositoryItemDateEdit3.Buttons"))))});
            this.repositoryItemDateEdit3.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.repositoryItemDateEdit3.Name = "repositoryItemDateEdit3";
            // 
            // colTags
            // 
            resources.ApplyResources(this.colTags, "colTags");
            this.colTags.ColumnEdit = this.repositoryItemTagEdit;
            this.colTags.FieldName = "TagsAsString";
            this.colTags.FilterMode = DevExpress.XtraGrid.ColumnFilterMode.DisplayText;
            this.colTags.Name = "colTags";
            this.colTags.UnboundType = DevExpress.Data.UnboundColumnType.Object;
            // 
            // repositoryItemTagEdit
            // 
            resources.ApplyResources(this.repositoryItemTagEdit, "repositoryItemTagEdit");
            this.repositoryItemTagEdit.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("repositoryItemTagEdit.Buttons"))))});
            this.repositoryItemTagEdit.Name = "repositoryItemTagEdit";
            this.repositoryItemTagEdit.PopupControl = this.popupContainerControl1;
            this.repositoryItemTagEdit.ShowDropDown = DevExpress.XtraEditors.Controls.ShowDropDown.Never;
            this.repositoryItemTagEdit.CloseUp += new DevExpress.XtraEditors.Controls.CloseUpEventHandler(this.repositoryItemTagEdit_CloseUp);
            this.repositoryItemTagEdit.Popup += new System.EventHandler(this.repositoryItemTagEdit_Popup);
            this.repositoryItemTagEdit.EditValueChanged += new System.EventHandler(this.repositoryItem_EditValueChanged);
            // 
            // popupContainerControl1
            // 
            this.popupContainerControl1.Controls.Add(this.tagsSelectorControl1);
            resources.ApplyResources(this.popupContainerControl1, "popupContainerControl1");
            this.popupContainerControl1.Name = "popupContainerControl1";
            // 
            // tagsSelectorControl1
            // 
            this.tagsSelectorControl1.AllowDrop = true;
            this.tagsSelectorControl1.SetAllTags(new string[0]);
            resources.ApplyResources(this.tagsSelectorControl1, "tagsSelectorControl1");
            this.tagsSelectorControl1.Name = "tagsSelectorControl1";
            this.tagsSelectorControl1.SetSelectedTags(new string[0]);
            // 
            // colOptionType
            // 
            resources.ApplyResources(this.colOptionType, "colOptionType");
            this.colOptionType.ColumnEdit = this.repositoryItemOptionType1;
            this.colOptionType.FieldName = "OptType";
            this.colOptionType.Name = "colOptionType";
            // 
            // repositoryItemOptionType1
            // 
            resources.ApplyResources(this.repositoryItemOptionType1, "repositoryItemOptionType1");
            this.repositoryItemOptionType1.Name = "repositoryItemOptionType1";
            // 
            // colStrike
            // 
            this.colStrike.DisplayFormat.FormatString = "G29";
            this.colStrike.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Custom;
            this.colStrike.FieldName = "Strike";
            this.colStrike.Name = "colStrike";
            resources.ApplyResources(this.colStrike, "colStrike");
            // 
            // colTransactionID
            // 
            this.colTransactionID.FieldName = "TransactionID";
            this.colTransactionID.Name = "colTransactionID";
            resources.ApplyResources(this.colTransactionID, "colTransactionID");
            // 
            // colISOCurrencySymbol
            // 
            this.colISOCurrencySymbol.ColumnEdit = this.repositoryItemCurrencyComboBox;
            this.colISOCurrencySymbol.FieldName = "ISOCurrencySymbol";
            this.colISOCurrencySymbol.Name = "colISOCurrencySymbol";
            resources.ApplyResources(this.colISOCurrencySymbol, "colISOCurrencySymbol");
            // 
            // repositoryItemCurrencyComboBox
            // 
            resources.ApplyResources(this.repositoryItemCurrencyComboBox, "repositoryItemCurrencyComboBox");
            this.repositoryItemCurrencyComboBox.Name = "repositoryItemCurrencyComboBox";
            this.repositoryItemCurrencyComboBox.UseLongNames = true;
            this.repositoryItemCurrencyComboBox.UseSmallImagesOny = true;
            // 
            // colNotes
            // 
            this.colNotes.ColumnEdit = this.repositoryItemNotesEdit;
            this.colNotes.FieldName = "Notes";
            this.colNotes.Name = "colNotes";
            this.colNotes.UnboundType = DevExpress.Data.UnboundColumnType.Object;
            resources.ApplyResources(this.colNotes, "colNotes");
            // 
            // repositoryItemNotesEdit
            // 
            resources.ApplyResources(this.repositoryItemNotesEdit, "repositoryItemNotesEdit");
            this.repositoryItemNotesEdit.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("repositoryItemNotesEdit.Buttons"))))});
            this.repositoryItemNotesEdit.Name = "repositoryItemNotesEdit";
            this.repositoryItemNotesEdit.PopupControl = this.popupContainerControlNotes;
            this.repositoryItemNotesEdit.ShowDropDown = DevExpress.XtraEditors.Controls.ShowDropDown.Never;
            this.repositoryItemNotesEdit.CloseUp += new DevExpress.XtraEditors.Controls.CloseUpEventHandler(this.repositoryItemNotesEdit_CloseUp);
            this.repositoryItemNotesEdit.Popup += new System.EventHandler(this.repositoryItemNotesEdit_Popup);
            this.repositoryItemNotesEdit.EditValueChanged += new System.EventHandler(this.repositoryItem_EditValueChanged);
            // 
            // popupContainerControlNotes
            // 
            this.popupContainerControlNotes.Controls.Add(this.textBoxPopupNotes);
            resources.ApplyResources(this.popupContainerControlNotes, "popupContainerControlNotes");
            this.popupContainerControlNotes.Name = "popupContainerControlNotes";
            // 
            // textBoxPopupNotes
            // 
            this.textBoxPopupNotes.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.textBoxPopupNotes, "textBoxPopupNotes");
            this.textBoxPopupNotes.Name = "textBoxPopupNotes";
            // 
            // colAccountID
            // 
            this.colAccountID.ColumnEdit = this.repositoryItemGridLookUpEdit2;
            this.colAccountID.FieldName = "AccountID";
            this.colAccountID.Name = "colAccountID";
            resources.ApplyResources(this.colAccountID, "colAccountID");
            // 
            // repositoryItemGridLookUpEdit2
            // 
            resources.ApplyResources(this.repositoryItemGridLookUpEdit2, "repositoryItemGridLookUpEdit2");
            this.repositoryItemGridLookUpEdit2.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("repositoryItemGridLookUpEdit2.Buttons"))))});
            this.repositoryItemGridLookUpEdit2.DataSource = this.accountViewBindingSource;
            this.repositoryItemGridLookUpEdit2.DisplayMember = "Name";
            this.repositoryItemGridLookUpEdit2.Name = "repositoryItemGridLookUpEdit2";
            this.repositoryItemGridLookUpEdit2.PopupView = this.repositoryItemGridLookUpEdit2View;
            this.repositoryItemGridLookUpEdit2.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemCurrencyEditor2});
            this.repositoryItemGridLookUpEdit2.ValueMember = "ID";
            // 
            // accountViewBindingSource
            // 
            this.accountViewBindingSource.DataSource = typeof(PriraTor.View.AccountView);
            // 
            // repositoryItemGridLookUpEdit2View
            // 
            this.repositoryItemGridLookUpEdit2View.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colAccountID1,
            this.colBaseCurrency,
            this.colName});
            this.repositoryItemGridLookUpEdit2View.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFocus;
            this.repositoryItemGridLookUpEdit2View.Name = "repositoryItemGridLookUpEdit2View";
            this.repositoryItemGridLookUpEdit2View.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.repositoryItemGridLookUpEdit2View.OptionsView.ShowGroupPanel = false;
            // 
            // colAccountID1
            // 
            this.colAccountID1.FieldName = "AccountID";
            this.colAccountID1.Name = "colAccountID1";
            resources.ApplyResources(this.colAccountID1, "colAccountID1");
            // 
            // colBaseCurrency
            // 
            this.colBaseCurrency.ColumnEdit = this.repositoryItemCurrencyEditor2;
            this.colBaseCurrency.FieldName = "BaseCurrency";
            this.colBaseCurrency.Name = "colBaseCurrency";
            this.colBaseCurrency.OptionsColumn.ReadOnly = true;
            resources.ApplyResources(this.colBaseCurrency, "colBaseCurrency");
            // 
            // repositoryItemCurrencyEditor2
            // 
            resources.ApplyResources(this.repositoryItemCurrencyEditor2, "repositoryItemCurrencyEditor2");
            this.repositoryItemCurrencyEditor2.Name = "repositoryItemCurrencyEditor2";
            this.repositoryItemCurrencyEditor2.UseLongNames = false;
            this.repositoryItemCurrencyEditor2.UseSmallImagesOny = false;
            // 
            // colName
            // 
            this.colName.FieldName = "Name";
            this.colName.Name = "colName";
            resources.ApplyResources(this.colName, "colName");
            // 
            // colConID
            // 
            this.colConID.FieldName = "ConID";
            this.colConID.Name = "colConID";
            resources.ApplyResources(this.colConID, "colConID");
            this.colConID.OptionsColumn.AllowEdit = false;
            this.colConID.OptionsColumn.ReadOnly = true;
            // 
            // barManager1
            // 
            this.barManager1.DockControls.Add(this.barDockControlTop);
            this.barManager1.DockControls.Add(this.barDockControlBottom);
            this.barManager1.DockControls.Add(this.barDockControlLeft);
            this.barManager1.DockControls.Add(this.barDockControlRight);
            this.barManager1.Form = this;
            this.barManager1.Images = this.imageCollection1;
            this.barManager1.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.barButtonItem1,
            this.barStaticItem1,
            this.barButtonItemGoToInstruments,
            this.barButtonItemCreateTrade,
            this.barButtonItemUpdateConversionRate,
            this.barCheckItemHidden,
            this.barSubItemSetTag,
            this.barButtonItem2,
            this.barButtonItemDeleteTrades,
            this.barButtonItemClearTag});
            this.barManager1.MaxItemId = 23;
            this.barManager1.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemTextEdit1,
            this.repositoryItemDateEdit1,
            this.repositoryItemTextEdit2,
            this.repositoryItemTimeEdit1,
            this.repositoryItemDateEdit2,
            this.repositoryItemComboBoxPeriod,
            this.repositoryItemComboBoxDateIntervals,
            this.repositoryItemPriceTextEdit1,
            this.repositoryItemComboBox4});
            // 
            // barDockControlTop
            // 
            this.barDockControlTop.CausesValidation = false;
            resources.ApplyResources(this.barDockControlTop, "barDockControlTop");
            this.barDockControlTop.Manager = this.barManager1;
            // 
            // barDockControlBottom
            // 
            this.barDockControlBottom.CausesValidation = false;
            resources.ApplyResources(this.barDockControlBottom, "barDockControlBottom");
            this.barDockControlBottom.Manager = this.barManager1;
            // 
            // barDockControlLeft
            // 
            this.barDockControlLeft.CausesValidation = false;
            resources.ApplyResources(this.barDockControlLeft, "barDockControlLeft");
            this.barDockControlLeft.Manager = this.barManager1;
            // 
            // barDockControlRight
            // 
            this.barDockControlRight.CausesValidation = false;
            resources.ApplyResources(this.barDockControlRight, "barDockControlRight");
            this.barDockControlRight.Manager = this.barManager1;
            // 
            // imageCollection1
            // 
            this.imageCollection1.ImageStream = ((DevExpress.Utils.ImageCollectionStreamer)(resources.GetObject("imageCollection1.ImageStream")));
            resources.ApplyResources(this.imageCollection1, "imageCollection1");
            this.imageCollection1.Images.SetKeyName(0, "funnel_preferences.png");
            this.imageCollection1.Images.SetKeyName(1, "navigate_left.png");
            this.imageCollection1.Images.SetKeyName(2, "navigate_right.png");
            this.imageCollection1.Images.SetKeyName(3, "funnel_preferences.png_144DPI");
            this.imageCollection1.Images.SetKeyName(4, "navigate_left.png_144DPI");
            this.imageCollection1.Images.SetKeyName(5, "navigate_right.png_144DPI");
            this.imageCollection1.Images.SetKeyName(6, "funnel_preferences.png_192DPI");
            this.imageCollection1.Images.SetKeyName(7, "navigate_left.png_192DPI");
            this.imageCollection1.Images.SetKeyName(8, "navigate_right.png_192DPI");
            this.imageCollection1.IsDpiAware = DevExpress.Utils.DefaultBoolean.True;
            // 
            // barButtonItem1
            // 
            this.barButtonItem1.Id = 0;
            this.barButtonItem1.Name = "barButtonItem1";
            resources.ApplyResources(this.barButtonItem1, "barButtonItem1");
            // 
            // barStaticItem1
            // 
            this.barStaticItem1.Border = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            resources.ApplyResources(this.barStaticItem1, "barStaticItem1");
            this.barStaticItem1.Id = 12;
            this.barStaticItem1.Name = "barStaticItem1";
            // 
            // barButtonItemGoToInstruments
            // 
            resources.ApplyResources(this.barButtonItemGoToInstruments, "barButtonItemGoToInstruments");
            this.barButtonItemGoToInstruments.Id = 15;
            this.barButtonItemGoToInstruments.Name = "barButtonItemGoToInstruments";
            this.barButtonItemGoToInstruments.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItemGoToInstruments_ItemClick);
            // 
            // barButtonItemCreateTrade
            // 
            resources.ApplyResources(this.barButtonItemCreateTrade, "barButtonItemCreateTrade");
            this.barButtonItemCreateTrade.Id = 16;
            this.barButtonItemCreateTrade.Name = "barButtonItemCreateTrade";
            this.barButtonItemCreateTrade.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItemCreateTrade_ItemClick);
            // 
            // barButtonItemUpdateConversionRate
            // 
            resources.ApplyResources(this.barButtonItemUpdateConversionRate, "barButtonItemUpdateConversionRate");
            this.barButtonItemUpdateConversionRate.Id = 17;
            this.barButtonItemUpdateConversionRate.Name = "barButtonItemUpdateConversionRate";
            this.barButtonItemUpdateConversionRate.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItemUpdateConversionRate_ItemClick);
            // 
            // barCheckItemHidden
            // 
            resources.ApplyResources(this.barCheckItemHidden, "barCheckItemHidden");
            this.barCheckItemHidden.Id = 18;
            this.barCheckItemHidden.Name = "barCheckItemHidden";
            this.barCheckItemHidden.CheckedChanged += new DevExpress.XtraBars.ItemClickEventHandler(this.barCheckItemHidden_CheckedChanged);
            // 
            // barSubItemSetTag
            // 
            resources.ApplyResources(this.barSubItemSetTag, "barSubItemSetTag");
            this.barSubItemSetTag.Id = 19;
            this.barSubItemSetTag.Name = "barSubItemSetTag";
            // 
            // barButtonItem2
            // 
            resources.ApplyResources(this.barButtonItem2, "barButtonItem2");
            this.barButtonItem2.Id = 20;
            this.barButtonItem2.Name = "barButtonItem2";
            // 
            // barButtonItemDeleteTrades
            // 
            resources.ApplyResources(this.barButtonItemDeleteTrades, "barButtonItemDeleteTrades");
            this.barButtonItemDeleteTrades.Id = 21;
            this.barButtonItemDeleteTrades.Name = "barButtonItemDeleteTrades";
            this.barButtonItemDeleteTrades.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItemDeleteTrades_ItemClick);
            // 
            // barButtonItemClearTag
            // 
            resources.ApplyResources(this.barButtonItemClearTag, "barButtonItemClearTag");
            this.barButtonItemClearTag.Id = 22;
            this.barButtonItemClearTag.Name = "barButtonItemClearTag";
            this.barButtonItemClearTag.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barButtonItemClearTag_ItemClick);
            // 
            // repositoryItemTextEdit1
            // 
            resources.ApplyResources(this.repositoryItemTextEdit1, "repositoryItemTextEdit1");
            this.repositoryItemTextEdit1.Name = "repositoryItemTextEdit1";
            // 
            // repositoryItemDateEdit1
            // 
            resources.ApplyResources(this.repositoryItemDateEdit1, "repositoryItemDateEdit1");
            this.repositoryItemDateEdit1.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("repositoryItemDateEdit1.Buttons"))))});
            this.repositoryItemDateEdit1.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.repositoryItemDateEdit1.Name = "repositoryItemDateEdit1";
            // 
            // repositoryItemTextEdit2
            // 
            resources.ApplyResources(this.repositoryItemTextEdit2, "repositoryItemTextEdit2");
            this.repositoryItemTextEdit2.Name = "repositoryItemTextEdit2";
            // 
            // repositoryItemTimeEdit1
            // 
            resources.ApplyResources(this.repositoryItemTimeEdit1, "repositoryItemTimeEdit1");
            this.repositoryItemTimeEdit1.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.repositoryItemTimeEdit1.Name = "repositoryItemTimeEdit1";
            // 
            // repositoryItemDateEdit2
            // 
            resources.ApplyResources(this.repositoryItemDateEdit2, "repositoryItemDateEdit2");
            this.repositoryItemDateEdit2.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("repositoryItemDateEdit2.Buttons"))))});
            this.repositoryItemDateEdit2.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.repositoryItemDateEdit2.Name = "repositoryItemDateEdit2";
            // 
            // repositoryItemComboBoxPeriod
            // 
            resources.ApplyResources(this.repositoryItemComboBoxPeriod, "repositoryItemComboBoxPeriod");
            this.repositoryItemComboBoxPeriod.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("repositoryItemComboBoxPeriod.Buttons"))))});
            this.repositoryItemComboBoxPeriod.Name = "repositoryItemComboBoxPeriod";
            this.repositoryItemComboBoxPeriod.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            // 
            // repositoryItemComboBoxDateIntervals
            // 
            resources.ApplyResources(this.repositoryItemComboBoxDateIntervals, "repositoryItemComboBoxDateIntervals");
            this.repositoryItemComboBoxDateIntervals.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("repositoryItemComboBoxDateIntervals.Buttons"))))});
            this.repositoryItemComboBoxDateIntervals.DropDownRows = 11;
            this.repositoryItemComboBoxDateIntervals.Name = "repositoryItemComboBoxDateIntervals";
            this.repositoryItemComboBoxDateIntervals.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            // 
            // repositoryItemComboBox4
            // 
            resources.ApplyResources(this.repositoryItemComboBox4, "repositoryItemComboBox4");
            this.repositoryItemComboBox4.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("repositoryItemComboBox4.Buttons"))))});
            this.repositoryItemComboBox4.Name = "repositoryItemComboBox4";
            // 
            // popupMenu1
            // 
            this.popupMenu1.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItemGoToInstruments),
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItemCreateTrade),
            new DevExpress.XtraBars.LinkPersistInfo(this.barCheckItemHidden),
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItemDeleteTrades),
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItemUpdateConversionRate, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.barSubItemSetTag, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItemClearTag)});
            this.popupMenu1.Manager = this.barManager1;
            this.popupMenu1.Name = "popupMenu1";
            this.popupMenu1.BeforePopup += new System.ComponentModel.CancelEventHandler(this.popupMenu1_BeforePopup);
            // 
            // TradeListDockContent
            // 
            this.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("TradeListDockContent.Appearance.BackColor")));
            this.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("TradeListDockContent.Appearance.Font")));
            this.Appearance.ForeColor = ((System.Drawing.Color)(resources.GetObject("TradeListDockContent.Appearance.ForeColor")));
            this.Appearance.Options.UseBackColor = true;
            this.Appearance.Options.UseFont = true;
            this.Appearance.Options.UseForeColor = true;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.popupContainerControlNotes);
            this.Controls.Add(this.popupContainerControl1);
            this.Controls.Add(this.gridControlTrades);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.Name = "TradeListDockContent";
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.TradeListDockContent_HelpRequested);
            this.Controls.SetChildIndex(this.barDockControlTop, 0);
            this.Controls.SetChildIndex(this.barDockControlBottom, 0);
            this.Controls.SetChildIndex(this.barDockControlRight, 0);
            this.Controls.SetChildIndex(this.barDockControlLeft, 0);
            this.Controls.SetChildIndex(this.progressPanel1, 0);
            this.Controls.SetChildIndex(this.gridControlTrades, 0);
            this.Controls.SetChildIndex(this.popupContainerControl1, 0);
            this.Controls.SetChildIndex(this.popupContainerControlNotes, 0);
            ((System.ComponentModel.ISupportInitialize)(this.gridControlTrades)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tradeBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewTrades)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemGridLookUpEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.instrumentViewBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemGridLookUpEdit1View)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCurrencyEditor1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemAssetCategory1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemDateEdit4.CalendarTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemDateEdit4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemOptionType2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemDateEdit5.CalendarTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemDateEdit5)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTradeDirection1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemImageComboBoxType)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemPriceTextEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemDateEdit3.CalendarTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemDateEdit3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTagEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupContainerControl1)).EndInit();
            this.popupContainerControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemOptionType1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCurrencyComboBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemNotesEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupContainerControlNotes)).EndInit();
            this.popupContainerControlNotes.ResumeLayout(false);
            this.popupContainerControlNotes.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemGridLookUpEdit2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.accountViewBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemGridLookUpEdit2View)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCurrencyEditor2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.imageCollection1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemDateEdit1.CalendarTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemDateEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTimeEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemDateEdit2.CalendarTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemDateEdit2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBoxPeriod)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBoxDateIntervals)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBox4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupMenu1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.ComponentModel.IContainer components;
        /// <summary>
        /// AllowNew is on and its DataSource starts as the TradeView type; UpdateTrades replaces it
        /// with the loaded list.
        /// </summary>
        private BindingSource tradeBindingSource;
        private DevExpress.XtraGrid.GridControl gridControlTrades;
        /// <summary>
        /// Multi-select, sorted by TransactionID ascending, with the new-item row at the top.
        /// </summary>
        private GridView gridViewTrades;
        private GridColumn colPrice;
        /// <summary>
        /// Read-only from InitializeComponent, and coloured by sign in gridViewTrades_RowCellStyle.
        /// </summary>
        private GridColumn colAmount;
        private GridColumn colCommission;
        private GridColumn colExchange;
        /// <summary>
        /// Shown with the "G" format: short date followed by long time.
        /// </summary>
        private GridColumn colDate;
        private GridColumn colMultiplier;
        private GridColumn colType;
        private GridColumn colExpirationDate;
        private GridColumn colOptionType;
        private GridColumn colStrike;
        private GridColumn colDescription;
        /// <summary>
        /// Bound to TagsAsString; the name "colTags" is matched in ManualModification to keep it
        /// editable.
        /// </summary>
        private GridColumn colTags;
        private GridColumn colTransactionID;
        private GridColumn colPriceInBase;
        private GridColumn colAmountInBase;
        private GridColumn colCommissionInBase;
        private GridColumn colUnderlyingSymbol;
        /// <summary>
        /// ShowDropDown Never means the tag popup opens only from its button, not by clicking the
        /// cell.
        /// </summary>
        private RepositoryItemPopupContainerEdit repositoryItemTagEdit;
        private DevExpress.XtraEditors.PopupContainerControl popupContainerControl1;
        private TagsSelectorControl tagsSelectorControl1;
        private DevExpress.XtraEditors.PopupContainerControl popupContainerControlNotes;
        /// <summary>
        /// One text box serves the notes popup for every row; it is loaded on Popup and read on
        /// CloseUp.
        /// </summary>
        private System.Windows.Forms.TextBox textBoxPopupNotes;
        private RepositoryItemPopupContainerEdit repositoryItemNotesEdit;
        private PriraTor.DomainControls.RepositoryEditors.RepositoryItemAssetCategory repositoryItemImageComboBoxType;
        private GridColumn colISOCurrencySymbol;
        /// <summary>
        /// MaxItemId is 23, which the runtime tag items stay above by starting at 201.
        /// </summary>
        private DevExpress.XtraBars.BarManager barManager1;
        private RepositoryItemTextEdit repositoryItemTextEdit1;
        private RepositoryItemDateEdit repositoryItemDateEdit1;
        private DevExpress.XtraBars.BarButtonItem barButtonItem1;
        private RepositoryItemComboBox repositoryItemComboBoxDateIntervals;
        private RepositoryItemDateEdit repositoryItemDateEdit2;
        private RepositoryItemComboBox repositoryItemComboBoxPeriod;
        private RepositoryItemComboBox repositoryItemComboBox4;
        private RepositoryItemTextEdit repositoryItemTextEdit2;
        private RepositoryItemTimeEdit repositoryItemTimeEdit1;
        private DevExpress.Utils.ImageCollection imageCollection1;
        private DevExpress.XtraBars.BarStaticItem barStaticItem1;
        private PriraTor.DomainControls.RepositoryEditors.RepositoryItemCurrencyEditor repositoryItemCurrencyComboBox;
        /// <summary>
        /// Bound to ExchangeRateToBase, the value the conversion-rate command writes.
        /// </summary>
        private GridColumn colRate;
        private PriraTor.DomainControls.RepositoryEditors.RepositoryItemOptionType repositoryItemOptionType1;
        private GridColumn colTradeDirection;
        private PriraTor.DomainControls.RepositoryEditors.RepositoryItemTradeDirection repositoryItemTradeDirection1;
        private DevExpress.XtraBars.BarButtonItem barButtonItemGoToInstruments;
        /// <summary>
        /// Its links follow the order set in InitializeComponent; BeforePopup rebuilds the Set Tag
        /// submenu each time it opens.
        /// </summary>
        private DevExpress.XtraBars.PopupMenu popupMenu1;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        /// <summary>
        /// Its FormatSettings come from LookAndFeelSettings in the constructor and again on each
        /// settings change.
        /// </summary>
        private PriraTor.DomainControls.RepositoryEditors.RepositoryItemPriceTextEdit repositoryItemPriceTextEdit1;
        private RepositoryItemDateEdit repositoryItemDateEdit3;
        private DevExpress.XtraBars.BarButtonItem barButtonItemCreateTrade;
        private GridColumn colInstrumentID;
        /// <summary>
        /// Stores an instrument ID and shows the ticker; its list holds only instruments whose type
        /// is not Undefined.
        /// </summary>
        private RepositoryItemGridLookUpEdit repositoryItemGridLookUpEdit1;
        private BindingSource instrumentViewBindingSource;
        private GridView repositoryItemGridLookUpEdit1View;
        private PriraTor.DomainControls.RepositoryEditors.RepositoryItemCurrencyEditor repositoryItemCurrencyEditor1;
        private PriraTor.DomainControls.RepositoryEditors.RepositoryItemAssetCategory repositoryItemAssetCategory1;
        private RepositoryItemDateEdit repositoryItemDateEdit4;
        private PriraTor.DomainControls.RepositoryEditors.RepositoryItemOptionType repositoryItemOptionType2;
        private GridColumn colTicker;
        private GridColumn colDescription1;
        private GridColumn colUnderlyingSymbol1;
        private GridColumn colISOCurrencySymbol1;
        private GridColumn colType1;
        private GridColumn colMultiplier1;
        private GridColumn colExpirationDate1;
        private GridColumn colOptType;
        private GridColumn colStrike1;
        private RepositoryItemDateEdit repositoryItemDateEdit5;
        private DevExpress.XtraBars.BarButtonItem barButtonItemUpdateConversionRate;
        private GridColumn colNotes;
        private DevExpress.XtraBars.BarCheckItem barCheckItemHidden;
        /// <summary>
        /// Uses the "G29" format, so a decimal 10.500 shows as 10.5, and it is coloured by sign.
        /// </summary>
        private GridColumn colShares;
        /// <summary>
        /// Has no items in InitializeComponent; its entries are created on every menu opening, one
        /// per tag.
        /// </summary>
        private DevExpress.XtraBars.BarSubItem barSubItemSetTag;
        private DevExpress.XtraBars.BarButtonItem barButtonItem2;
        private DevExpress.XtraBars.BarButtonItem barButtonItemDeleteTrades;
        private GridColumn colAccountID;
        /// <summary>
        /// Stores an account ID and shows the account name; it lists only non-virtual accounts.
        /// </summary>
        private RepositoryItemGridLookUpEdit repositoryItemGridLookUpEdit2;
        private BindingSource accountViewBindingSource;
        private GridView repositoryItemGridLookUpEdit2View;
        private PriraTor.DomainControls.RepositoryEditors.RepositoryItemCurrencyEditor repositoryItemCurrencyEditor2;
        private GridColumn colAccountID1;
        private GridColumn colBaseCurrency;
        private GridColumn colName;
        private PriraTor.DomainControls.RepositoryEditors.RepositoryItemQuantityTextEdit repositoryItemPriceTextEdit2;
        private DevExpress.XtraBars.BarButtonItem barButtonItemClearTag;
        /// <summary>
        /// Both AllowEdit false and ReadOnly are set, so the cell cannot even open an editor.
        /// </summary>
        private GridColumn colConID;
    }
}
