/*
 * Describes an import plug-in to the trading journal host. Fixed strings give its name, its
 * identifier and the label of its one enabled button, and flags report that it has a setup step
 * and is visible. Either Initialize overload stores the import context, and the two-argument
 * overload also keeps the data-feed channels.
 */
using Oanda.V20.Service;
using PriraTor.Common;
using PriraTor.Plugin.Import;
using PriraTor.Plugin.Model;
using PriraTor.Plugin.Settings;
using System.Web.Script.Serialization;

namespace Oanda
{
    public class OandaOAuthImporterV3
    {
        private readonly JavaScriptSerializer _JsonSerializer = new JavaScriptSerializer();

        private ResetServiceV2 _RestService;
        private ImportContext _ImportContext;
        private IDataFeedChannels _Channels;

        public string ShortDescription
        {
            get { return "OANDA V3 experimental"; }
        }

        public string ID
        {
            get { return "OANDA_OAuth_V3"; }
        }

        public string FirstButtonText
        {
            get { return "OANDA V3"; }
        }

        /// <summary>
        /// Only the first button reports enabled; the second and third always return false.
        /// </summary>
        public bool FirstButtonEnabled
        {
            get { return true; }
        }

        public bool SecondButtonEnabled
        {
            get { return false; }
        }

        public bool ThirdButtonEnabled
        {
            get { return false; }
        }

        public bool HasSetup
        {
            get { return true; }
        }

        public bool Hidden
        {
            get { return false; }
        }

        public void Destruct()
        {
            
        }

        public void Initialize(ImportContext services)
        {
            this._ImportContext = services;
        }

        /// <summary>
        /// Both overloads replace the stored context. The one-argument form leaves any channels
        /// stored earlier in place.
        /// </summary>
        public void Initialize(ImportContext services, IDataFeedChannels channels)
        {
            this._ImportContext = services;
            this._Channels = channels;
        }
    }
}
