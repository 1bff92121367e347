/*
 * Shows the start and stop dates of a date filter as clickable links inside a composite link
 * label. Clicking a link opens a date picker at the mouse position, writes the chosen date back
 * into the settings, and then rebuilds the links. BuildSegments joins the label's segments into
 * one string, puts a formatted date in place of each link segment, and records where each link
 * starts and how long it is. The IFlaggable members map the flag to the settings' enabled state,
 * so settings are expected to be set before a click or a flag access.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using PriraTor.DomainModel;

internal sealed class DateFilterItem : CompositeLinkLabel, IFlaggable
{
    private FilterSettings.DateFilterSettings dateSettings;

    public void SetDateSettings(FilterSettings.DateFilterSettings settings)
    {
        this.dateSettings = settings;
    }

    public override void PerformMouseButtonAction(object sender)
    {
        // The sender carries the link index: 0 writes the start date and 1 writes the stop date.
        // Any other value changes nothing but still refreshes the links after OK.
        int num = (int) sender;
        Point mousePosition = Control.MousePosition;
        using (DatePickerForm form = new DatePickerForm(this.dateSettings))
        {
            form.Location = mousePosition;
            if (form.ShowDialog(this) == DialogResult.OK)
            {
                switch (num)
                {
                    case 0:
                        this.dateSettings.SetStartDate(form.GetSelectedDate());
                        break;

                    case 1:
                        this.dateSettings.SetStopDate(form.GetSelectedDate());
                        break;
                }
                try
                {
                    // InLayout is reset in finally, so it returns to false even if rebuilding the
                    // links throws.
                    this.InLayout = true;
                    this.UpdateLinks();
                }
                finally
                {
                    this.InLayout = false;
                }
            }
        }
    }

    protected override void BuildSegments()
    {
        string format;
        if (this.dateSettings == null)
        {
            base.BuildSegments();
        }
        else
        {
            // num is the offset in text where the next segment will begin.
            int num = 0;
            string text = "";
            List<LinkLabel.Link> links = new List<LinkLabel.Link>();
            // num4 counts link segments. The first link shows the start date and every later one
            // the stop date, and the count is also stored as the link's data.
            int num4 = 0;
            foreach (CompositeLinkLabel.TextSegment segment in this.EnumerateSegments())
            {
                format = "";
                if (segment.IsLink)
                {
                    DateTime fromat = (num4 == 0) ? this.dateSettings.GetStartDate() : this.dateSettings.GetStopDate();
                    format = fromat.ToLongDateString();
                    // Dates before 1000-01-01 or after 4000-01-01 show the none string instead, so
                    // DateTime.MinValue (year 1) is shown as none.
                    if ((fromat < new DateTime(0x3e8, 1, 1)) || (fromat > new DateTime(0xfa0, 1, 1)))
                    {
                        format = this.GetNoneString();
                    }
                    // For example, after a plain segment "From " and a 16-character date, this
                    // adds Link(5, 16, 0).
                    links.Add(new LinkLabel.Link(num, format.Length, num4++));
                }
                else
                {
                    format = segment.Text;
                }
                text = text + format;
                num = text.Length;
            }
            this.PlainText = text;
            // The link list is replaced as a whole so that no links from an earlier build remain.
            this.LinkList.Clear();
            foreach (LinkLabel.Link link in links)
            {
                this.LinkList.Add(link);
            }
        }
    }

    bool IFlaggable.GetFlag()
    {
        return this.dateSettings.IsEnabled();
    }

    void IFlaggable.SetFlag(bool value)
    {
        this.dateSettings.SetEnabled(value);
    }
}
