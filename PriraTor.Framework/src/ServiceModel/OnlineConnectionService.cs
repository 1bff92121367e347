/*
 * Loads online price plugins from a Plugins folder beside the entry assembly and opens a quote
 * connection through the first plugin found. LoadPlugins must run before Connect, which indexes
 * the plugin list. Clear disposes and forgets the listed connections but leaves the loaded plugins
 * in place.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.IO;

using PriraTor.Plugin.Online;

namespace PriraTor.ServiceModel
{
	/// <summary>
	/// Used to fetch online prices
	/// </summary>
	public class OnlineConnectionService : ServiceBase
	{
		private readonly List<IOnlineConnection> _Connections = new List<IOnlineConnection>();
		private readonly List<IOnlinePlugin> _Plugins = new List<IOnlinePlugin>();

		internal OnlineConnectionService(PriraTor.Framework.PriraTorFramework hub)
			: base(hub)
		{
		}
		
		public void Clear()
		{
			foreach(IOnlineConnection connection in _Connections)
			{
				connection.Dispose();
			}
			_Connections.Clear();
		}

		public void LoadPlugins()
		{
			string codeBase = Assembly.GetEntryAssembly().CodeBase;
			Uri uri = new Uri(codeBase);
			FileInfo info = new FileInfo(uri.LocalPath);

			// The folder is created when absent, so a first run finds zero plugins instead of
			// failing.
			DirectoryInfo pluginDirectory = new DirectoryInfo(info.DirectoryName + @"\Plugins");
			if(!pluginDirectory.Exists)
			{
				pluginDirectory.Create();
			}

			foreach(FileInfo pluginFile in pluginDirectory.GetFiles("*.dll"))
			{
				try 
				{
					Assembly assembly = Assembly.LoadFile(pluginFile.FullName);
					assembly.GetCustomAttributes(false);
					foreach(Type type in assembly.GetTypes())
					{
						try 
						{
							// Each type assignable to IOnlinePlugin is created through its
							// parameterless constructor; any file or type that fails to load or
							// construct is skipped without notice.
							if(typeof(IOnlinePlugin).IsAssignableFrom(type))
							{
								IOnlinePlugin plugin = (IOnlinePlugin)Activator.CreateInstance(type);
								_Plugins.Add(plugin);
							}
						}
						catch(Exception) {}
					}
				}
				catch(Exception) {}
			}
		}

		public void Connect()
		{
			if(_Plugins.Count == 0)
			{
				return;
			}
			IOnlineConnection connection = _Plugins[0].Connect(null);
			_Connections.Add(connection);
			connection.Subscribe("MSFT");
		}
	}
}
