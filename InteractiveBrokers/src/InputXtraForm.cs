/*
 * A settings dialog built on DevExpress editors: the caller fills the public properties, shows the
 * form, and reads the same properties back after the Create button closes it with DialogResult.OK,
 * or Cancel closes it with DialogResult.Cancel. Each property reads or writes its editor's Text or
 * Checked value directly, so the form keeps no separate copy of the values. A constructor flag
 * decides whether the four token and ID rows appear. InitializeComponent must run before any
 * property is used, since it creates the editors the properties wrap.
 */
using System.ComponentModel;
using System.Drawing;

namespace InteractiveBrokers
{
    public class InputXtraForm : DevExpress.XtraEditors.XtraForm
    {
        /// <summary>
        /// Backs the read-only TradeConfirms property; no editor on the form is bound to it.
        /// </summary>
        private bool _TradeConfirms;
        /// <summary>
        /// Released in Dispose only when it is not null.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private DevExpress.XtraEditors.PanelControl panelControlUp;
        private DevExpress.XtraEditors.LabelControl labelStrategy;
        private DevExpress.XtraEditors.PanelControl panelControldown;
        private DevExpress.XtraEditors.SimpleButton simpleButtonCreate;
        private DevExpress.XtraEditors.SimpleButton simpleButtonCancel;
        private DevExpress.XtraLayout.LayoutControl layoutControl1;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup1;
        private DevExpress.XtraEditors.TextEdit textEditToken;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItemToken;
        private DevExpress.XtraEditors.TextEdit textEditLast30Days;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItemLast30Days;
        private DevExpress.XtraEditors.TextEdit textEditLast365Days;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItemLast365Days;
        private DevExpress.XtraEditors.TextEdit textEditTradeConfirmsFlex;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItemTradeConfirmsFlex;
        private DevExpress.XtraEditors.CheckEdit checkEditremoveXetraLastChar;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem5;
        private DevExpress.XtraEditors.CheckEdit checkEditOrderType;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem6;
        private DevExpress.XtraEditors.CheckEdit checkEditDebugMode;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem7;
        private DevExpress.XtraEditors.TextEdit textEditAccountID;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem1;
        private DevExpress.XtraEditors.CheckEdit checkEditOrderReference;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem1;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem2;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem2;
        private DevExpress.XtraEditors.CheckEdit checkEditTraderID;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem3;

        /// <summary>
        /// Shows every row, the same as passing true.
        /// </summary>
        public InputXtraForm() : this(true) { }

        public InputXtraForm(bool showTokens)
        {
            InitializeComponent();
            // This runs after InitializeComponent because the layout items exist only from then
            // on. For example, new InputXtraForm(false) hides the Token, Last30Days, Last365Days
            // and TradeConfirmsFlex rows, while the account ID row and all check boxes stay
            // visible.
            layoutControlItemToken.Visibility = showTokens ? DevExpress.XtraLayout.Utils.LayoutVisibility.Always : DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
            layoutControlItemLast30Days.Visibility = showTokens ? DevExpress.XtraLayout.Utils.LayoutVisibility.Always : DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
            layoutControlItemLast365Days.Visibility = showTokens ? DevExpress.XtraLayout.Utils.LayoutVisibility.Always : DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
            layoutControlItemTradeConfirmsFlex.Visibility = showTokens ? DevExpress.XtraLayout.Utils.LayoutVisibility.Always : DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
        }

        /// <summary>
        /// The text properties do no trimming or checking, so an empty box comes back as an empty
        /// string.
        /// </summary>
        public string Token { set { this.textEditToken.Text = value; } get { return this.textEditToken.Text; } }
        public string Last30DaysID { set { this.textEditLast30Days.Text = value; } get { return this.textEditLast30Days.Text; } }
        public string Last365DaysID { set { this.textEditLast365Days.Text = value; } get { return this.textEditLast365Days.Text; } }
        public string TradeConfirsmID { set { this.textEditTradeConfirmsFlex.Text = value; } get { return this.textEditTradeConfirmsFlex.Text; } }
        /// <summary>
        /// The boolean properties map one-to-one onto check boxes, so setting one before the form
        /// is shown only presets the tick the user sees.
        /// </summary>
        public bool DebugMode { set { this.checkEditDebugMode.Checked = value; } get { return this.checkEditDebugMode.Checked; } }
        public bool OrderTypeAsATag { set { this.checkEditOrderType.Checked = value; } get { return this.checkEditOrderType.Checked; } }
        public bool OrderReferenceAsTag { set { checkEditOrderReference.Checked = value; } get { return this.checkEditOrderReference.Checked; } }
        public bool TraderIDAsTag { set { checkEditTraderID.Checked = value; } get { return this.checkEditTraderID.Checked; } }
        public bool TradeConfirms { get { return this._TradeConfirms; } }
        public bool XetraSymbolRemove { set { this.checkEditremoveXetraLastChar.Checked = value; } get { return this.checkEditremoveXetraLastChar.Checked; } }
        public string AccountID { set { this.textEditAccountID.Text = value; } get { return this.textEditAccountID.Text; } }

        /// <summary>
        /// Follows the usual WinForms pattern: owned components are released only on an explicit
        /// dispose, and the base class then frees the controls.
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
        /// Captions, sizes and colours come from the form's resource file through ApplyResources.
        /// The Create and Cancel buttons carry DialogResult values, so a click closes a modal
        /// ShowDialog without any handler. The trader-ID check box reads its caption from the
        /// resource key "checkEdit1.Properties.Caption", so that key must stay in the resource
        /// file.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InputXtraForm));
            this.panelControlUp = new DevExpress.XtraEditors.PanelControl();
            this.labelStrategy = new DevExpress.XtraEditors.LabelControl();
            this.panelControldown = new DevExpress.XtraEditors.PanelControl();
            this.simpleButtonCreate = new DevExpress.XtraEditors.SimpleButton();
            this.simpleButtonCancel = new DevExpress.XtraEditors.SimpleButton();
            this.layoutControl1 = new DevExpress.XtraLayout.LayoutControl();
            this.checkEditOrderReference = new DevExpress.XtraEditors.CheckEdit();
            this.textEditAccountID = new DevExpress.XtraEditors.TextEdit();
            this.checkEditDebugMode = new DevExpress.XtraEditors.CheckEdit();
            this.checkEditOrderType = new DevExpress.XtraEditors.CheckEdit();
            this.checkEditremoveXetraLastChar = new DevExpress.XtraEditors.CheckEdit();
            this.textEditTradeConfirmsFlex = new DevExpress.XtraEditors.TextEdit();
            this.textEditLast365Days = new DevExpress.XtraEditors.TextEdit();
            this.textEditLast30Days = new DevExpress.XtraEditors.TextEdit();
            this.textEditToken = new DevExpress.XtraEditors.TextEdit();
            this.layoutControlGroup1 = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItemToken = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItemLast30Days = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItemLast365Days = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItemTradeConfirmsFlex = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem5 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem6 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem7 = new DevExpress.XtraLayout.LayoutControlItem();
            this.emptySpaceItem1 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.layoutControlItem2 = new DevExpress.XtraLayout.LayoutControlItem();
            this.emptySpaceItem2 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.checkEditTraderID = new DevExpress.XtraEditors.CheckEdit();
            this.layoutControlItem3 = new DevExpress.XtraLayout.LayoutControlItem();
            ((System.ComponentModel.ISupportInitialize)(this.panelControlUp)).BeginInit();
            this.panelControlUp.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelControldown)).BeginInit();
            this.panelControldown.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).BeginInit();
            this.layoutControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.checkEditOrderReference.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textEditAccountID.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEditDebugMode.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEditOrderType.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEditremoveXetraLastChar.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textEditTradeConfirmsFlex.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textEditLast365Days.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textEditLast30Days.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textEditToken.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemToken)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemLast30Days)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemLast365Days)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemTradeConfirmsFlex)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem5)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem6)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem7)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEditTraderID.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem3)).BeginInit();
            this.SuspendLayout();
            // 
            // panelControlUp
            // 
            this.panelControlUp.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("panelControlUp.Appearance.BackColor")));
            this.panelControlUp.Appearance.Options.UseBackColor = true;
            this.panelControlUp.Controls.Add(this.labelStrategy);
            resources.ApplyResources(this.panelControlUp, "panelControlUp");
            this.panelControlUp.Name = "panelControlUp";
            // 
            // labelStrategy
            // 
            resources.ApplyResources(this.labelStrategy, "labelStrategy");
            this.labelStrategy.Name = "labelStrategy";
            // 
            // panelControldown
            // 
            this.panelControldown.Controls.Add(this.simpleButtonCreate);
            this.panelControldown.Controls.Add(this.simpleButtonCancel);
            resources.ApplyResources(this.panelControldown, "panelControldown");
            this.panelControldown.Name = "panelControldown";
            // 
            // simpleButtonCreate
            // 
            resources.ApplyResources(this.simpleButtonCreate, "simpleButtonCreate");
            this.simpleButtonCreate.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.simpleButtonCreate.Name = "simpleButtonCreate";
            // 
            // simpleButtonCancel
            // 
            resources.ApplyResources(this.simpleButtonCancel, "simpleButtonCancel");
            this.simpleButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.simpleButtonCancel.Name = "simpleButtonCancel";
            // 
            // layoutControl1
            // 
            this.layoutControl1.Controls.Add(this.checkEditTraderID);
            this.layoutControl1.Controls.Add(this.checkEditOrderReference);
            this.layoutControl1.Controls.Add(this.textEditAccountID);
            this.layoutControl1.Controls.Add(this.checkEditDebugMode);
            this.layoutControl1.Controls.Add(this.checkEditOrderType);
            this.layoutControl1.Controls.Add(this.checkEditremoveXetraLastChar);
            this.layoutControl1.Controls.Add(this.textEditTradeConfirmsFlex);
            this.layoutControl1.Controls.Add(this.textEditLast365Days);
            this.layoutControl1.Controls.Add(this.textEditLast30Days);
            this.layoutControl1.Controls.Add(this.textEditToken);
            resources.ApplyResources(this.layoutControl1, "layoutControl1");
            this.layoutControl1.Name = "layoutControl1";
            this.layoutControl1.Root = this.layoutControlGroup1;
            // 
            // checkEditOrderReference
            // 
            resources.ApplyResources(this.checkEditOrderReference, "checkEditOrderReference");
            this.checkEditOrderReference.Name = "checkEditOrderReference";
            this.checkEditOrderReference.Properties.Caption = resources.GetString("checkEditOrderReference.Properties.Caption");
            this.checkEditOrderReference.StyleController = this.layoutControl1;
            // 
            // textEditAccountID
            // 
            resources.ApplyResources(this.textEditAccountID, "textEditAccountID");
            this.textEditAccountID.Name = "textEditAccountID";
            this.textEditAccountID.StyleController = this.layoutControl1;
            // 
            // checkEditDebugMode
            // 
            resources.ApplyResources(this.checkEditDebugMode, "checkEditDebugMode");
            this.checkEditDebugMode.Name = "checkEditDebugMode";
            this.checkEditDebugMode.Properties.Caption = resources.GetString("checkEditDebugMode.Properties.Caption");
            this.checkEditDebugMode.StyleController = this.layoutControl1;
            // 
            // checkEditOrderType
            // 
            resources.ApplyResources(this.checkEditOrderType, "checkEditOrderType");
            this.checkEditOrderType.Name = "checkEditOrderType";
            this.checkEditOrderType.Properties.Caption = resources.GetString("checkEditOrderType.Properties.Caption");
            this.checkEditOrderType.StyleController = this.layoutControl1;
            // 
            // checkEditremoveXetraLastChar
            // 
            resources.ApplyResources(this.checkEditremoveXetraLastChar, "checkEditremoveXetraLastChar");
            this.checkEditremoveXetraLastChar.Name = "checkEditremoveXetraLastChar";
            this.checkEditremoveXetraLastChar.Properties.Caption = resources.GetString("checkEditremoveXetraLastChar.Properties.Caption");
            this.checkEditremoveXetraLastChar.StyleController = this.layoutControl1;
            // 
            // textEditTradeConfirmsFlex
            // 
            resources.ApplyResources(this.textEditTradeConfirmsFlex, "textEditTradeConfirmsFlex");
            this.textEditTradeConfirmsFlex.Name = "textEditTradeConfirmsFlex";
            this.textEditTradeConfirmsFlex.StyleController = this.layoutControl1;
            // 
            // textEditLast365Days
            // 
            resources.ApplyResources(this.textEditLast365Days, "textEditLast365Days");
            this.textEditLast365Days.Name = "textEditLast365Days";
            this.textEditLast365Days.StyleController = this.layoutControl1;
            // 
            // textEditLast30Days
            // 
            resources.ApplyResources(this.textEditLast30Days, "textEditLast30Days");
            this.textEditLast30Days.Name = "textEditLast30Days";
            this.textEditLast30Days.StyleController = this.layoutControl1;
            // 
            // textEditToken
            // 
            resources.ApplyResources(this.textEditToken, "textEditToken");
            this.textEditToken.Name = "textEditToken";
            this.textEditToken.StyleController = this.layoutControl1;
            // 
            // layoutControlGroup1
            // 
            resources.ApplyResources(this.layoutControlGroup1, "layoutControlGroup1");
            this.layoutControlGroup1.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.layoutControlGroup1.GroupBordersVisible = false;
            this.layoutControlGroup1.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItemToken,
            this.layoutControlItemLast30Days,
            this.layoutControlItemLast365Days,
            this.layoutControlItemTradeConfirmsFlex,
            this.layoutControlItem5,
            this.layoutControlItem6,
            this.layoutControlItem1,
            this.layoutControlItem7,
            this.emptySpaceItem1,
            this.layoutControlItem2,
            this.layoutControlItem3,
            this.emptySpaceItem2});
            this.layoutControlGroup1.Location = new System.Drawing.Point(0, 0);
            this.layoutControlGroup1.Name = "layoutControlGroup1";
            this.layoutControlGroup1.Size = new System.Drawing.Size(1054, 403);
            this.layoutControlGroup1.TextVisible = false;
            // 
            // layoutControlItemToken
            // 
            this.layoutControlItemToken.Control = this.textEditToken;
            resources.ApplyResources(this.layoutControlItemToken, "layoutControlItemToken");
            this.layoutControlItemToken.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItemToken.Name = "layoutControlItemToken";
            this.layoutControlItemToken.Size = new System.Drawing.Size(1014, 42);
            this.layoutControlItemToken.TextSize = new System.Drawing.Size(365, 25);
            // 
            // layoutControlItemLast30Days
            // 
            this.layoutControlItemLast30Days.Control = this.textEditLast30Days;
            resources.ApplyResources(this.layoutControlItemLast30Days, "layoutControlItemLast30Days");
            this.layoutControlItemLast30Days.Location = new System.Drawing.Point(0, 42);
            this.layoutControlItemLast30Days.Name = "layoutControlItemLast30Days";
            this.layoutControlItemLast30Days.Size = new System.Drawing.Size(1014, 42);
            this.layoutControlItemLast30Days.TextSize = new System.Drawing.Size(365, 25);
            // 
            // layoutControlItemLast365Days
            // 
            this.layoutControlItemLast365Days.Control = this.textEditLast365Days;
            resources.ApplyResources(this.layoutControlItemLast365Days, "layoutControlItemLast365Days");
            this.layoutControlItemLast365Days.Location = new System.Drawing.Point(0, 84);
            this.layoutControlItemLast365Days.Name = "layoutControlItemLast365Days";
            this.layoutControlItemLast365Days.Size = new System.Drawing.Size(1014, 42);
            this.layoutControlItemLast365Days.TextSize = new System.Drawing.Size(365, 25);
            // 
            // layoutControlItemTradeConfirmsFlex
            // 
            this.layoutControlItemTradeConfirmsFlex.Control = this.textEditTradeConfirmsFlex;
            resources.ApplyResources(this.layoutControlItemTradeConfirmsFlex, "layoutControlItemTradeConfirmsFlex");
            this.layoutControlItemTradeConfirmsFlex.Location = new System.Drawing.Point(0, 126);
            this.layoutControlItemTradeConfirmsFlex.Name = "layoutControlItemTradeConfirmsFlex";
            this.layoutControlItemTradeConfirmsFlex.Size = new System.Drawing.Size(1014, 42);
            this.layoutControlItemTradeConfirmsFlex.TextSize = new System.Drawing.Size(365, 25);
            // 
            // layoutControlItem5
            // 
            this.layoutControlItem5.Control = this.checkEditremoveXetraLastChar;
            resources.ApplyResources(this.layoutControlItem5, "layoutControlItem5");
            this.layoutControlItem5.Location = new System.Drawing.Point(0, 210);
            this.layoutControlItem5.Name = "layoutControlItem5";
            this.layoutControlItem5.Size = new System.Drawing.Size(553, 42);
            this.layoutControlItem5.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem5.TextVisible = false;
            // 
            // layoutControlItem6
            // 
            this.layoutControlItem6.Control = this.checkEditOrderType;
            resources.ApplyResources(this.layoutControlItem6, "layoutControlItem6");
            this.layoutControlItem6.Location = new System.Drawing.Point(553, 210);
            this.layoutControlItem6.Name = "layoutControlItem6";
            this.layoutControlItem6.Size = new System.Drawing.Size(461, 42);
            this.layoutControlItem6.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem6.TextVisible = false;
            // 
            // layoutControlItem1
            // 
            this.layoutControlItem1.Control = this.textEditAccountID;
            resources.ApplyResources(this.layoutControlItem1, "layoutControlItem1");
            this.layoutControlItem1.Location = new System.Drawing.Point(0, 168);
            this.layoutControlItem1.Name = "layoutControlItem1";
            this.layoutControlItem1.Size = new System.Drawing.Size(1014, 42);
            this.layoutControlItem1.TextSize = new System.Drawing.Size(365, 25);
            // 
            // layoutControlItem7
            // 
            this.layoutControlItem7.Control = this.checkEditDebugMode;
            resources.ApplyResources(this.layoutControlItem7, "layoutControlItem7");
            this.layoutControlItem7.Location = new System.Drawing.Point(0, 252);
            this.layoutControlItem7.Name = "layoutControlItem7";
            this.layoutControlItem7.Size = new System.Drawing.Size(553, 42);
            this.layoutControlItem7.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem7.TextVisible = false;
            // 
            // emptySpaceItem1
            // 
            this.emptySpaceItem1.AllowHotTrack = false;
            this.emptySpaceItem1.Location = new System.Drawing.Point(0, 294);
            this.emptySpaceItem1.Name = "emptySpaceItem1";
            this.emptySpaceItem1.Size = new System.Drawing.Size(553, 69);
            this.emptySpaceItem1.TextSize = new System.Drawing.Size(0, 0);
            // 
            // layoutControlItem2
            // 
            this.layoutControlItem2.Control = this.checkEditOrderReference;
            this.layoutControlItem2.Location = new System.Drawing.Point(553, 252);
            this.layoutControlItem2.Name = "layoutControlItem2";
            this.layoutControlItem2.Size = new System.Drawing.Size(461, 42);
            this.layoutControlItem2.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem2.TextVisible = false;
            // 
            // emptySpaceItem2
            // 
            this.emptySpaceItem2.AllowHotTrack = false;
            this.emptySpaceItem2.Location = new System.Drawing.Point(553, 336);
            this.emptySpaceItem2.Name = "emptySpaceItem2";
            this.emptySpaceItem2.Size = new System.Drawing.Size(461, 27);
            this.emptySpaceItem2.TextSize = new System.Drawing.Size(0, 0);
            // 
            // checkEditTraderID
            // 
            resources.ApplyResources(this.checkEditTraderID, "checkEditTraderID");
            this.checkEditTraderID.Name = "checkEditTraderID";
            this.checkEditTraderID.Properties.Caption = resources.GetString("checkEdit1.Properties.Caption");
            this.checkEditTraderID.StyleController = this.layoutControl1;
            // 
            // layoutControlItem3
            // 
            this.layoutControlItem3.Control = this.checkEditTraderID;
            this.layoutControlItem3.Location = new System.Drawing.Point(553, 294);
            this.layoutControlItem3.Name = "layoutControlItem3";
            this.layoutControlItem3.Size = new System.Drawing.Size(461, 42);
            this.layoutControlItem3.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem3.TextVisible = false;
            // 
            // InputXtraForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.layoutControl1);
            this.Controls.Add(this.panelControldown);
            this.Controls.Add(this.panelControlUp);
            this.Name = "InputXtraForm";
            ((System.ComponentModel.ISupportInitialize)(this.panelControlUp)).EndInit();
            this.panelControlUp.ResumeLayout(false);
            this.panelControlUp.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelControldown)).EndInit();
            this.panelControldown.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).EndInit();
            this.layoutControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.checkEditOrderReference.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.textEditAccountID.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEditDebugMode.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEditOrderType.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEditremoveXetraLastChar.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.textEditTradeConfirmsFlex.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.textEditLast365Days.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.textEditLast30Days.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.textEditToken.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemToken)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemLast30Days)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemLast365Days)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemTradeConfirmsFlex)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem5)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem6)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem7)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEditTraderID.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem3)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
