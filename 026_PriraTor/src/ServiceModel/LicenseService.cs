/*
 * Turns results from the remote license handler into an application licensing state and keeps what
 * it needs for starts without a connection. Validate creates a handler, maps the returned code to
 * a LicensingState, stores the expiration date and last validation date encrypted with the
 * hardware ID, and raises LicenseChanged. When the service cannot be reached, a validation within
 * the last five days lets the stored last state stand in. ReadOnlyMode uses that state once
 * Validate has run in this process and the stored expiration date before then, and each remote
 * operation creates its own handler from the injected network settings.
 */
using System;
using System.Net;
using System.Globalization;

using PriraTor.Licence;
using PriraTor.Common.License;
using PriraTor.Common.Settings;
using PriraTor.Common.Feedback;
using PriraTor.Framework;
using PriraTor.Utils;
using PriraTor.Winforms.Util.Properties;

namespace PriraTor.ServiceModel
{
    public class LicenseService : ILicenseService
    {
        #region Fields

        private IUIFeedbackService _FeedbackService;
        /// <summary>
        /// Holds the enum default until Validate runs; Validate resets it to Unknown before calling
        /// the service.
        /// </summary>
        private LicensingState _CurrentLicensingState;

        private readonly INetworkSettings _NetworkSettings;

        #endregion

        public LicenseService(INetworkSettings settingsService, IUIFeedbackService uiFeedbackService)
        {
            _NetworkSettings = settingsService;
            _FeedbackService = uiFeedbackService;
        }

        #region ILicenseService Members

        public LicensingState CurrentLicensingState
        {
            get { return _CurrentLicensingState; }
        }

        /// <summary>
        /// Static, so once any instance has validated, every instance judges read-only mode by its
        /// own current state instead of the expiration date.
        /// </summary>
        private static bool _Authenticated = false;

        /// <summary>
        /// Before any Validate in this process, read-only follows only the stored expiration date.
        /// Afterwards only TrialExpired, FailExpired, MailCheckExpired and NotRegistered are
        /// read-only, so NotConnected and HardwareChangeExpired still allow editing.
        /// </summary>
        public bool ReadOnlyMode
        {
            get
            {
                if (_Authenticated)
                {
                    if ((_CurrentLicensingState == LicensingState.TrialExpired)
                        || (_CurrentLicensingState == LicensingState.FailExpired)
                        || (_CurrentLicensingState == LicensingState.MailCheckExpired)
                        || (_CurrentLicensingState == LicensingState.NotRegistered))
                    {
                        return true;
                    }

                    return false;
                }
                else
                {
                    if (DateTime.Now > ExpirationDate)
                    {
                        return true;
                    }

                    return false;
                }
            }
        }

        public bool IntradayVersion
        {
            get { return true; }
        }

        public string LastValidInstall { get; private set; }

        public string HardwareID
        {
            get { return LicenseHandler.HardwareID; }
        }

        /// <summary>
        /// Stored as the tick count in text, encrypted with the hardware ID; FromBinary gives back
        /// the same date, since a plain tick count has zero kind bits. A value that fails to
        /// decrypt or parse falls back to a fixed past date, which makes ReadOnlyMode true before
        /// validation.
        /// </summary>
        public DateTime ExpirationDate
        {
            get
            {
                try
                {
                    return DateTime.FromBinary(long.Parse(Security.Decrypt(Settings.Default.ExpirationDate, LicenseHandler.HardwareID)));
                }
                catch
                {
                    return new DateTime(2011, 5, 10);
                }
            }
            set
            {
                Settings.Default.ExpirationDate = Security.Encrypt(value.Ticks.ToString(), LicenseHandler.HardwareID);
                Settings.Default.Save();
            }
        }

        /// <summary>
        /// Negative once the expiration date has passed.
        /// </summary>
        public TimeSpan RemainingTime
        {
            get
            {
                return ExpirationDate - DateTime.Now;
            }
        }

        /// <summary>
        /// Each call builds a new handler, which reads the current network settings when it builds
        /// its proxy.
        /// </summary>
        public RegisterCode Register(string key)
        {
            LicenseHandler handler;
            handler = new LicenseHandler(_NetworkSettings); 
            return handler.Register(key);
        }

        public RegisterCode RegisterTrial()
        {
            LicenseHandler handler;
            handler = new LicenseHandler(_NetworkSettings); 
            return handler.RegisterTrial();
        }

        /// <summary>
        /// Server errors do not escape here, because the handler turns them into codes; an unmapped
        /// code throws NotSupportedException before _Authenticated is set and before LicenseChanged
        /// is raised.
        /// </summary>
        public void Validate()
        {
            _CurrentLicensingState = LicensingState.Unknown;

            LicenseHandler handler = new LicenseHandler(_NetworkSettings);

            ValidationCode valid;
            DateTime expiration;
            string msg;
            string lastValidInstall;

            handler.Validate(out valid, out expiration, out msg, out lastValidInstall);

            LastValidInstall = lastValidInstall;
            
            if (valid == ValidationCode.Ok)
            {
                _CurrentLicensingState = LicensingState.Ok;
                // Only Ok and TrialRunning refresh the last validation date, which decides the
                // offline grace period below.
                SetLastValidationDate(DateTime.Now);
                ExpirationDate = expiration;
            }
            else if (valid == ValidationCode.BadUpdateKey)
            {
                _CurrentLicensingState = LicensingState.FailExpired;
                ExpirationDate = expiration;
            }
            else if (valid == ValidationCode.HardwareChangedError)
            {
                _CurrentLicensingState = LicensingState.HardwareChangeExpired;
                ExpirationDate = expiration;
            }
            else if (valid == ValidationCode.MailNotValid)
            {
                // MailNotValid and BadProxySettings leave the stored expiration date as it was.
                _CurrentLicensingState = LicensingState.MailCheckExpired;
            }
            else if (valid == ValidationCode.BadProxySettings)
            {
                _CurrentLicensingState = LicensingState.NotConnected;
                // Only the bad-proxy case shows the handler's message to the user.
                _FeedbackService.ShowMessage(msg);
            }
            else if (valid == ValidationCode.TrialRunning)
            {
                _CurrentLicensingState = LicensingState.TrialRunning;
                SetLastValidationDate(DateTime.Now);
                ExpirationDate = expiration;
            }
            else if (valid == ValidationCode.TrialExpired)
            {
                _CurrentLicensingState = LicensingState.TrialExpired;
                ExpirationDate = expiration;
            }
            else if (valid == ValidationCode.NotConnected)
            {
                // Positive when the last validation was less than five days ago: a date two days
                // back gives about three days, so the stored last state is used; a date six days
                // back, or MinValue when none is stored, gives a negative value and NotConnected.
                TimeSpan diff = GetLastValidationDate() - DateTime.Now.AddDays(-5);
                if (diff.Ticks > 0)
                {
                    _CurrentLicensingState = GetLastCode();
                }
                else
                {
                    _CurrentLicensingState = LicensingState.NotConnected;
                }
            }
            else if (valid == ValidationCode.FailedValidation)
            {
                // The same five-day rule, but once it runs out the state becomes NotRegistered,
                // which ReadOnlyMode treats as read-only, unlike NotConnected.
                if ((GetLastValidationDate() - DateTime.Now.AddDays(-5)).Ticks > 0)
                {
                    _CurrentLicensingState = GetLastCode();
                }
                else
                {
                    _CurrentLicensingState = LicensingState.NotRegistered;
                }
            }
            else
            {
                throw new NotSupportedException("Not supported validation code");
            }

            // Set only after a known code has been handled.
            _Authenticated = true;

            RaiseLicenseChanged();
        }

        /// <summary>
        /// Calls the service only when startup checks are on or force is set; otherwise, and on a
        /// web error, it returns two empty strings. errorMsg is filled only for connection and
        /// name-resolution failures, and other exception types reach the caller. The handler is
        /// new, so a failed Validate elsewhere never blocks this lookup.
        /// </summary>
        public string[] CheckForUpdates(bool force, out string errorMsg)
        {
            errorMsg = "";
            try
            {
                if (_NetworkSettings.CheckUpdatesOnStartup | force)
                {
                    LicenseHandler handler = new LicenseHandler(_NetworkSettings);
                    return handler.GetUpdates();
                }
                else
                {
                    return new string[] { string.Empty, string.Empty };
                }
            }
            catch (System.Net.WebException ex)
            {
                if (ex.Status == WebExceptionStatus.ConnectFailure || ex.Status == WebExceptionStatus.NameResolutionFailure)
                {
                    errorMsg = SR.US_NotConnected;
                }
                return new string[] { string.Empty, string.Empty }; 
            }
        }


        public ManageLicenseStore GetLicenseInformation(string emailAddress, string licenseKey)
        {
            LicenseHandler handler = new LicenseHandler(this._NetworkSettings);
            return handler.GetLicenseInformation(emailAddress, licenseKey);
        }

        public ManageLicenseRemoveCodes RemoveHardwareID(string emailAddress, string licenseKey, int order)
        {
            LicenseHandler handler = new LicenseHandler(this._NetworkSettings);
            return handler.RemoveHardwareId(emailAddress, licenseKey, order);
        }


        #endregion

        #region Helper methods

        /// <summary>
        /// Stores only the date part, as yyyy-MM-dd text encrypted with the hardware ID; it does
        /// not save the store, which happens when the ExpirationDate setter runs after it in
        /// Validate.
        /// </summary>
        private static void SetLastValidationDate(DateTime date)
        {
            Settings.Default.LastValidationDate = Security.Encrypt(date.ToString("yyyy-MM-dd", (IFormatProvider)new CultureInfo("en-US")), LicenseHandler.HardwareID);
        }

        /// <summary>
        /// Returns MinValue when the stored text is missing or fails to decrypt or parse, which
        /// makes the five-day check in Validate fail.
        /// </summary>
        private static DateTime GetLastValidationDate()
        {
            DateTime currentDate = DateTime.MinValue;
            try
            {
                currentDate = DateTime.ParseExact(Security.Decrypt(Settings.Default.LastValidationDate, LicenseHandler.HardwareID), "yyyy-MM-dd", (IFormatProvider)new CultureInfo("en-US"));
            }
            catch { }

            return currentDate;
        }

        /// <summary>
        /// Falls back to NotRegistered when the stored state cannot be decrypted or parsed as a
        /// LicensingState.
        /// </summary>
        private static LicensingState GetLastCode()
        {
            LicensingState code = LicensingState.NotRegistered;
            try
            {
                string sCode = Security.Decrypt(Settings.Default.LastMode, LicenseHandler.HardwareID);
                code = (LicensingState)Enum.Parse(typeof(LicensingState), sCode);
            }
            catch { }

            return code;
        }

        #endregion Helper methods

        #region ILicenseService Members
        public event EventHandler<EventArgs> LicenseChanged;
        /// <summary>
        /// The sender is null and the arguments are empty, so subscribers must read
        /// CurrentLicensingState from the service they subscribed to.
        /// </summary>
        private void RaiseLicenseChanged()
        {
            if (LicenseChanged != null)
            {
                LicenseChanged(null, EventArgs.Empty);
            }
        }
        #endregion
    }
}
