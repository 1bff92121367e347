/*
 * Builds a plain-text error report from an exception and a user note and hands it to an
 * error-reporting handler together with a description of the system. SendReport puts the note and
 * the messages of the exception chain in one buffer and the matching stack traces in another, then
 * gathers system details. Any exception raised along the way, including one from the handler, is
 * swallowed, so reporting never throws to the caller.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using PriraTor.Common.Feedback;
using PriraTor.Common.License;
using PriraTor.Framework.ServiceModel;

namespace PriraTor.ServiceModel
{
    public class ErrorReportingService : IErrorReportingService
    {
        private readonly ISettingsService _settingsService;
        private readonly ILicenseService _licenseService;
        private readonly IErrorReportingHandler _errorReportingHandler;

        public ErrorReportingService(ISettingsService settingsService, ILicenseService licenseService, IErrorReportingHandler errorReportingHandler)
        {
            _settingsService = settingsService;
            _licenseService = licenseService;
            _errorReportingHandler = errorReportingHandler;
        }

        public void SendReport(Exception ex, string note)
        {
            try
            {
                StringBuilder textReport = new StringBuilder();
                StringBuilder errorStack = new StringBuilder();
                textReport.Append("Note:");
                textReport.AppendLine();
                textReport.Append(note);
                textReport.AppendLine();
                textReport.Append("Problem:");
                textReport.AppendLine();
                TextException(ex, textReport, errorStack);
                _errorReportingHandler.SendReport(textReport.ToString(), errorStack.ToString(), GetSystemInfo());
            }
            catch { }
        }

        private string GetSystemInfo()
        {
            StringBuilder sb = new StringBuilder("OS Version: ");
            sb.Append(Environment.OSVersion.ToString());
            sb.Append(" Version: ");
            sb.Append(Environment.Version.ToString());
            // Reads the file version of the entry assembly's file. If there is no entry assembly,
            // this throws and the catch in SendReport drops the whole report.
            FileVersionInfo vInfo = FileVersionInfo.GetVersionInfo(new FileInfo(Assembly.GetEntryAssembly().Location).FullName);
            sb.Append("\r\nSoftware version: ");
            sb.Append(vInfo.FileVersion);
            sb.Append("\r\nHardware ID: ");
            sb.Append(_licenseService.HardwareID);

            return sb.ToString();
        }

        /// <summary>
        /// Walks the InnerException chain recursively, writing each message to stb and each stack
        /// trace to stb2. The same marker goes before every inner level in both buffers, so the two
        /// texts line up level by level. A null exception writes nothing.
        /// </summary>
        private void TextException(Exception ex, StringBuilder stb, StringBuilder stb2)
        {
            if (ex != null)
            {
                stb.AppendLine(ex.Message);
                stb2.AppendLine(ex.StackTrace);
                if (ex.InnerException != null)
                {
                    stb.AppendLine("\r\n\r\nInner exception:");
                    stb2.AppendLine("\r\n\r\nInner exception:");
                    TextException(ex.InnerException, stb, stb2);
                }
            }
        }
    }
}
