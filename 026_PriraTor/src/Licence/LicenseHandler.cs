/*
 * Talks to a remote XML-RPC licensing service: it validates the running install, registers serial
 * numbers or trials, fetches update information, and reads or removes the hardware bindings of a
 * license. Every remote call first rebuilds the proxy from the current network settings and runs
 * under one static lock, so calls from any instance are serialized and use the proxy configuration
 * as it is at that moment. The machine identity sent with the calls is a hex string derived from
 * hardware identifiers, computed lazily and cached for the process. Validate records whether the
 * license was accepted, and GetUpdates skips the remote call when that validation failed on the
 * same instance.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Globalization;

using PriraTor.Common.License;
using PriraTor.ServiceModel;
using PriraTor.Common.Settings;
using PriraTor.Utils;
using PriraTor.Framework;

using CookComputing.XmlRpc;

namespace PriraTor.Licence
{
    public class LicenseHandler
    {
        #region Fields

        /// <summary>
        /// Static so every instance shares it; serializes proxy rebuilding and remote calls across
        /// handler instances.
        /// </summary>
        private static readonly object _SyncObject = new object();
        /// <summary>
        /// Guards computing the cached hardware ID.
        /// </summary>
        private static readonly object _HardwareIDSyncObject = new object();

        private string _Url = "https://license.journal-service.example/RPC2";
        private string _UrlBeta = "https://license2.journal-service.example/RPC2";
        /// <summary>
        /// Replaced before every remote call by ReCreateProxy; the instance built in the
        /// constructor only holds the default address until then.
        /// </summary>
        private IPriraTorLicense _LicenseProxy;
        /// <summary>
        /// Set by Validate: false after an Ok result, true on any other code or error. It starts
        /// false, so GetUpdates calls the service when Validate has not run on this instance.
        /// </summary>
        private bool _UpdateDisabled;
        /// <summary>
        /// Cached hex hardware ID, shared by all instances and filled on the first read of
        /// HardwareID.
        /// </summary>
        private static string _HardwareID;

        private INetworkSettings _NetworkSettings;

        #endregion

        public LicenseHandler(INetworkSettings networkSettings)
        {
            _NetworkSettings = networkSettings;
            _LicenseProxy = CookComputing.XmlRpc.XmlRpcProxyGen.Create<IPriraTorLicense>();
            _LicenseProxy.Url = _Url;
        }

        #region Methods

        /// <summary>
        /// Returns true only when the service answers Ok. The reply array holds the code, the
        /// expiration as yyyy-MM-dd text and the last valid install, and all three become out
        /// values. On failure, connection and name-resolution errors map to NotConnected with a
        /// localized message, other web errors to FailedValidation with the exception text, a
        /// malformed URI to BadProxySettings, and anything else to FailedValidation; each failure
        /// path sets expiration to MinValue and lastValidInstall to empty.
        /// </summary>
        public bool Validate(out ValidationCode valid, out DateTime expiration, out string errorMsg, out string lastValidInstall)
        {
            // The file version of the entry executable is sent to the service together with the
            // hardware ID.
            FileVersionInfo fvi = FileVersionInfo.GetVersionInfo(new FileInfo(Assembly.GetEntryAssembly().Location).FullName);

            errorMsg = null;

            try
            {
                lock (_SyncObject)
                {
                    ReCreateProxy();

                    object[] ret = _LicenseProxy.IsValid2(HardwareID, fvi.FileVersion);

                    // Exact format with en-US culture, so the local culture cannot change how the
                    // date text is read; text in another format throws and ends in the general
                    // catch as FailedValidation.
                    expiration = DateTime.ParseExact((string)ret[1], "yyyy-MM-dd", (IFormatProvider)new CultureInfo("en-US"));
                    valid = (ValidationCode)ret[0];
                    lastValidInstall = (string)ret[2];

                    // Any code other than Ok, TrialRunning included, disables update lookups for
                    // this instance.
                    if ((ValidationCode)ret[0] == ValidationCode.Ok)
                    {
                        _UpdateDisabled = false;
                        return true;
                    }

                    _UpdateDisabled = true;
                    return false;
                }
            }
            catch (WebException ex)
            {
                // An unreachable server or an unresolved host counts as offline, which
                // LicenseService treats differently from a rejected license.
                if (ex.Status == WebExceptionStatus.ConnectFailure || ex.Status == WebExceptionStatus.NameResolutionFailure)
                {
                    errorMsg = SR.US_NotConnected;
                    valid = ValidationCode.NotConnected;
                }
                else
                {
                    errorMsg = ex.Message;
                    valid = ValidationCode.FailedValidation;
                }
                expiration = DateTime.MinValue;
                _UpdateDisabled = true;
            }
            catch (UriFormatException ex)
            {
                // this happens when proxy settings are not valid
                errorMsg = SR.LR_ProxySettings;
                valid = ValidationCode.BadProxySettings;
                expiration = DateTime.MinValue;
                _UpdateDisabled = true;
            }
            catch (Exception ex)
            {
                errorMsg = ex.Message;
                _UpdateDisabled = true;
                valid = ValidationCode.FailedValidation;
                expiration = DateTime.MinValue;
            }
            // Reached only from the catch blocks, because both branches of the try block return.
            lastValidInstall = "";
            return false;
        }

        /// <summary>
        /// Sends the serial number with this machine's hardware ID and casts the reply to
        /// RegisterCode; exceptions from the call reach the caller.
        /// </summary>
        public RegisterCode Register(string serialNumber)
        {
            lock (_SyncObject)
            {
                ReCreateProxy();
                return (RegisterCode)_LicenseProxy.Register(serialNumber, HardwareID);
            }
        }

        /// <summary>
        /// Like Register, but asks the service to start a trial for this hardware ID.
        /// </summary>
        public RegisterCode RegisterTrial()
        {
            lock (_SyncObject)
            {
                ReCreateProxy();
                return (RegisterCode)_LicenseProxy.RegisterTrial(HardwareID);
            }
        }

        /// <summary>
        /// Returns the service's update array, or two empty strings when the last Validate on this
        /// instance did not succeed.
        /// </summary>
        public string[] GetUpdates()
        {
            if (!_UpdateDisabled)
            {
                FileVersionInfo fvi = FileVersionInfo.GetVersionInfo(new FileInfo(Assembly.GetEntryAssembly().Location).FullName);
                string[] ret;
                lock (_SyncObject)
                {
                    // Uses the beta address when the UpdateToBeta setting is on; every other call
                    // here goes to the regular address.
                    ReCreateProxy(_NetworkSettings.UpdateToBeta);
                    ret = _LicenseProxy.GetUpdates3(HardwareID, fvi.FileVersion);
                }
                return ret;
            }
            else
            {
                return new string[] { string.Empty, string.Empty };
            }
        }

        /// <summary>
        /// Reply order is code, two bound hardware IDs, then two last-change dates; an empty date
        /// string becomes null, otherwise it is parsed like the Validate expiration.
        /// </summary>
        public ManageLicenseStore GetLicenseInformation(string emailAddress, string licenseKey)
        {
            ManageLicenseStore retStore = new ManageLicenseStore();
            lock (_SyncObject)
            {
                ReCreateProxy();
                object[] ret = _LicenseProxy.GetLastModificationDates(emailAddress, licenseKey);
                retStore.Code = (ManageLicenseCodes)ret[0];
                retStore.HardwareID1 = (string)ret[1];
                retStore.HardwareID2 = (string)ret[2];

                // convert date   yyyy-mm-dd date formats to .net DateTime
                if ((string)ret[3] == "")
                {
                    retStore.LastModDate1 = null;
                }
                else
                {
                    retStore.LastModDate1 = DateTime.ParseExact((string)ret[3], "yyyy-MM-dd", (IFormatProvider)new CultureInfo("en-US"));
                }
                if ((string)ret[4] == "")
                {
                    retStore.LastModDate2 = null;
                }
                else
                {
                    retStore.LastModDate2 = DateTime.ParseExact((string)ret[4], "yyyy-MM-dd", (IFormatProvider)new CultureInfo("en-US"));
                }
            }
            return retStore;
        }

        /// <summary>
        /// Passes order unchanged to choose the binding to delete and casts the reply to the
        /// removal code.
        /// </summary>
        public ManageLicenseRemoveCodes RemoveHardwareId(string emailAddress, string licenseKey, int order)
        {
            lock (_SyncObject)
            {
                ReCreateProxy();
                return (ManageLicenseRemoveCodes)_LicenseProxy.DeleteHardwareID(emailAddress, licenseKey, order);
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Concatenates the CPU ID, system drive serial and motherboard ID, hashes them with
        /// HMAC-SHA1 under a fixed key, and formats the 20-byte hash as 40 uppercase hex digits.
        /// The cached result means hardware changes after the first read are not seen until the
        /// process restarts.
        /// </summary>
        public static string HardwareID
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_HardwareID))
                {
                    lock (_HardwareIDSyncObject)
                    {
                        StringBuilder sb = new StringBuilder();

                        sb.Append(RunningContext.Current.CPUID);
                        sb.Append(RunningContext.Current.SystemDriveSerial);
                        sb.Append(RunningContext.Current.MotherBoardID);

                        HMACSHA1 hmacsha1 = new HMACSHA1();
                        hmacsha1.Key = Encoding.ASCII.GetBytes("HARDWARE_ID_HMAC_KEY_PLACEHOLDER");
                        hmacsha1.ComputeHash(Encoding.ASCII.GetBytes(sb.ToString()));

                        StringBuilder HexString = new StringBuilder();

                        for (int i = 0; i < hmacsha1.Hash.Length; i++)
                        {
                            // "X2" writes each byte as two uppercase hex digits, so byte 10
                            // becomes "0A".
                            HexString.Append(hmacsha1.Hash[i].ToString("X2"));
                        }

                        _HardwareID = HexString.ToString();
                    }
                }
                return _HardwareID;
            }
        }
        #endregion

        #region Helper methods

        private void ReCreateProxy()
        {
            ReCreateProxy(false);
        }

        /// <summary>
        /// Builds a fresh proxy on each call, so edits to the network settings take effect at once.
        /// It starts from the system default proxy with the current user's credentials; when
        /// UseProxy is on, that is replaced by a proxy at ProxyName and ProxyPort, and when UseAuth
        /// is also on the stored user name and password are attached. An invalid host can throw
        /// UriFormatException in the WebProxy constructor, which Validate reports as bad proxy
        /// settings.
        /// </summary>
        private void ReCreateProxy(bool useBeta)
        {
            _LicenseProxy = CookComputing.XmlRpc.XmlRpcProxyGen.Create<IPriraTorLicense>();
            if (useBeta)
            {
                _LicenseProxy.Url = _UrlBeta;
            }
            else
            {
                _LicenseProxy.Url = _Url;
            }
            _LicenseProxy.Proxy = WebRequest.DefaultWebProxy;
            _LicenseProxy.Proxy.Credentials = CredentialCache.DefaultCredentials;

            if (_NetworkSettings.UseProxy)
            {
                _LicenseProxy.Proxy = new WebProxy(_NetworkSettings.ProxyName, _NetworkSettings.ProxyPort);
                if (_NetworkSettings.UseAuth)
                {
                    try
                    {
                        // Failures while setting credentials are ignored, which leaves the proxy
                        // without them.
                        _LicenseProxy.Proxy.Credentials = new NetworkCredential(_NetworkSettings.UserName, _NetworkSettings.Password);
                    }
                    catch { }
                }
            }
        }

        #endregion
    }
}
