using System;
using System.ComponentModel;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.Registrator;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;
using PriraTor.Configuration.AppSettings;
using PriraTor.ServiceModel;

namespace PriraTor.DomainControls.RepositoryEditors
{
   /// <summary>
   /// A class to edit 'Price' data within a grid.
   /// Just a custom DevExpress.XtraEditors.Repository.RepositoryItemTextEdit
   /// converting and formatting the editor value
   /// </summary>
   [UserRepositoryItem("Register")]
   public class RepositoryItemPriceTextEdit : RepositoryItemTextEdit
   {
      private IPriceFormatSettings _formatSettings;

      /// <summary>
      /// Registers the (TDP) Price TextEdit custom repository item
      /// </summary>
      static RepositoryItemPriceTextEdit()
      {
         Register();
      }

      /// <summary>
      /// Constructor of the (TDP) Price TextEdit custom repository item
      /// here gets hold of the settings regarding how many digits to use
      /// </summary>
      public RepositoryItemPriceTextEdit()
      {
         try
         {
            // access from app settings, digits for the floating point part of the number
            FormatSettings = (LookAndFeelSettings) AppState.Resolve<ISettingsService>().EnsureSettings(typeof (LookAndFeelSettings));
         }
         catch
         {
            FormatSettings = new LookAndFeelSettings();
         }
      }

      [Browsable(false)]
      public IPriceFormatSettings FormatSettings
      {
         get { return _formatSettings; }
         set { _formatSettings = value; }
      }

      protected override DevExpress.XtraEditors.Controls.ConvertEditValueEventArgs DoFormatEditValue(object val)
      {
         int digits;
         decimal? number = null;

         try
         {
            if (val != null)
            {
               decimal value = 0;
               // A string that fails to parse leaves the value at 0, so it is shown as zero rather
               // than rejected.
               if (val is string)
                  decimal.TryParse((string)val, out value);
               else
                  value = (decimal)val;
               // FormatSettings has a public setter and may have been set to null, so defaults are
               // restored before use.
               if (FormatSettings == null)
                  FormatSettings = new LookAndFeelSettings();
               // With a fixed fraction, FractionDigits is used as it stands, whatever the size of
               // the price.
               if (FormatSettings.FixedFraction)
                  digits = FormatSettings.FractionDigits;
               else
               {
                  // on variable fraction a price should bear however many digits of accuracy are available
                  // take the ceiling of the log base 10 of the absolute value since
                  // this will have the effect of counting the number of digits to
                  // the left of the decimal point (inclusive of the ones place)
                  // each digit to the left of the decimal point counts as 1 for
                  // this function, so 2 digits is 10, 3 digits is 100, 4 digits is 1,000, 
                  // 5 digits is 10,000, etc. so a result of 3 would mean 3 or more digits
                  // and a result of 6 would mean 6 or more digits
                  // and the precision number is the maximum number of allowed significant
                  // figures, so if the precision number is 4, for value 3 digits wide then the
                  // significant numbers would only be 1 since:
                  //        3 + 1 = 4
                  // you can't go over 4 significant digits. if the max is 6 then you can have
                  //           2 + 4 = 6
                  // where the left side is the number of digits in the number (2 digits, like $95.50), 
                  // and the right side is the significant number max (4 digits). 6 is the maximum
                  // precision number and 6 can't be exceeded. so:
                  //           1 + 5 = 6
                  // would be the most digits of precision you could get out of the number (1 digit, like $1.555).
                  // If the number was a precise $9.998, then digits = 5 - 1 = 4, so it would show $9.998.
                  // This approach shows as many relevant digits as possible given the maximum size which is
                  // set by the user.
                  var maxDigitsForPrice = (int)Math.Ceiling(Math.Log10((double)Math.Abs(value)));
                  // For Precision 6 and 95.50 this gives 6 - 2 = 4 decimals; for 1.555 it gives 6
                  // - 1 = 5.
                  digits = FormatSettings.Precision - maxDigitsForPrice;
                  // Prices wider than Precision get zero decimals rather than a negative count,
                  // which Math.Round would reject.
                  if (digits < 0)
                     digits = 0;
               }
               number = Math.Round(value, digits);
            }
         }
         // special handling for InvalidCastException
         catch (InvalidCastException)
         {
            // the exception is harmless, it's just being used as a control flow
            // because DevEx API doesn't have direct access to the cell editor object
         }
         // Null input or a failed cast passes null to the base formatter; otherwise the rounded
         // value is passed.
         return base.DoFormatEditValue(number);
      }

      /// <summary>
      ///  Registers the editor within the Editor Factory so that DevExpress
      ///  is able to access its resources and know this editor exists
      /// </summary>
      public static void Register()
      {
         // The name must match EditorTypeName.
         EditorRegistrationInfo.Default.Editors.Add(
            new EditorClassInfo("(TDP) Price TextEdit", typeof(MyTextEdit),
               typeof(RepositoryItemPriceTextEdit), typeof(TextEditViewInfo),
               new TextEditPainter(), true, null, typeof(DevExpress.Accessibility.TextEditAccessible))
            );
      }

      public override string EditorTypeName
      {
         get { return "(TDP) Price TextEdit"; }
      }
   }
}
