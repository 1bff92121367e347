using System.Collections.Generic;
using System.Windows.Forms;

/// <summary>
/// Holds the criterion link labels of one filter page, in the order they were added.
/// </summary>
internal sealed class ControlListPanel : Panel
{
    public IEnumerable<CompositeLinkLabel> GetControls()
    {
        foreach (Control control in Controls)
        {
            var label = control as CompositeLinkLabel;
            if (label != null)
                yield return label;
        }
    }
}
