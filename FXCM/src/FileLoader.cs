namespace FXCM
{
    using System.Collections.Generic;
    using System.IO;
    using System.Windows.Forms;

    using PriraTor.Plugin.Import;

    /// <summary>
    /// Reads the statement files the user picks in an open-file dialog; none when the user cancels.
    /// </summary>
    public class FileLoader : IStreamLoader
    {
        public IEnumerable<string> GetStreams(ImportContext services, string filter)
        {
            string[] fileNames = new string[0];
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Filter = filter;
                dialog.Multiselect = true;
                if (services.FeedbackService.ShowDialog(dialog) == DialogResult.OK)
                {
                    fileNames = dialog.FileNames;
                }
            }
            foreach (string fileName in fileNames)
            {
                yield return File.ReadAllText(fileName);
            }
        }
    }
}
