/*
 * A DateEdit subclass that colors its calendar day cells from two date lists and passes the same
 * lists to its popup form. Day cells are matched to the lists by date only, so list entries that
 * carry a time of day never match.
 */
#pragma warning disable 1591

namespace PriraTor.DomainControls.RepositoryEditors
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using DevExpress.Utils;
    using DevExpress.XtraEditors;
    using DevExpress.XtraEditors.Popup;
    using DevExpress.Utils.Drawing;
    using DevExpress.XtraEditors.Calendar;
    using DevExpress.XtraEditors.Repository;
    using DevExpress.XtraEditors.ViewInfo;
    using PriraTor.DomainControls.RepositoryEditors;

    public class RestrictedDateEdit : DateEdit
    {
        /// <summary>
        /// Runs once, before the first instance is created, so RepositoryItemMyDateEdit.Register()
        /// always comes first.
        /// </summary>
        static RestrictedDateEdit()
        {
            RepositoryItemMyDateEdit.Register();
        }

        List<DateTime> m_enableddates = new List<DateTime>();
        public List<DateTime> EnabledDates
        {
            get { return m_enableddates; }
            set { m_enableddates = value; }
        }
        List<DateTime> m_disableddates = new List<DateTime>();
        public List<DateTime> DisabledDates
        {
            get { return m_disableddates; }
            set { m_disableddates = value; }
        }

        public RestrictedDateEdit()
        {
            base.DrawItem += new CustomDrawDayNumberCellEventHandler((sender, e) =>
            {
                // Rebuilds the cell date at midnight, so 5 March 14:30 becomes 5 March 00:00 and
                // List.Contains compares dates only.
                var date = new DateTime(e.Date.Year, e.Date.Month, e.Date.Day);
                if (!EnabledDates.Contains(date))
                {
                    // When the enabled list is empty, every day counts as allowed and no day is
                    // recolored here.
                    if (EnabledDates.Count > 0)
                        e.Style.ForeColor = Color.Azure;
                }
                if (DisabledDates.Contains(date) && DisabledDates.Count > 0)
                    e.Style.ForeColor = Color.Azure;
            });
        }
        protected override PopupBaseForm CreatePopupForm()
        {
            // Each popup is built with the lists held at that moment.
            return new RestrictedPickDateForm(this, EnabledDates, DisabledDates);
        }
        public override string EditorTypeName
        {
            get { return "RestrictedDateEdit"; }
        }
        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
        public new RepositoryItemMyDateEdit Properties
        {
            // Returns null if the base item is not a RepositoryItemMyDateEdit, because the as cast
            // yields null on a mismatch.
            get { return base.Properties as RepositoryItemMyDateEdit; }
        }
    }
}
