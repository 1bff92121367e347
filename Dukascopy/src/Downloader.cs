/*
 * Holds one trader's login name, password, demo-or-live flag and import context, all set once by
 * the constructor, beside two fixed broker login addresses.
 */
using HtmlAgilityPack;
using PriraTor.Plugin.Import;

namespace Dukascopy
{
    internal class Downloader
    {
        string UserName { get; set; }
        string Password { get; set; }

        ImportContext _Services;
        private bool _Demo;

        public Downloader(ImportContext services, string username, string password, bool demo)
        {
            UserName = username;
            Password = password;
            _Demo = demo;
            _Services = services;
        }
        /// <summary>
        /// Static, so every instance shares these two addresses.
        /// </summary>
        static string _DemoUrl = "https://demo-login.dukascopy.com";
        static string _LiveUrl = "https://live-login.dukascopy.com";

    }
}
