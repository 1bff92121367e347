// Picks the instrument to merge (source) and the one it is merged into (target) for Trading tools → Merge instruments.
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using PriraTor.Database.Extensibility.Services;
using PriraTor.Framework.ModelExtension;

/// <summary>
/// Modal picker that returns two instrument IDs; sourceId and targetId are set only when the Merge
/// button accepts a valid pair, so callers should read GetSource and GetTarget after ShowDialog
/// returns OK.
/// </summary>
internal sealed class MergeSource : XtraForm
{
    private readonly ListBoxControl listBoxSource = new ListBoxControl();
    private readonly ListBoxControl listBoxTarget = new ListBoxControl();
    private long sourceId;
    private long targetId;

    public MergeSource(IInstrumentDatabaseService instrumentDatabaseService)
    {
        // Both lists hold the same instances sorted by Ticker, so one instrument can be selected
        // in each; the ID check in the click handler rejects that pair.
        InstrumentExt[] instruments = instrumentDatabaseService.GetAll().OrderBy(i => i.Ticker).ToArray();
        listBoxSource.Items.AddRange(instruments);
        listBoxTarget.Items.AddRange(instruments);
        listBoxSource.DisplayMember = listBoxTarget.DisplayMember = "Ticker";
        // DialogResult.None means a click does not close the form by itself; the handler sets OK
        // only after validation, so an invalid selection keeps the dialog open.
        SimpleButton okButton = DialogLayout.Button("Merge", DialogResult.None);
        okButton.Click += (sender, e) =>
        {
            InstrumentExt source = listBoxSource.SelectedItem as InstrumentExt;
            InstrumentExt target = listBoxTarget.SelectedItem as InstrumentExt;
            // Comparing IDs rather than references also rejects two distinct objects that stand
            // for the same instrument.
            if (source == null || target == null || source.ID == target.ID)
            {
                XtraMessageBox.Show(this, "Select two different instruments.", Text);
                return;
            }
            sourceId = source.ID;
            targetId = target.ID;
            DialogResult = DialogResult.OK;
        };
        DialogLayout.Arrange(this, "Merge instruments", DialogLayout.Fields(
            new LabelControl { Text = "Merge this instrument" }, listBoxSource,
            new LabelControl { Text = "into this instrument" }, listBoxTarget),
            DialogLayout.Button("Cancel", DialogResult.Cancel), okButton);
        // Pressing Enter runs the same validation as clicking Merge.
        AcceptButton = okButton;
    }

    public long GetSource()
    {
        return sourceId;
    }

    public long GetTarget()
    {
        return targetId;
    }
}
