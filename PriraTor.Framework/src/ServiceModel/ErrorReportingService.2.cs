/*
 * Builds an error report from an exception chain, a caller note and system details, and hands the
 * three texts to the injected handler for delivery. SendReport gathers the text through the
 * private Recursion helper and CollectSystemInformation, then passes it on.
 */
namespace PriraTor.ServiceModel
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Reflection;
    using System.Text;

    using PriraTor.Common;
    using PriraTor.Common.Feedback;

    public class ErrorReportingService : IErrorReportingService
    {
        private readonly ISettingsService           _SettingsService;
        private readonly PriraTor.Common.License.ILicenseService         _LicenseService;
        private readonly IErrorReportingHandler    _ErrorReportingHandler;
        
        public ErrorReportingService(ISettingsService settingsService, PriraTor.Common.License.ILicenseService licenseService, IErrorReportingHandler errorReportingHandler)
        {
            _SettingsService = settingsService;
            _LicenseService = licenseService;
            _ErrorReportingHandler = errorReportingHandler;
        }
        
        #region IErrorReportingService Members

        /// <summary>
        /// отправляем отчет об ошибки в службу поддержки
        /// </summary>
        public void SendReport(Exception ex, string note)
        {
            // With no settings service nothing is sent. Otherwise any exception raised while
            // building or sending the report is swallowed, so reporting does not throw back to the
            // caller.
            if (_SettingsService != null)
            {
                try
                {
                    StringBuilder problem = new StringBuilder();
                    StringBuilder trace = new StringBuilder();

                    problem.Append("Note:");
                    problem.AppendLine();
                    problem.Append(note);
                    problem.AppendLine();
                    problem.Append("Problem:");
                    problem.AppendLine();

                    // Messages and stack traces go into separate builders so the handler receives
                    // them as distinct texts.
                    this.Recursion(ex, problem, trace);

                    _ErrorReportingHandler.SendReport(problem.ToString(), trace.ToString(), this.CollectSystemInformation());
                }
                catch
                {
                    // мы не будем ничего больше делать
                }
            }
        }

        #endregion

        private string CollectSystemInformation()
        {
            // Reads the entry assembly's file version. A failure here is caught by SendReport, and
            // the report is dropped.
            FileVersionInfo clientInfo = FileVersionInfo.GetVersionInfo(new FileInfo(Assembly.GetEntryAssembly().Location).FullName);
            StringBuilder bld = new StringBuilder("OS Version: ");
            bld.Append(Environment.OSVersion.ToString());
            bld.Append(" Version: ");
            bld.Append(Environment.Version.ToString());
            bld.Append("\r\nSoftware version: ");
            bld.Append(clientInfo.FileVersion);
            bld.Append("\r\nHardware ID: ");
            bld.Append(this._LicenseService.HardwareID);
            return bld.ToString();
        }

        private void Recursion(Exception e, StringBuilder problem, StringBuilder trace)
        {
            // Walks the InnerException chain from the outermost exception inward. Before each
            // inner level it appends the same heading to both builders, so messages and traces
            // stay aligned. A null exception adds nothing.
            if (e != null)
            {
                problem.AppendLine(e.Message);
                trace.AppendLine(e.StackTrace);
                if (e.InnerException != null)
                {
                    problem.AppendLine("\r\n\r\nInner exception:");
                    trace.AppendLine("\r\n\r\nInner exception:");
                    this.Recursion(e.InnerException, problem, trace);
                }
            }
        }
    }
}
