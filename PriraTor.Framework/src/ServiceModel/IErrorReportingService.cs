/*
 * Sends an exception together with a note as an error report.
 */
using System;

namespace PriraTor.ServiceModel
{
    public interface IErrorReportingService
    {
        void SendReport(Exception ex, String note);
    }
}
