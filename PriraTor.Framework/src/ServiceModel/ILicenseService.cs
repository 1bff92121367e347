/*
 * Declares license handling: update checks, license lookup, registration and trial registration,
 * hardware ID removal and validation. It also exposes the current state, expiry, remaining time,
 * read-only and intraday modes, and a change event.
 */
namespace PriraTor.ServiceModel
{
	using System;
    using PriraTor.Licence;

    public interface ILicenseService
    {
        /// <summary>
        /// Returns the updates as a string array and an error message through the out parameter.
        /// </summary>
        string[] CheckForUpdates(bool force, out string errorMsg);

        LicenseService.ManageLicenseStore GetLicenseInformation(string emailAddress, string licenseKey);

        LicenseHandler.RegisterCode Register(string key);
        
        LicenseHandler.RegisterCode RegisterTrial();
        
        LicenseService.ManageLicenseRemoveCodes RemoveHardwareID(string emailAddress, string licenseKey, int order);

        void Validate();

        LicenseService.LicensingState CurrentLicensingState { get; }

        DateTime ExpirationDate { get; set; }

        string HardwareID { get; }

        bool IntradayVersion { get; }

        string LastValidInstall { get; }
        
        bool ReadOnlyMode { get; }
        
        TimeSpan RemainingTime { get; }

		event EventHandler<EventArgs> LicenseChanged;
    }
}
