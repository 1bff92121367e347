/*
 * Builds outgoing web requests and web clients whose proxy comes from the general network
 * settings. Each factory method starts from the system default proxy with the default credentials.
 * When the settings enable a proxy, it replaces that with one built from the configured host and
 * port. If proxy authentication is also on, the stored password is decrypted with the class key
 * and paired with the configured user name. Settings are read anew on every call, so a change
 * applies to the next object created.
 */
using System.Net;
using PriraTor.Common.Settings;
using PriraTor.Framework.Utils;
using PriraTor.Plugin.Import;
using PriraTor.Utils;

namespace PriraTor.ServiceModel
{
  public class NetworkService: INetworkService
  {
    /// <summary>
    /// Key passed to SecurityFramework.Decrypt for the stored proxy password, shared by all three
    /// factory methods.
    /// </summary>
    private const string SecurityKey = "SECURITY_KEY_PLACEHOLDER";

    private readonly ISettingsService settingsService;

    public NetworkService(ISettingsService settingsService)
    {
      this.settingsService = settingsService;
    }
    
    public WebRequest CreateWebRequest(System.Uri url)
    {      
      WebRequest idc_request  = WebRequest.Create(url);
      
      idc_request.Proxy = WebRequest.DefaultWebProxy;
      idc_request.Proxy.Credentials = CredentialCache.DefaultCredentials;

      INetworkSettings idc_networkSettings = settingsService.GeneralSettings.NetworkSettings;

      if (idc_networkSettings.UseProxy)
      {
        // Replacing the proxy discards the default credentials set just above, so only the
        // explicit credentials below can apply to it.
        idc_request.Proxy = new System.Net.WebProxy(idc_networkSettings.ProxyName, idc_networkSettings.ProxyPort);
        if (idc_networkSettings.UseAuth)
        {
          try
          {
            // Any exception from decryption or credential creation is caught and ignored, so the
            // request is still returned with the configured proxy but without the configured
            // credentials.
            string idc_password = SecurityFramework.Decrypt(idc_networkSettings.Password, SecurityKey);            
            idc_request.Proxy.Credentials = new System.Net.NetworkCredential(idc_networkSettings.UserName, idc_password);
          }
          catch
          {

          }
        }
      }

      return idc_request;
    }
    public WebRequest CreateWebRequest(System.Uri url, CookieContainer container)
    {
      // The cast is needed to attach the cookie container, and a non-HTTP scheme such as ftp or
      // file yields another WebRequest type, making the cast throw InvalidCastException.
      HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
      
      request.Proxy = WebRequest.DefaultWebProxy;
      request.Proxy.Credentials = CredentialCache.DefaultCredentials;
      request.CookieContainer = container;

      INetworkSettings idc_networkSettings = settingsService.GeneralSettings.NetworkSettings;

      if (idc_networkSettings.UseProxy)
      {
        request.Proxy = new System.Net.WebProxy(idc_networkSettings.ProxyName, idc_networkSettings.ProxyPort);
        if (idc_networkSettings.UseAuth)
        {
          try
          {
            string idc_password = SecurityFramework.Decrypt(idc_networkSettings.Password, SecurityKey);
            request.Proxy.Credentials = new System.Net.NetworkCredential(idc_networkSettings.UserName, idc_password);
          }
          catch
          {

          }
        }
      }

      return request;
    }
    public System.Net.WebClient CreateWebClient()
    {
      // Exposed as the base WebClient type but built as a CookieAwareWebClient, so callers get
      // that subclass's behaviour through the base type.
      System.Net.WebClient webClient = new CookieAwareWebClient();
      webClient.Proxy = WebRequest.DefaultWebProxy;
      webClient.Proxy.Credentials = CredentialCache.DefaultCredentials;


      INetworkSettings idc_networkSettings = settingsService.GeneralSettings.NetworkSettings;

      if (idc_networkSettings.UseProxy)
      {
        webClient.Proxy = new System.Net.WebProxy(idc_networkSettings.ProxyName, idc_networkSettings.ProxyPort);
        if (idc_networkSettings.UseAuth)
        {
          try
          {
            string idc_password = SecurityFramework.Decrypt(idc_networkSettings.Password, SecurityKey);
            webClient.Proxy.Credentials = new System.Net.NetworkCredential(idc_networkSettings.UserName, idc_password);
          }
          catch
          {

          }
        }
      }

      return webClient;
    }
  }
}
