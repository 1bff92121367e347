namespace FXCM
{
    using System.Collections.Generic;

    using PriraTor.Plugin.Import;

    /// <summary>
    /// Hands FXCMImporter the text of each statement to parse, one string per statement.
    /// </summary>
    public interface IStreamLoader
    {
        IEnumerable<string> GetStreams(ImportContext services, string filter);
    }
}
