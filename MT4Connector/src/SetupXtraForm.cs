// Own missing code, written from its callers (MT4Connector.Setup, MetaTrader4's file importer setup): the MT4 settings dialog with
// the MtApi port, the broker whose built-in CFD table is used, and the user's own CFD list.
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using PriraTor.Plugin.Import;

namespace MT4_Connector
{
    /// <summary>
    /// With an ImportContext the dialog shows the port row; without one (the parameterless
    /// constructor) the row is hidden. PortNumber still reads and writes the hidden editor, whose
    /// default is 8222.
    /// </summary>
    public class SetupXtraForm : XtraForm
    {
        private readonly SpinEdit spinEditPort = new SpinEdit { Value = 8222 };
        private readonly ComboBox comboBoxBroker = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 250, FormattingEnabled = true };
        private readonly DataGridView gridCFDs = new DataGridView { Dock = DockStyle.Fill };

        public SetupXtraForm() : this(null) { }

        public SetupXtraForm(ImportContext importContext)
        {
            Text = "MetaTrader 4 setup";
            Width = 600;
            Height = 400;
            var converter = TypeDescriptor.GetConverter(typeof(SupportedBroker));
            // Format shows each broker by the text from the enum's TypeConverter instead of the
            // member name.
            comboBoxBroker.Format += (s, e) => e.Value = converter.ConvertToString(e.ListItem);
            // GetValues returns one entry per name, so the aliases repeat values: Unsupported,
            // Unknown and Custom repeat the first, and ActiveTrades repeats ActivTrades. Distinct
            // compares the boxed values, so each broker appears once.
            comboBoxBroker.Items.AddRange(Enum.GetValues(typeof(SupportedBroker)).Cast<object>().Distinct().ToArray());
            var top = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            if (importContext != null)
            {
                top.Controls.Add(new LabelControl { Text = "MtApi port" });
                top.Controls.Add(spinEditPort);
            }
            top.Controls.Add(new LabelControl { Text = "Broker" });
            top.Controls.Add(comboBoxBroker);
            var bottom = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true, FlowDirection = FlowDirection.RightToLeft };
            var cancel = new SimpleButton { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var ok = new SimpleButton { Text = "OK", DialogResult = DialogResult.OK };
            bottom.Controls.Add(cancel);
            bottom.Controls.Add(ok);
            // Add order sets the docking order: the Fill grid is added first, the Top and Bottom
            // panels take their edges, and the grid fills what remains.
            Controls.Add(gridCFDs);
            Controls.Add(top);
            Controls.Add(bottom);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public int PortNumber { get { return (int)spinEditPort.Value; } set { spinEditPort.Value = value; } }
        /// <summary>
        /// A broker must be selected or set before Broker is read, because the unboxing cast needs
        /// an item. Setting an alias such as Custom selects the first item, since it has the same
        /// value.
        /// </summary>
        public SupportedBroker Broker { get { return (SupportedBroker)comboBoxBroker.SelectedItem; } set { comboBoxBroker.SelectedItem = value; } }
        /// <summary>
        /// The grid binds to the given list itself, so edits made in the grid change that list, and
        /// the getter returns the same list.
        /// </summary>
        public BindingList<CFD> Data { get { return (BindingList<CFD>)gridCFDs.DataSource; } set { gridCFDs.DataSource = value; } }
    }
}
