/*
 * Lets the host import one or more HTML account statements as Statement objects. Initialize stores
 * the import context, and the host reads the captions and flags to show two enabled buttons.
 * DoImport shows a multi-select file dialog through the feedback service's UI-thread marshaller,
 * reads each chosen file whole, and hands the text to the parser method that matches the pressed
 * button. It returns one parsed result per file, or an empty list when no file was chosen.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using PriraTor.Plugin.Model;
using PriraTor.Plugin.Import;


namespace GFTForex
{
 public class GFTForexImporter : IImportPlugin
 {
   private ImportContext _Services;

   /// <summary>
   /// The first pair shows statement pages; the second is a catch-all so files with other
   /// extensions can still be picked.
   /// </summary>
   private const string _HtmlDialogFilter = "Html files (*.htm;*.html)|*.htm;*.html" + "|All files (*.*)|*.*";

   #region IImportPlugin Members

   void IImportPlugin.Initialize(ImportContext services)
   {
     _Services = services;
   }

   void IImportPlugin.Destruct()
   {
   }

   string IImportPlugin.ShortDescription
   {
     get { return "GFT Forex HTML statement importer"; }
   }

   string IImportPlugin.ID
   {
     get { return "GFT Forex"; }
   }

   string IImportPlugin.FirstButtonText
   {
     get { return "GFT Customer Transaction Detail Statement"; }
   }

   string IImportPlugin.SecondButtonText
   {
     get { return "GFT User Activity Log Statement"; }
   }

   string IImportPlugin.ThirdButtonText
   {
     // The caption is empty because ThirdButtonEnabled keeps this button off.
     get { return ""; ; }
   }

   bool IImportPlugin.FirstButtonEnabled
   {
     get { return true; }
   }

   bool IImportPlugin.SecondButtonEnabled
   {
     get { return true; }
   }

   bool IImportPlugin.ThirdButtonEnabled
   {
     get { return false; }
   }

   bool IImportPlugin.HasSetup
   {
     get { return false; }
   }

   bool IImportPlugin.Hidden
   {
     get { return false; }
   }

   void IImportPlugin.ShowSetup()
   {

   }

   List<Statement> IImportPlugin.DoImport(ImportContext services, ImportButton button)
   {
     List<Statement> statements = new List<Statement>();
     // One parser serves every chosen file; each parse call reloads its shared document.
     GFTForexParser parser = new GFTForexParser(services);
     // Set only from inside the dialog callback; it stays null when the dialog is cancelled, so
     // the loop below is skipped.
     string[] fileNames = null;

     services.FeedbackService.MarshallToUIThread(new Action(() =>
     {
       using (OpenFileDialog dialog = new OpenFileDialog())
       {
         dialog.Multiselect = true;
         dialog.Filter = _HtmlDialogFilter;
         if (dialog.ShowDialog() == DialogResult.OK)
         {
           fileNames = dialog.FileNames;
         }
       }
     }));

     if (fileNames != null)
     {
       foreach (string file in fileNames)
       {
         string data;
         using (StreamReader reader = new StreamReader(file))
         {
           data = reader.ReadToEnd();
         }

         // The first button parses the transaction detail layout and the second parses the
         // activity log layout, so the same file list can feed either parser.
         if (button == ImportButton.First)
         {
           statements.Add(parser.Parse(data));
         }
         if (button == ImportButton.Second)
         {
           statements.Add(parser.ParseUserActivityLog(data));
         }
       }
     }

     return statements;
   }

   #endregion
 }
}
