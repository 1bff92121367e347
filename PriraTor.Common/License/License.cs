// The licence contract and its codes as the program, the framework and the licence handler use them
// (PriraTor.Common.License), written from the callers; values follow the enums nested in 002's licence classes.
using System;

namespace PriraTor.Common.License
{
    /// <summary>
    /// The first ten values are implicit, from Invalid 0 to Validating 9. Ok and Licensed are 2 and
    /// TrialRunning is 1, while the second group runs from Unknown 20 to TrialNotStarted 29.
    /// </summary>
    public enum LicensingState
    {
        Invalid, Trial, Valid, TrialExpired, SubscriptionExpiredNonValid, SubscriptionExpiredValid, Postponed, NotRegistered, NotConnected, Validating,
        Ok = Valid, Licensed = Valid, TrialRunning = Trial,
        Unknown = 20, Expired, FailExpired, HardwareChangeExpired, LicenseExpired, MailCheckExpired, MustDowngrade, PossiblyActivated, Subscription, TrialNotStarted
    }

    /// <summary>
    /// Numbered from 1, so 0 is no named code. FailedValidation shares 4 with Error, and
    /// BadProxySettings shares 9 with ProxyError.
    /// </summary>
    public enum ValidationCode
    {
        Valid = 1, Ok = Valid, ExpiredAndInvalid = 2, NotRegistered = 3, Error = 4, FailedValidation = Error, Trial = 5, TrialRunning = Trial,
        TrialExpired = 6, ExpiredAndValid = 7, NotConnected = 8, ProxyError = 9, BadProxySettings = ProxyError,
        MailNotValid = 10, HardwareChangedError = 11, BadUpdateKey = 12
    }

    /// <summary>
    /// Each code has its own number from 1 to 8, and no spelling is shared.
    /// </summary>
    public enum RegisterCode { Success = 1, AlreadyRegistered = 2, Third = 3, Expired = 4, NotValid = 5, TrailAlreadyRegistered = 6, Failed = 7, SuccessRenew = 8 }

    /// <summary>
    /// Unknown is 0 and Valid and Success are both 1. NotRegistered follows the alias as 2 and
    /// InvalidLicense is 3.
    /// </summary>
    public enum ManageLicenseCodes { Unknown, Valid, Success = Valid, NotRegistered, InvalidLicense }

    public enum ManageLicenseRemoveCodes { Success, Failed }

    /// <summary>
    /// Holds two hardware IDs, each with its own last-modified date, both nullable.
    /// </summary>
    public class ManageLicenseStore
    {
        public ManageLicenseCodes Code { get; set; }
        public string HardwareID1 { get; set; }
        public string HardwareID2 { get; set; }
        public DateTime? LastModDate1 { get; set; }
        public DateTime? LastModDate2 { get; set; }
    }

    public interface ILicenseService
    {
        /// <summary>
        /// Returns its result as an array and reports an error through errorMsg instead of as a
        /// return value.
        /// </summary>
        string[] CheckForUpdates(bool force, out string errorMsg);
        ManageLicenseStore GetLicenseInformation(string emailAddress, string licenseKey);
        RegisterCode Register(string key);
        RegisterCode RegisterTrial();
        ManageLicenseRemoveCodes RemoveHardwareID(string emailAddress, string licenseKey, int order);
        void Validate();
        LicensingState CurrentLicensingState { get; }
        /// <summary>
        /// The only settable property of the contract besides the event.
        /// </summary>
        DateTime ExpirationDate { get; set; }
        string HardwareID { get; }
        bool IntradayVersion { get; }
        string LastValidInstall { get; }
        bool ReadOnlyMode { get; }
        TimeSpan RemainingTime { get; }
        event EventHandler<EventArgs> LicenseChanged;
    }
}
