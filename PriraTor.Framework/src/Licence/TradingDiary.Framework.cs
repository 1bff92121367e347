/*
 * Talks to a remote XML-RPC licensing service for the running application and identifies the
 * computer by a hash of its hardware. Each public call takes one shared static lock and builds a
 * fresh service proxy through connectToLicenceRPC from the stored URLs and network settings. It
 * then makes a single remote call and turns the returned object array or integer into local enums,
 * dates and strings. Validate records in _licenseDBError whether the last check failed. GetUpdates
 * skips the service while that flag is set, so a failed validation also blocks update lookups
 * until a later validation returns Valid.
 */
using System;
using System.Linq;
using System.Text;
using PriraTor.Utils;
using System.Management;
using System.Xml.Serialization;
using CookComputing.XmlRpc;
using System.Net;
using System.Globalization;
using System.IO;
using System.Diagnostics;
using System.Reflection;
using PriraTor.Database;
using System.Data.Common;
using PriraTor.ServiceModel.LicenseService;
using System.Security.Cryptography;
using PriraTor.Configuration;
using PriraTor.ObjectModel;

namespace PriraTor.Licence
{
    /// <summary>
    /// One instance holds the current service proxy and network settings; the hardware ID and the
    /// locks are static and shared by all instances.
    /// </summary>
    public class LicenseHandler
    {
        
        /// <summary>
        /// The numbers must match the integer status the service returns as the first element of
        /// IsValid2's result, because Validate casts that integer straight to this enum; an unknown
        /// number still casts but never counts as Valid.
        /// </summary>
        public enum ValidationCode
        {
            Valid = 1,
            ExpiredAndInvalid = 2,
            NotRegistered = 3,
            Error = 4,
            Trial = 5, 
            TrialExpired = 6,
            ExpiredAndValid = 7,
            NotConnected = 8,
            ProxyError = 9
        }

        /// <summary>
        /// Register and RegisterTrial cast the service's integer reply directly to this enum, so
        /// these numbers must stay aligned with the service's codes.
        /// </summary>
        public enum RegisterCode
        {
           Success=1,
           AlreadyRegistered=2,
           Third=3,
           Expired=4,
           NotValid=5,
           TrailAlreadyRegistered=6,
           Failed=7,
           SuccessRenew=8
        }

        #region Private members

        private IPriraTorLicense _licenseAPIService;
        /// <summary>
        /// True after any validation that did not end in Valid, including network and proxy
        /// failures; GetUpdates reads it, and it starts false, so updates can be fetched before any
        /// validation.
        /// </summary>
        private bool _licenseDBError = false;
        /// <summary>
        /// _outerURL serves every normal call; _DistrictURL is used only for update lookups when
        /// the beta update setting is on.
        /// </summary>
        private string _outerURL;
        private string _DistrictURL;
        private AppSettings.NetworkSettings _networkSettings;
     
        #endregion

        #region Synchronizational objects

        /// <summary>
        /// Static, so all instances share it; it keeps each connect-then-call pair together,
        /// because every call replaces the _licenseAPIService field that another thread could be
        /// using.
        /// </summary>
        private static readonly object _sync_OBJ1 = new object();
        /// <summary>
        /// Guards only the building of the cached hardware ID.
        /// </summary>
        private static readonly object _sync_OBJ2 = new object();

        #endregion

        /// <summary>
        /// Returns true only when the service answers Valid; every other answer, including
        /// ExpiredAndValid and Trial, returns false with the server's code in valid. Exceptions
        /// never escape: each catch maps the failure to a code and an errorMsg and sets expiration
        /// to DateTime.MinValue.
        /// </summary>
        public bool Validate(out LicenseHandler.ValidationCode valid, out DateTime expiration, out string errorMsg, out string lastValidInstall)
        {

            // The entry assembly's file version is sent with the hardware ID so the service can
            // judge this installed build.
            FileVersionInfo ver = FileVersionInfo.GetVersionInfo(new FileInfo(Assembly.GetEntryAssembly().Location).FullName);
        
            errorMsg = null;

            try
            {
                lock (_sync_OBJ1)
                {
                    connectToLicenceRPC();
                    Object[] userData = _licenseAPIService.IsValid2(HardwareID,ver.FileVersion);
                    // Element 1 must be a date in exactly yyyy-MM-dd form; ParseExact with a fixed
                    // en-US culture keeps the user's regional settings out of it, and any other
                    // format throws into the general catch.
                    expiration = DateTime.ParseExact((String)userData[1], "yyyy-MM-dd", new CultureInfo("en-US"));
                    valid = (LicenseHandler.ValidationCode)userData[0];
                    lastValidInstall = (String)userData[2];

                    // Any code other than Valid sets the error flag, which then makes GetUpdates
                    // return empty results.
                    if ((ValidationCode)userData[0] == ValidationCode.Valid)
                    {
                        _licenseDBError = false;
                        return true;
                    }
                    _licenseDBError = true;
                    return false;
                    
                }
            }
            catch (WebException ex)
            {
                
                // Only failing to reach the host or resolve its name counts as NotConnected;
                // timeouts, HTTP errors and other web failures report Error with the exception
                // text.
                if (ex.Status==WebExceptionStatus.ConnectFailure || ex.Status==WebExceptionStatus.NameResolutionFailure)
                {
                    errorMsg = Strings.NotConnectedInformationalMessageBody;
                    valid = LicenseHandler.ValidationCode.NotConnected;
                }
                else
                {
                    errorMsg = ex.Message;
                    valid = LicenseHandler.ValidationCode.Error;
                }
               
                expiration = DateTime.MinValue;
                _licenseDBError = true;
            }
            catch (UriFormatException)
            {
                errorMsg = Strings.ProxyErrorInformationalMessageBody;
                valid = LicenseHandler.ValidationCode.ProxyError;

                expiration = DateTime.MinValue;
                _licenseDBError = true;
            }
            catch (Exception ex)
            {
                errorMsg = ex.Message;
                _licenseDBError = true;
                
                valid = LicenseHandler.ValidationCode.Error;
                expiration = DateTime.MinValue;
            }

            // Reached only from the catch blocks, so every failure path ends with an empty
            // lastValidInstall and a false result.
            lastValidInstall = "";
            return false;
        }

          
        /// <summary>
        /// Unlike Validate, exceptions from connecting or from the remote call are not caught and
        /// reach the caller.
        /// </summary>
        public LicenseHandler.RegisterCode Register(string serialNumber)
        {
            lock (_sync_OBJ1)
            {
                connectToLicenceRPC();
                return (LicenseHandler.RegisterCode)_licenseAPIService.Register(serialNumber, HardwareID);                
            }            
        }

        public LicenseHandler.RegisterCode RegisterTrial()
        {
            lock (_sync_OBJ1)
            {
                connectToLicenceRPC();
                return (LicenseHandler.RegisterCode)_licenseAPIService.RegisterTrial(HardwareID);
            }
            
        }

        public string[] GetUpdates()
        {
            // While the last validation failed, returns two empty strings without contacting the
            // service.
            if (_licenseDBError==false)
            {
                FileVersionInfo ver = FileVersionInfo.GetVersionInfo(new FileInfo(Assembly.GetEntryAssembly().Location).FullName);

                lock (_sync_OBJ1)
                {
                    // The beta setting sends this call to _DistrictURL instead of _outerURL.
                    connectToLicenceRPC(_networkSettings.UpdateToBeta);
                    return _licenseAPIService.GetUpdates3(HardwareID, ver.FileVersion);
                }
            }
            else
            {
                return new[] { String.Empty, String.Empty };
            }
        }


        /// <summary>
        /// Answer layout: element 0 is the result code, elements 1 and 2 are the two registered
        /// hardware IDs, and elements 3 and 4 are their dates as yyyy-MM-dd strings. Exceptions
        /// propagate to the caller.
        /// </summary>
        public ManageLicenseStore GetLicenseInformation(string emailAddress, string licenseKey)
        {
            ManageLicenseStore retval = new ManageLicenseStore();
            lock (_sync_OBJ1)
            {
                connectToLicenceRPC();
                Object[] answer;
                answer = _licenseAPIService.GetLastModificationDates(emailAddress, licenseKey);
                retval.Code = (ManageLicenseCodes)answer[0];

                retval.HardwareID1 = (string)answer[1];
                retval.HardwareID2 = (string)answer[2];

                // An empty string means that slot has no date and becomes null; a non-empty value
                // in another format makes ParseExact throw to the caller.
                if ((string)answer[3] == string.Empty)
                    retval.LastModDate1 = null;
                else
                    retval.LastModDate1 = DateTime.ParseExact((string)answer[3], "yyyy-MM-dd", new CultureInfo("en-US"));

                if ((string)answer[4] == string.Empty)
                    retval.LastModDate2 = null;
                else
                    retval.LastModDate2 = DateTime.ParseExact((string)answer[4], "yyyy-MM-dd", new CultureInfo("en-US"));
            }
            return retval;
        }

        /// <summary>
        /// order is passed unchanged to the service to choose which registered hardware ID to
        /// delete; the reply is cast to ManageLicenseRemoveCodes.
        /// </summary>
        public ManageLicenseRemoveCodes RemoveHardwareId(string emailAddress, string licenseKey, int order)
        {            
            lock (_sync_OBJ1)
            {
                connectToLicenceRPC();
                return (ManageLicenseRemoveCodes)_licenseAPIService.DeleteHardwareID(emailAddress, licenseKey, order);
            }            
        }

        /// <summary>
        /// Builds the ID once from CPU ID, system drive serial and motherboard ID, joined in that
        /// order, so a change to any of the three gives a different ID.
        /// </summary>
        public static string HardwareID
        {
            get
            {
                if (String.IsNullOrWhiteSpace(_hardwareId))
                {
                    lock (_sync_OBJ2)
                    {
                        StringBuilder inputData = new StringBuilder();
                        
                        inputData.Append(RunningContext.Current.CPUID);
                        inputData.Append(RunningContext.Current.SystemDriveSerial);
                        inputData.Append(RunningContext.Current.MotherBoardID);

                        // HMAC-SHA1 with a fixed ASCII key, so the same hardware always yields the
                        // same ID on every run.
                        var hashType = new HMACSHA1();
                        hashType.Key = System.Text.Encoding.ASCII.GetBytes("HARDWARE_ID_HMAC_KEY_PLACEHOLDER");

                        hashType.ComputeHash(System.Text.Encoding.ASCII.GetBytes(inputData.ToString()));

                        StringBuilder sb = new StringBuilder();
                        // Each hash byte becomes two uppercase hex digits, for example 0x0A gives
                        // "0A"; SHA-1 yields 20 bytes, so the ID is 40 characters.
                        for (int i = 0; i < hashType.Hash.Length; i++)
                        {
                            sb.Append(hashType.Hash[i].ToString("X2"));
                        }
                        _hardwareId = sb.ToString();
                    }
                }
                return _hardwareId;
            }
        }

        

        private void connectToLicenceRPC()
        {
            connectToLicenceRPC(false);
        }

        /// <summary>
        /// Replaces the proxy on every call, so changes to the URLs or network settings take effect
        /// on the next request.
        /// </summary>
        private void connectToLicenceRPC(bool updateToBeta)
        {

            _licenseAPIService = XmlRpcProxyGen.Create<IPriraTorLicense>();

            if (updateToBeta)
                _licenseAPIService.Url = _DistrictURL;
            else
                _licenseAPIService.Url = _outerURL;
            // By default the system proxy is used with the current user's credentials.
            _licenseAPIService.Proxy = WebRequest.DefaultWebProxy;
            _licenseAPIService.Proxy.Credentials = CredentialCache.DefaultCredentials;


            // An explicit proxy replaces the system one; credentials are set only when
            // authentication is enabled.
            if (_networkSettings.UseProxy)
            {
                WebProxy proxy = new WebProxy(_networkSettings.ProxyName, _networkSettings.ProxyPort);


                _licenseAPIService.Proxy = proxy;
            
                if (_networkSettings.UseAuth)
                {
                        // A failure while setting the credentials is ignored, and the proxy is
                        // used without them.
                        try
                        {
                            _licenseAPIService.Proxy.Credentials = new System.Net.NetworkCredential(_networkSettings.UserName, _networkSettings.Password);
                        }
                        catch
                        { }
                    }
                
            }
        }

        



        /// <summary>
        /// Cached hardware ID shared across instances; it stays null or blank until HardwareID is
        /// first read.
        /// </summary>
        private static string _hardwareId;
        
    }
}
