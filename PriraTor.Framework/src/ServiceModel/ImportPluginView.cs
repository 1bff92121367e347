/*
 * Wraps an import plugin for display, passing its name, ID, button captions and states, and setup
 * flag straight through.
 */
using PriraTor.Common;
using PriraTor.Plugin.Import;
using IImportPlugin = PriraTor.Plugin.Import.IImportPlugin;

namespace PriraTor.ServiceModel
{
	public class ImportPluginView
	{
		private readonly IImportPlugin _plugin;

		public ImportPluginView(IImportPlugin plugin)
		{
			_plugin = plugin;
		}

		/// <summary>
		/// Returning ShortDescription lets list controls that show items by ToString display the
		/// plugin's name.
		/// </summary>
		public override string ToString()
		{
			return ShortDescription;
		}

		public string ShortDescription => _plugin.ShortDescription;

		/// <summary>
		/// Only ID tolerates the null plugin held by Empty, reporting "None".
		/// </summary>
		public string ID => _plugin == null ? "None" : _plugin.ID;

		public string FirstButtonText => _plugin.FirstButtonText;

		public string SecondButtonText => _plugin.SecondButtonText;

		public string ThirdButtonText => _plugin.ThirdButtonText;

		public bool FirstButtonEnabled => _plugin.FirstButtonEnabled;

		public bool SecondButtonEnabled => _plugin.SecondButtonEnabled;

		public bool ThirdButtonEnabled => _plugin.ThirdButtonEnabled;

		public bool HasSetup => _plugin.HasSetup;

		public IImportPlugin Plugin => _plugin;

		public static ImportPluginView Empty
		{
			// Each read creates a new instance.
			get { return new ImportPluginView(null); }
		}
	}
}
