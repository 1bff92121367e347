using System;
using System.Collections.Generic;
using System.Drawing;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Calendar;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.Registrator;
using DevExpress.XtraEditors.ViewInfo;

namespace PriraTor.DomainControls.RepositoryEditors
{
   /// <summary>
   /// A class to edit all dates within a grid and for which constrains can be set,
   /// to disable which dates are editable and which are not. In a grid, does not
   /// allow date picker to pick up those disabled dates, and if directly the date
   /// is input will hightlight those dates perharps not observing the constrains.
   /// </summary>
   [UserRepositoryItem("RegisterCustomEdit")]
   public class RepositoryItemMyDateEdit : RepositoryItemDateEdit
   {
      /// <summary>
      /// Registers the (TDP) Date edit custom repository item
      /// </summary>
      static RepositoryItemMyDateEdit()
      {
         // Runs once per type so that "RestrictedDateEdit" is known to the factory before any grid
         // requests it.
         Register();
      }

      /// <summary>
      /// Both lists are exposed without copying, so callers fill them in place and the next redraw
      /// of the calendar picks up the change.
      /// </summary>
      private List<DateTime> _enabledDates = new List<DateTime>();
      private List<DateTime> _disabledDates = new List<DateTime>();

      /// <summary>
      /// The custom edit for all dates, that is the edit itself is called
      /// 'RestrictedDateEdit' and after several date problems encountered when editing
      /// a grid is here sorted out.
      /// </summary>
      public RepositoryItemMyDateEdit()
      {
         // when drawing the item in the calendar, if the date is in the disabled dates
         // list, it cannot be clicked on, it appears disabled
         DrawItem += MonthCalendarDrawDayNumberCell;
      }

      private void MonthCalendarDrawDayNumberCell(object sender, CustomDrawDayNumberCellEventArgs e)
      {
         // The time part is dropped so that the lookup matches the stored dates, which must
         // themselves carry no time part to be found.
         var date = new DateTime(e.Date.Year, e.Date.Month, e.Date.Day);
         // An empty EnabledDates list places no restriction; only when it holds dates is every
         // date outside it greyed out.
         if (!EnabledDates.Contains(date))
         {
            // the items is disabled
            if (EnabledDates.Count != 0)
               e.Style.ForeColor = Color.Azure;
         }
         // A date listed here is greyed out even if it also appears in EnabledDates, because this
         // check runs second.
         if (DisabledDates.Contains(date) && DisabledDates.Count != 0)
         {
            // the item is drawn disable
            e.Style.ForeColor = Color.Azure;
         }
      }

      /// <summary>
      /// A collection of enabled dates on the drop down list to access
      /// when drawing the list
      /// </summary>
      public List<DateTime> EnabledDates
      {
         get { return _enabledDates; }
      }

      /// <summary>
      /// A collection of disabled dates on the drop down list to access
      /// when drawing the list
      /// </summary>
      public List<DateTime> DisabledDates
      {
         get { return _disabledDates; }
      }

      /// <summary>
      ///  Registers the editor within the Editor Factory so that DevExpress
      ///  is able to access its resources and know this editor exists
      /// </summary>
      public static void Register()
      {
         // The name must match EditorTypeName exactly, or the grid cannot find this editor.
         EditorRegistrationInfo.Default.Editors.Add(
            new EditorClassInfo("RestrictedDateEdit", typeof(RestrictedDateEditControl), typeof(RepositoryItemMyDateEdit),
               typeof(DateEditViewInfo), new ButtonEditPainter(), true, null)
            );
      }

      /// <summary>
      /// The name given for this custom repository edit to be called by.
      /// That is, when clicking onto an editor drop down box, it will show
      /// the names of the different editors available; this editor will appear
      /// under the name set up here: 'RestrictedDateEdit'
      /// </summary>
      public override string EditorTypeName
      {
         get { return "RestrictedDateEdit"; }
      }

   }
}
