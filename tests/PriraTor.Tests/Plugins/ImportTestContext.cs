using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using PriraTor.Plugin.Import;
using PriraTor.Plugin.Model;

namespace PriraTor.Tests.Plugins
{
    /// <summary>
    /// Runs a file importer on a statement file the test writes: Initialize as the host does, then DoImport (the file
    /// dialog shown through the feedback service gets the file) or, for a plugin that opens its own dialog, the parse
    /// method its DoImport calls with the chosen file.
    /// </summary>
    public static class ImportTestContext
    {
        public static List<Statement> Import(IImportPlugin plugin, string fileContent, string extension, ImportButton button = ImportButton.First)
            => Run(plugin, fileContent, extension, (services, path) => { services.FileName = path; return plugin.DoImport(services.Context(), button); });

        public static T Parse<T>(IImportPlugin plugin, string method, string fileContent, string extension, Func<string, object> open = null)
            => Run(plugin, fileContent, extension, (services, path) => (T)plugin.GetType()
                .GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Invoke(plugin, new[] { open == null ? path : open(path) }));

        private static T Run<T>(IImportPlugin plugin, string fileContent, string extension, Func<PluginServices, string, T> run)
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + extension);
            File.WriteAllText(path, fileContent, new UTF8Encoding(false));
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            try
            {
                var services = new PluginServices();
                plugin.Initialize(services.Context());
                return run(services, path);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
                File.Delete(path);
            }
        }
    }
}
