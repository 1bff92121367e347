/*
 * A ListView that registers for skin colours and withholds ItemChecked events while a flag is set.
 */
#region

using System.Windows.Forms;

#endregion

sealed class SuppressibleListView : ListView
{
    bool checkEventSuppressed;

    public SuppressibleListView()
    {
        SkinColorHelper.RegisterControl(this);
    }

    public bool IsCheckEventSuppressed()
    {
        return checkEventSuppressed;
    }

    protected override void OnItemChecked(ItemCheckedEventArgs a)
    {
        // Skipping the base call keeps ItemChecked handlers from running.
        if(false==checkEventSuppressed)
            base.OnItemChecked(a);
    }
}
