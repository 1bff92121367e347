/*
 * Loads every trade, groups those with the same instrument ID, share count and date, and shows
 * each group with more than one trade as a grid row through a binding source. The user ticks at
 * most one copy per row. The Delete button then starts a background task that deletes the ticked
 * trades, rebuilds all positions and raises the trades-changed event. A failure in that task is
 * reported in a message box on the UI thread. The constructor must store the services and build
 * the controls before it loads the duplicates.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;
using PriraTor.Framework.DbServices;
using PriraTor.Framework.ModelExtension;
using PriraTor.Framework.PositionAssignment;
using PriraTor.ServiceModel;

public sealed class RemoveDuplicatesForm : XtraForm
{
    /// <summary>
    /// Holds the rows built by LoadDuplicates and read again by Calculate. It is null until
    /// LoadDuplicates runs.
    /// </summary>
    private List<Modell> modells;

    private readonly IPositionAssignmentService positionAssignmentService;
    private readonly ITradeDatabaseService tradeDatabaseService;

    private readonly IUpdateService updateService;

    private IContainer components;
    private PanelControl panelControl1;
    private PanelControl panelControl2;
    private LabelControl labelControl1;
    private DevExpress.XtraGrid.GridControl gridControl1;
    private DevExpress.XtraGrid.Views.Grid.GridView gridView1;
    private BindingSource modellBindingSource;
    private GridColumn colTicker;
    private GridColumn colShares;
    private GridColumn colTradeDate;
    private GridColumn colItem1TransactionID;
    private GridColumn colDeleteItem1;
    private GridColumn colItem2TransactionID;
    private GridColumn colDeleteItem2;
    private SimpleButton simpleButtonDelete;
    private SimpleButton simpleButtonCancel;

    public RemoveDuplicatesForm(IPositionAssignmentService positionAssignmentService, ITradeDatabaseService tradeDatabaseService, IUpdateService updateService)
    {
        this.positionAssignmentService = positionAssignmentService;
        this.updateService = updateService;
        this.tradeDatabaseService = tradeDatabaseService;

        // Must run before LoadDuplicates, because the binding source that LoadDuplicates fills is
        // created here.
        InitializeComponent();
        LoadDuplicates();
    }

    public List<Modell> GetDuplicateGroups()
    {
        return modells;
    }

    /// <summary>
    /// Replacing the list here does not rebind the grid. Only LoadDuplicates hands the list to the
    /// binding source.
    /// </summary>
    public void SetDuplicateGroups(List<Modell> value)
    {
        modells = value;
    }

    public void LoadDuplicates()
    {
        // The result is only read here, not kept. Calling LoadDuplicates again rebuilds every row
        // from a fresh read, and ticked boxes are lost.
        var trades = tradeDatabaseService.GetAll();
        // Trades count as duplicates only when instrument ID, share count and date all match
        // exactly.
        var duplicates = trades.GroupBy(a => Tuple.Create(a.Instrument.ID, a.Shares, a.Date))
                               .Where(a => a.Count() > 1);

        // Each qualifying group becomes one row. For example, three trades with instrument 5, 100
        // shares and the same date make one row, with the first trade as Item1 and the last as
        // Item2.
        SetDuplicateGroups((from a in duplicates select new Modell(a)).ToList());

        modellBindingSource.DataSource = GetDuplicateGroups();
    }

    /// <summary>
    /// The continuation shows only the innermost exception's message. It is scheduled on the
    /// synchronization context captured when the button is clicked.
    /// </summary>
    private void SimpleButtonDelete_Click(object sender, EventArgs e)
    {
        // Runs the deletes on a worker thread so the dialog can close at once; the button's
        // DialogResult OK closes it without waiting.
        Task.Factory.StartNew(Calculate).ContinueWith(
            t => XtraMessageBox.Show(t.Exception.GetBaseException().Message, "Remove Duplicates", MessageBoxButtons.OK, MessageBoxIcon.Error),
            CancellationToken.None,
            TaskContinuationOptions.OnlyOnFaulted,
            TaskScheduler.FromCurrentSynchronizationContext());
    }

    protected override void Dispose(bool disposing)
    {
        // Disposing the container also disposes the binding source registered with it in
        // InitializeComponent.
        if (disposing && components != null)
        {
            components.Dispose();
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// Reads the delete flags the grid wrote into each row. It runs on a worker thread, so the
    /// services it calls are used off the UI thread.
    /// </summary>
    private void Calculate()
    {
        // Only rows with a ticked box are touched; groups left unticked keep all their trades.
        foreach (var modell in GetDuplicateGroups().Where(a => a.DeleteItem1 || a.DeleteItem2))
        {
            if (modell.DeleteItem1)
            {
                // The first member of the grouping is the trade shown in the Item1 Transaction ID
                // column.
                tradeDatabaseService.Delete(modell.Duplicates.First());
            }

            if (modell.DeleteItem2)
            {
                // A group of three or more trades exposes only its first and last copy, so any
                // middle copies are never offered for deletion.
                tradeDatabaseService.Delete(modell.Duplicates.Last());
            }
        }

        // Runs only after every delete, so positions are rebuilt once from the final trade set; it
        // then runs on the worker thread, not the UI thread.
        positionAssignmentService.RepartitionPositionsAll();
        // Raised after the repartition, so handlers of this event see the rebuilt positions.
        updateService.RaiseTradesChanged();
    }

    /// <summary>
    ///     Required method for Designer support - do not modify
    ///     the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.components = new Container();
        this.panelControl1 = new PanelControl();
        this.simpleButtonDelete = new SimpleButton();
        this.simpleButtonCancel = new SimpleButton();
        this.panelControl2 = new PanelControl();
        this.labelControl1 = new LabelControl();
        this.gridControl1 = new DevExpress.XtraGrid.GridControl();
        this.modellBindingSource = new BindingSource(this.components);
        this.gridView1 = new DevExpress.XtraGrid.Views.Grid.GridView();
        this.colTicker = new GridColumn();
        this.colShares = new GridColumn();
        this.colTradeDate = new GridColumn();
        this.colItem1TransactionID = new GridColumn();
        this.colDeleteItem1 = new GridColumn();
        this.colItem2TransactionID = new GridColumn();
        this.colDeleteItem2 = new GridColumn();
        ((ISupportInitialize) this.panelControl1).BeginInit();
        this.panelControl1.SuspendLayout();
        ((ISupportInitialize) this.panelControl2).BeginInit();
        this.panelControl2.SuspendLayout();
        ((ISupportInitialize) this.gridControl1).BeginInit();
        ((ISupportInitialize) this.modellBindingSource).BeginInit();
        ((ISupportInitialize) this.gridView1).BeginInit();
        this.SuspendLayout();
        // 
        // panelControl1
        // 
        this.panelControl1.Controls.Add(this.simpleButtonDelete);
        this.panelControl1.Controls.Add(this.simpleButtonCancel);
        this.panelControl1.Dock = DockStyle.Bottom;
        this.panelControl1.Location = new System.Drawing.Point(0, 466);
        this.panelControl1.Name = "panelControl1";
        this.panelControl1.Size = new System.Drawing.Size(951, 46);
        this.panelControl1.TabIndex = 0;
        // 
        // simpleButtonDelete
        // 
        this.simpleButtonDelete.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        this.simpleButtonDelete.DialogResult = DialogResult.OK;
        this.simpleButtonDelete.Location = new System.Drawing.Point(783, 11);
        this.simpleButtonDelete.Name = "simpleButtonDelete";
        this.simpleButtonDelete.Size = new System.Drawing.Size(75, 23);
        this.simpleButtonDelete.TabIndex = 1;
        this.simpleButtonDelete.Text = "Delete";
        this.simpleButtonDelete.Click += this.SimpleButtonDelete_Click;
        // 
        // simpleButtonCancel
        // 
        this.simpleButtonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        this.simpleButtonCancel.DialogResult = DialogResult.Cancel;
        this.simpleButtonCancel.Location = new System.Drawing.Point(864, 11);
        this.simpleButtonCancel.Name = "simpleButtonCancel";
        this.simpleButtonCancel.Size = new System.Drawing.Size(75, 23);
        this.simpleButtonCancel.TabIndex = 0;
        this.simpleButtonCancel.Text = "Cancel";
        // 
        // panelControl2
        // 
        this.panelControl2.Controls.Add(this.labelControl1);
        this.panelControl2.Dock = DockStyle.Top;
        this.panelControl2.Location = new System.Drawing.Point(0, 0);
        this.panelControl2.Name = "panelControl2";
        this.panelControl2.Size = new System.Drawing.Size(951, 57);
        this.panelControl2.TabIndex = 1;
        // 
        // labelControl1
        // 
        this.labelControl1.Location = new System.Drawing.Point(12, 22);
        this.labelControl1.Name = "labelControl1";
        this.labelControl1.Size = new System.Drawing.Size(91, 13);
        this.labelControl1.TabIndex = 0;
        this.labelControl1.Text = "Remove Duplicates";
        // 
        // gridControl1
        // 
        this.gridControl1.DataSource = this.modellBindingSource;
        this.gridControl1.Dock = DockStyle.Fill;
        this.gridControl1.Location = new System.Drawing.Point(0, 57);
        this.gridControl1.MainView = this.gridView1;
        this.gridControl1.Name = "gridControl1";
        this.gridControl1.Size = new System.Drawing.Size(951, 409);
        this.gridControl1.TabIndex = 2;
        this.gridControl1.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[]
        {
            this.gridView1
        });
        // 
        // modellBindingSource
        // 
        this.modellBindingSource.DataSource = typeof(Modell);
        // 
        // gridView1
        // 
        this.gridView1.Columns.AddRange(new[]
        {
            this.colTicker,
            this.colShares,
            this.colTradeDate,
            this.colItem1TransactionID,
            this.colDeleteItem1,
            this.colItem2TransactionID,
            this.colDeleteItem2
        });
        this.gridView1.GridControl = this.gridControl1;
        this.gridView1.Name = "gridView1";
        this.gridView1.OptionsView.ShowGroupPanel = false;
        // 
        // colTicker
        // 
        this.colTicker.Caption = "Ticker";
        this.colTicker.FieldName = "Ticker";
        this.colTicker.Name = "colTicker";
        this.colTicker.OptionsColumn.ReadOnly = true;
        this.colTicker.Visible = true;
        this.colTicker.VisibleIndex = 0;
        // 
        // colShares
        // 
        this.colShares.Caption = "Shares/Contracts";
        this.colShares.FieldName = "Shares";
        this.colShares.Name = "colShares";
        this.colShares.OptionsColumn.ReadOnly = true;
        this.colShares.Visible = true;
        this.colShares.VisibleIndex = 1;
        // 
        // colTradeDate
        // 
        this.colTradeDate.Caption = "Trade Date";
        this.colTradeDate.DisplayFormat.FormatString = "g";
        this.colTradeDate.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
        this.colTradeDate.FieldName = "TradeDate";
        this.colTradeDate.Name = "colTradeDate";
        this.colTradeDate.OptionsColumn.ReadOnly = true;
        this.colTradeDate.Visible = true;
        this.colTradeDate.VisibleIndex = 2;
        // 
        // colItem1TransactionID
        // 
        this.colItem1TransactionID.Caption = "Item1 Transaction ID";
        this.colItem1TransactionID.FieldName = "Item1TransactionID";
        this.colItem1TransactionID.Name = "colItem1TransactionID";
        this.colItem1TransactionID.OptionsColumn.ReadOnly = true;
        this.colItem1TransactionID.Visible = true;
        this.colItem1TransactionID.VisibleIndex = 3;
        // 
        // colDeleteItem1
        // 
        this.colDeleteItem1.Caption = "Delete 1";
        this.colDeleteItem1.FieldName = "DeleteItem1";
        this.colDeleteItem1.Name = "colDeleteItem1";
        this.colDeleteItem1.Visible = true;
        this.colDeleteItem1.VisibleIndex = 4;
        // 
        // colItem2TransactionID
        // 
        this.colItem2TransactionID.Caption = "Item2 Transaction ID";
        this.colItem2TransactionID.FieldName = "Item2TransactionID";
        this.colItem2TransactionID.Name = "colItem2TransactionID";
        this.colItem2TransactionID.OptionsColumn.ReadOnly = true;
        this.colItem2TransactionID.Visible = true;
        this.colItem2TransactionID.VisibleIndex = 5;
        // 
        // colDeleteItem2
        // 
        this.colDeleteItem2.Caption = "Delete 2";
        this.colDeleteItem2.FieldName = "DeleteItem2";
        this.colDeleteItem2.Name = "colDeleteItem2";
        this.colDeleteItem2.Visible = true;
        this.colDeleteItem2.VisibleIndex = 6;
        // 
        // RemoveDuplicatesForm
        // 
        this.Text = "Remove Duplicates";
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(951, 512);
        this.Controls.Add(this.gridControl1);
        this.Controls.Add(this.panelControl2);
        this.Controls.Add(this.panelControl1);
        this.Margin = new Padding(2);
        this.Name = "RemoveDuplicatesForm";
        this.ShowIcon = false;
        this.ShowInTaskbar = false;
        this.StartPosition = FormStartPosition.CenterParent;
        ((ISupportInitialize) this.panelControl1).EndInit();
        this.panelControl1.ResumeLayout(false);
        ((ISupportInitialize) this.panelControl2).EndInit();
        this.panelControl2.ResumeLayout(false);
        this.panelControl2.PerformLayout();
        ((ISupportInitialize) this.gridControl1).EndInit();
        ((ISupportInitialize) this.modellBindingSource).EndInit();
        ((ISupportInitialize) this.gridView1).EndInit();
        this.ResumeLayout(false);
    }

    /// <summary>
    /// One grid row per duplicate group, whose delete flags the user edits directly in the grid.
    /// </summary>
    public class Modell : INotifyPropertyChanged
    {
        /// <summary>
        /// The key is the instrument ID, share count and date tuple used in LoadDuplicates. Each
        /// group built there has at least two trades.
        /// </summary>
        private IGrouping<Tuple<long, decimal, DateTime>, TradeExt> duplicates;

        private bool deleteItem1;
        private bool deleteItem2;

        public Modell(IGrouping<Tuple<long, decimal, DateTime>, TradeExt> duplicates)
        {
            Duplicates = duplicates;
        }

        public IGrouping<Tuple<long, decimal, DateTime>, TradeExt> Duplicates
        {
            get => duplicates;
            private set => duplicates = value;
        }

        /// <summary>
        /// The first and last members of the grouping are the two copies shown as Item1 and Item2.
        /// </summary>
        public string Ticker => Duplicates.First().Instrument.Ticker;
        /// <summary>
        /// Shares and date come from the group key, which every member shares. Ticker is read from
        /// the first trade's instrument instead.
        /// </summary>
        public decimal Shares => Duplicates.Key.Item2;
        public DateTime TradeDate => Duplicates.Key.Item3;
        public string Item1TransactionID => Duplicates.First().TransactionID;
        public string Item2TransactionID => Duplicates.Last().TransactionID;

        public bool DeleteItem1
        {
            get => deleteItem1;
            set
            {
                // Ticking one copy unticks the other, so at most one copy per group is deleted and
                // a pair is never removed entirely.
                if (value)
                {
                    deleteItem2 = false;
                }

                deleteItem1 = value;

                // Both properties are raised because this setter may also have cleared the other
                // flag, and the grid must repaint both boxes.
                Notify(nameof(DeleteItem1));
                Notify(nameof(DeleteItem2));
            }
        }

        public bool DeleteItem2
        {
            get => deleteItem2;
            set
            {
                // Mirrors DeleteItem1: setting true clears the other flag, and setting false
                // leaves it unchanged.
                if (value)
                {
                    deleteItem1 = false;
                }

                deleteItem2 = value;

                Notify(nameof(DeleteItem2));
                Notify(nameof(DeleteItem1));
            }
        }

        /// <summary>
        /// The binding source subscribes to this event so that the grid repaints the check boxes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private void Notify(string property)
        {
            // With no subscriber, nothing is bound, so there is nothing to notify.
            if (PropertyChanged == null)
            {
                return;
            }

            PropertyChanged(this, new PropertyChangedEventArgs(property));
        }
    }
}
