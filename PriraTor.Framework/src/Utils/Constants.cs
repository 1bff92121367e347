/*
 * Holds the database file extension and the matching open/save dialog filter, whose '|' separates
 * the label and pattern pairs; both are set once in the static constructor.
 */
namespace PriraTor.Utils
{
    public static class Constants
    {
        public static readonly string DBFileExtension;
        public static readonly string DatabaseFileDialogFilter;

        static Constants()
        {

            DBFileExtension = ".tdbx" ;
            DatabaseFileDialogFilter = "TradingDiary Pro databases (*.tdbx)|*.tdbx|All files (*.*)|*.*";
        }
    }
}
