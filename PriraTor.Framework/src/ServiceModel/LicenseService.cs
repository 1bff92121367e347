/*
 * Tracks the application's licensing state and turns it into a read-only decision. Registration,
 * update checks and licence management each create a LicenseHandler from the current network
 * settings and return its result. Validate asks the handler for a status and maps it to a
 * LicensingState. It keeps the expiry date and last validation date in application settings,
 * encrypted with the hardware ID, and then raises LicenseChanged. When the server cannot be
 * reached, the last validation date decides whether the saved last mode is kept. Until Validate
 * has completed, ReadOnlyMode relies only on the stored expiry date.
 */
using PriraTor.Configuration;
using PriraTor.Configuration.AppSettings;
using PriraTor.Licence;
using PriraTor.Framework.Properties;
using PriraTor.Utils;
using System;
using System.Globalization;
using System.Net;

namespace PriraTor.ServiceModel
{
	public class LicenseService : ILicenseService
	{
		public enum ManageLicenseCodes
		{
			Unknown,
			Valid,
			NotRegistered
		}

		public enum ManageLicenseRemoveCodes
		{
			Success,
			Failed
		}

		public enum LicensingState
		{
			Invalid, // validation failed
			Trial, // valid trial key
			Valid,
			TrialExpired, // expired already
			SubscriptionExpiredNonValid, // expired subscription
			SubscriptionExpiredValid,
			Postponed,
			NotRegistered, // not registered
			NotConnected, // not connected
			Validating // processing
		}

		public class ManageLicenseStore
		{
			public ManageLicenseCodes Code { get; set; }
			public string HardwareID1 { get; set; }
			public string HardwareID2 { get; set; }
			public DateTime? LastModDate1 { get; set; }
			public DateTime? LastModDate2 { get; set; }
		}

		private IUIFeedbackService m_UIFeedbackService;

		private LicensingState m_CurrentLicensingState = LicensingState.NotRegistered;

		private readonly ISettingsService settingsService;

		private string m_LastValidInstall;

		/// <summary>
		/// Static, so it is shared by all instances; once set by Validate, ReadOnlyMode uses the
		/// current state instead of the stored expiry date.
		/// </summary>
		private static bool m_Validated = false;

		public string LastValidInstall { get { return m_LastValidInstall; } }

		void SetLastValidInstall(string valid)
		{
			m_LastValidInstall = valid;
		}

		public LicenseService(ISettingsService settingsService, IUIFeedbackService uiFeedbackService)
		{
			this.settingsService = settingsService;
			m_UIFeedbackService = uiFeedbackService;
		}

		#region ILicenseService Members

		public event EventHandler<EventArgs> LicenseChanged;

		public LicensingState CurrentLicensingState
		{
			get
			{
				return m_CurrentLicensingState;
			}
		}

		public bool ReadOnlyMode
		{
			get
			{
				// Before any validation, only the decrypted expiry date counts: expiry tomorrow
				// gives false, expiry yesterday gives true.
				if (!LicenseService.m_Validated)
				{
					if (DateTime.Now <= this.ExpirationDate)
					{
						return false;
					}
					return true;
				}
				// After validation only these four states lock editing; Trial, Valid,
				// SubscriptionExpiredValid, Postponed, NotConnected and Validating do not.
				if (this.m_CurrentLicensingState == LicensingState.Invalid ||
					this.m_CurrentLicensingState == LicensingState.NotRegistered ||
					this.m_CurrentLicensingState == LicensingState.SubscriptionExpiredNonValid ||
					this.m_CurrentLicensingState == LicensingState.TrialExpired)
				{
					return true;
				}
				return false;
			}
		}

		public bool IntradayVersion
		{
			get { return true; }
		}

		public string HardwareID
		{
			get { return LicenseHandler.HardwareID; }
		}

		public DateTime ExpirationDate
		{
			get
			{
				DateTime date;
				try
				{
                    // The setting holds the tick count as encrypted text. Ticks fit FromBinary's
                    // low bits, so the date returns with the same ticks and unspecified kind. Any
                    // exception from decrypting or parsing falls through to the fixed date below.
                    date = DateTime.FromBinary(long.Parse(Security.Decrypt(Settings.Default.ExpirationDate, LicenseHandler.HardwareID)));
				}
				catch
				{
					date = new DateTime(2011, 5, 10);
				}
				return date;
			}
			set 
			{
				// Ticks are stored rather than ToBinary, so the Kind of value is not kept; Save
				// persists the setting at once.
				long ticks = value.Ticks;
                Settings.Default.ExpirationDate = Security.Encrypt(ticks.ToString(), LicenseHandler.HardwareID);
				Settings.Default.Save();
			}
		}

		public System.TimeSpan RemainingTime
		{
			get
			{
				// Negative once the expiry date has passed, e.g. about -1 day when it expired
				// yesterday.
				System.TimeSpan result =  this.ExpirationDate - System.DateTime.Now;
				return result;
			}
		}

		public LicenseHandler.RegisterCode Register(string key)
		{
			LicenseHandler lh = new LicenseHandler(this.settingsService.GeneralSettings.NetworkSettings);
			LicenseHandler.RegisterCode rc = lh.Register(key);
			return rc;
		}

        public LicenseHandler.RegisterCode RegisterTrial()
        {
            LicenseHandler lh = new LicenseHandler(this.settingsService.GeneralSettings.NetworkSettings);
            LicenseHandler.RegisterCode rc = lh.RegisterTrial();
            return rc;
        }

		public void Validate()
		{
			// CurrentLicensingState reports Validating until one of the branches below replaces
			// it.
			this.m_CurrentLicensingState = LicensingState.Validating;
			LicenseHandler lh = new LicenseHandler(this.settingsService.GeneralSettings.NetworkSettings);
			LicenseHandler.ValidationCode Status;
			DateTime DateStore;
			string Reason;
			string validInstall;
			lh.Validate(out Status, out DateStore, out Reason, out validInstall);
			// LastValidInstall is refreshed from every result, whatever the status.
			SetLastValidInstall(validInstall);

			if (Status == LicenseHandler.ValidationCode.Valid)
			{
				this.m_CurrentLicensingState = LicensingState.Valid;

                // Only Valid and Trial refresh the last validation date, which the offline window
                // below measures from.
                SaveLastValidationDate(DateTime.Now);
				this.ExpirationDate = DateStore;
			}
			else
			{
				if (Status == LicenseHandler.ValidationCode.ExpiredAndInvalid)
				{
					this.m_CurrentLicensingState = LicensingState.SubscriptionExpiredNonValid;
					this.ExpirationDate = DateStore;
				}
				else
				{
					if (Status == LicenseHandler.ValidationCode.ExpiredAndValid)
					{
						this.m_CurrentLicensingState = LicensingState.SubscriptionExpiredValid;
						this.ExpirationDate = DateStore;
					}
					else
					{
						if (Status == LicenseHandler.ValidationCode.NotRegistered)
						{
							this.m_CurrentLicensingState = LicensingState.NotRegistered;
						}
						else
						{
							if (Status == LicenseHandler.ValidationCode.ProxyError)
							{
								this.m_CurrentLicensingState = LicensingState.NotConnected;
								// The handler's reason text is shown to the user only for proxy
								// errors.
								m_UIFeedbackService.ShowMessage(Reason);
							}
							else
							{
								if (Status == LicenseHandler.ValidationCode.Trial)
								{
									this.m_CurrentLicensingState = LicensingState.Trial;

                                    SaveLastValidationDate(DateTime.Now);
									this.ExpirationDate = DateStore;
								}
								else
								{
									if (Status == LicenseHandler.ValidationCode.TrialExpired)
									{
										this.m_CurrentLicensingState = LicensingState.TrialExpired;
										this.ExpirationDate = DateStore;
									}
									else
									{
										if (Status == LicenseHandler.ValidationCode.NotConnected)
										{
											// Five-day offline window: last validated 3 days ago
											// gives +2 days and keeps the saved last mode; 6 days
											// ago gives -1 day and NotConnected. With no readable
											// date, MinValue makes the difference negative.
											DateTime lastValidationDate = GetLastValidationDate();
											TimeSpan diffDate2 = lastValidationDate - DateTime.Now.AddDays(-5.0);
											if (diffDate2.Ticks <= 0L)
											{
												this.m_CurrentLicensingState = LicensingState.NotConnected;
											}
											else
											{
												this.m_CurrentLicensingState = GetLastMode();
											}
										}
										else
										{
											if (Status == LicenseHandler.ValidationCode.Error)
											{
												// Same window, but when it has run out an error
												// yields Invalid, which makes ReadOnlyMode true.
												DateTime lastValidationDate = GetLastValidationDate();
												TimeSpan diffDate2 = lastValidationDate - DateTime.Now.AddDays(-5.0);
												if (diffDate2.Ticks <= 0L)
												{
													this.m_CurrentLicensingState = LicensingState.Invalid;
												}
												else
												{
													this.m_CurrentLicensingState = GetLastMode();
												}
											}
											else
											{
												// Any other status throws here, leaving the state at
												// Validating, m_Validated unchanged and no
												// LicenseChanged raised.
												throw new NotSupportedException("Not supported validation code");
											}
										}
									}
								}
							}
						}
					}
				}
			}
			// Marks validation done for all instances, then notifies listeners.
			m_Validated = true;
			OnLicenseChanged();
		}

        public string[] CheckForUpdates(bool force, out string errorMsg)
        {
            // errorMsg stays empty unless the connection or the name lookup failed.
            errorMsg = "";

			string[] updates;
			try
			{
				// The server is contacted only when startup checks are enabled or the caller
				// forces it.
				if (this.settingsService.GeneralSettings.NetworkSettings.CheckUpdatesOnStartup || force)
				{
					LicenseHandler lh = new LicenseHandler(this.settingsService.GeneralSettings.NetworkSettings);
					string[] licenceUpdates = lh.GetUpdates();
					updates = licenceUpdates;
				}
				else
				{
					string[] noUpdates = new string[]
					{
						string.Empty,
						string.Empty
					};
					updates = noUpdates;
				}
				return updates;
			}
			catch (WebException webEx)
			{
				// Other web failures also return the empty pair but leave errorMsg empty; other
				// exception types propagate.
				if (webEx.Status == WebExceptionStatus.ConnectFailure || webEx.Status == WebExceptionStatus.NameResolutionFailure)
				{
					errorMsg = Labels.ProxyError;
				}
			}
			return new string[] { string.Empty, string.Empty };
		}
		#endregion

		public ManageLicenseStore GetLicenseInformation(string emailAddress, string licenseKey)
		{
			ManageLicenseStore manageLicenseInfo = new LicenseHandler(this.settingsService.GeneralSettings.NetworkSettings).GetLicenseInformation(emailAddress, licenseKey);
			return manageLicenseInfo;
		}

		public ManageLicenseRemoveCodes RemoveHardwareID(string emailAddress, string licenseKey, int order)
		{
			ManageLicenseRemoveCodes manageLicenseInfo = new LicenseHandler(this.settingsService.GeneralSettings.NetworkSettings).RemoveHardwareId(emailAddress, licenseKey, order);
			return manageLicenseInfo;
		}

        private static void SaveLastValidationDate(DateTime lastDate)
        {
            // Stored as a culture-fixed yyyy-MM-dd string, so the time of day is dropped and the
            // window counts from midnight.
            Settings.Default.LastValidationDate = Security.Encrypt(lastDate.ToString("yyyy-MM-dd", new CultureInfo("en-US")), LicenseHandler.HardwareID);
        }

        private static DateTime GetLastValidationDate()
        {
            // MinValue is returned when the setting cannot be decrypted or parsed, which puts any
            // offline check outside the five-day window.
            DateTime datestore = DateTime.MinValue;
            try
            {
                string last = Security.Decrypt(Settings.Default.LastValidationDate, LicenseHandler.HardwareID);
                datestore = DateTime.ParseExact(last, "yyyy-MM-dd", new CultureInfo("en-US"));
            }
            catch { }

            return datestore;
        }

        private static void SaveLastMode(LicensingState lastState)
		{
            Settings.Default.LastMode = Security.Encrypt(lastState.ToString(), LicenseHandler.HardwareID);
		}

		private static LicensingState GetLastMode()
		{
            string valuestore = "";
            // Invalid is returned when no last mode can be read back.
            LicensingState value = LicenseService.LicensingState.Invalid;
            try
            {
                string last = Security.Decrypt(Settings.Default.LastMode, LicenseHandler.HardwareID);
                valuestore = last;
                value = (LicenseService.LicensingState)Enum.Parse(typeof(LicenseService.LicensingState), valuestore);
            }
            catch { }
            return value;
        }

        private void OnLicenseChanged()
        {
            // Raised with a null sender and empty arguments.
            if (this.LicenseChanged != null)
                this.LicenseChanged(null, EventArgs.Empty);
        }
	}
}
