/*
 * Calendar popup for a DevExpress date editor that accepts a pick only if it is in the included
 * list, when that list is non-empty, and not in the excluded list; a rejected pick snaps the
 * calendar back to the editor's current value.
 */
using System;
using DevExpress.XtraBars.Popup;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Popup;
using System.Collections.Generic;

public sealed class DateEditPopupForm : PopupDateEditForm
{
    List<DateTime> includedDates = new List<DateTime>();
    List<DateTime> excludedDates = new List<DateTime>();

    public DateEditPopupForm(DateEdit owner, List<DateTime> includedDates, List<DateTime> excludedDates) : base(owner)
    {
        this.includedDates = includedDates;
        this.excludedDates = excludedDates;
    }

    protected override void OnCalendar_EditDateModified(object sender, EventArgs e)
    {
        bool isExcludedDate = false;
        // The time of day is dropped for the lookup, so list entries carrying a time never match;
        // the full Calendar.DateTime is still what gets stored.
        DateTime selectedDate = new DateTime(Calendar.DateTime.Year, Calendar.DateTime.Month, Calendar.DateTime.Day);

        if (!includedDates.Contains(selectedDate) && includedDates.Count != 0)
            isExcludedDate = true;
        if (excludedDates.Contains(selectedDate) && excludedDates.Count != 0)
            isExcludedDate = true;

        if (!isExcludedDate)
        {
            OwnerEdit.EditValue = Calendar.DateTime;
            base.OnCalendar_EditDateModified(sender, e);
        }
        else
            if (OwnerEdit.EditValue != null)
            Calendar.DateTime = Convert.ToDateTime(OwnerEdit.EditValue);
    }
}
