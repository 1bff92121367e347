/*
 * Wraps an import plugin for display and selection, exposing its description, button captions and
 * states and setup flag, and handing back the plugin itself for calls.
 */
using PriraTor.Plugin.Import;

namespace PriraTor.ServiceModel
{
  public class ImportPluginView
  {
    private readonly IImportPlugin plugin;

    public ImportPluginView(IImportPlugin plugin)
    {
      this.plugin = plugin;
    }

    public override string ToString()
    {
      // Lists that show the view as text display the plugin's short description.
      return ShortDescription;
    }

    public string ShortDescription
    {
      get { return plugin.ShortDescription; }
    }

    public string ID
    {
      // Only this getter checks for a null plugin; it returns "None", as for the view made by
      // Empty.
      get { return plugin != null ? plugin.ID : "None"; }
    }

    public string FirstButtonText
    {
      get { return plugin.FirstButtonText; }
    }

    public string SecondButtonText
    {
      get { return plugin.SecondButtonText; }
    }

    public string ThirdButtonText
    {
      get { return plugin.ThirdButtonText; }
    }

    public bool FirstButtonEnabled
    {
      get { return plugin.FirstButtonEnabled; }
    }

    public bool SecondButtonEnabled
    {
      get { return plugin.SecondButtonEnabled; }
    }

    public bool ThirdButtonEnabled
    {
      get { return plugin.ThirdButtonEnabled; }
    }

    public bool HasSetup
    {
      get { return plugin.HasSetup; }
    }

    public IImportPlugin Plugin
    {
      get { return plugin; }
    }

    public static ImportPluginView Empty
    {
      // Returns a new instance on each read, so two Empty views are different objects.
      get { return new ImportPluginView(null); }
    }
  }
}
