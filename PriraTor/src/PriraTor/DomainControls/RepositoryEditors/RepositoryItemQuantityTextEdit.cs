using System;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.Registrator;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;
using PriraTor.ServiceModel;

namespace PriraTor.DomainControls.RepositoryEditors
{
   /// <summary>
   /// A class to edit 'Quantity' data within a grid
   /// Just a custom DevExpress.XtraEditors.Repository.RepositoryItemTextEdit
   /// converting and formatting the editor value
   /// </summary>
   [UserRepositoryItem("Register")]
   public class RepositoryItemQuantityTextEdit : RepositoryItemTextEdit
   {
      int _digits;
      bool _abbreviateShares;

      /// <summary>
      /// Registers the (TDP) Quantity TextEdit custom repository item
      /// </summary>
      static RepositoryItemQuantityTextEdit()
      {
         Register();
      }

      public RepositoryItemQuantityTextEdit()
      {
         // access app settings
         var settings = (Configuration.AppSettings.LookAndFeelSettings)AppState.Resolve<ISettingsService>().EnsureSettings(typeof (Configuration.AppSettings.LookAndFeelSettings));
         // The setting is read once, when the item is built, so a later change only applies to
         // repository items created after it.
         AbbreviateShares = settings.AbbreviateShares;
      }

      public Int32 Digits
      {
         get { return _digits; }
         set { _digits = value; }
      }

      private bool AbbreviateShares
      {
         get { return _abbreviateShares;}
         set { _abbreviateShares = value;}
      }

      protected override DevExpress.XtraEditors.Controls.ConvertEditValueEventArgs DoFormatEditValue(object val)
      {
         try
         {
            if (val != null)
            {
               // take the ceiling of the log base 10 of the absolute value since
               // this will have the effect of counting the number of digits to
               // the left of the decimal point (inclusive of the ones place)
               // each digit to the left of the decimal point counts as 1 for
               // this function, so 2 digits is 10, 3 digits is 100, 4 digits is 1,000, 
               // 5 digits is 10,000, etc. so a result of 3 would mean 3 or more digits
               // and a result of 6 would mean 6 or more digits
               var x = (decimal) val; // will throw an exception if the convertible cast fails
               // Zero gives Log10 of 0, which is negative infinity; the int cast of that is
               // unspecified, so a zero quantity has no defined digit count.
               int digits = (int)Math.Ceiling(Math.Log10((double)Math.Abs(x)));
               // Below three integer digits (values under 100), or with abbreviation off, the full
               // value is shown with G29, which drops trailing zeros: 12.50 shows as 12.5.
               if (digits < 3 || !AbbreviateShares)
               {
                  return new ConvertEditValueEventArgs
                  {
                     Handled = true,
                     Value = x.ToString("G29")
                  };
               }
               // From 100 up to 99,999 the value is shown in thousands, so 2500 shows as 2.5K, and
               // an exact 100 (log of exactly 2) shows as 0.1K.
               if (digits < 6)
               {
                  // K
                  return new ConvertEditValueEventArgs
                  {
                     Handled = true,
                     Value = string.Format("{0}K", (x / 1000).ToString("G29"))
                  };
               }
               // M
               return new ConvertEditValueEventArgs
               {
                  Handled = true,
                  Value = string.Format("{0}M", (x / 1000000).ToString("G29"))
               };
            }
         }
         // special handling for InvalidCastException
         catch (InvalidCastException)
         {
            // the exception is harmless, it's just being used as a control flow
            // because DevEx API doesn't have direct access to the cell editor object
         }
         // Null values and cast failures both reach here, and the base formatter always receives
         // null, never the original value.
         return base.DoFormatEditValue(null);
      }

      /// <summary>
      ///  Registers the editor within the Editor Factory so that DevExpress
      ///  is able to access its resources and know this editor exists
      /// </summary>
      public static void Register()
      {
         // The name must match EditorTypeName.
         EditorRegistrationInfo.Default.Editors.Add(
            new EditorClassInfo("(TDP) Quantity TextEdit", typeof (MyTextEdit),
               typeof (RepositoryItemQuantityTextEdit), typeof (TextEditViewInfo),
               new TextEditPainter(), true, null, typeof (DevExpress.Accessibility.TextEditAccessible))
            );
      }

      public override string EditorTypeName
      {
         get { return "(TDP) Quantity TextEdit"; }
      }
   }
}
