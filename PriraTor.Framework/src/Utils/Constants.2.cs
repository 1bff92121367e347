namespace PriraTor.Utils
{
    /// <summary>
    /// Represents common constants for the Framework.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// The file extension for a PriraTor database.
        /// </summary>
        public static readonly string DBFileExtension = ".tdbx";

        /// <summary>
        /// The file filter for an open or save dialog-box
        /// </summary>
        public static readonly string DatabaseFileDialogFilter = "TradingDiary Pro databases (*.tdbx)|*.tdbx|All files (*.*)|*.*";
    }
}
