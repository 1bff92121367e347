/*
 * Starts the Windows Forms application. It first sets a browser-emulation registry value when
 * running with administrator rights, parses the command line, configures logging and upgrades user
 * settings. It then builds an Autofac container from plugin DLLs in a Plugins folder plus several
 * service modules. Skin, thread-pool, culture and font settings are applied before the main form
 * is created with that container. Database-file arguments are passed to the form, global exception
 * handlers are attached, and the message loop runs.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using System.Threading;
using System.Windows.Forms;
using Autofac;
using CommandLine;
using DevExpress.LookAndFeel;
using DevExpress.Skins;
using DevExpress.UserSkins;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using log4net.Config;
using Microsoft.Win32;
using PriraTor.Database.Extensibility;
using PriraTor.DockSuite;
using PriraTor.Framework.Calculation;
using PriraTor.Framework.ModelExtension;
using PriraTor.ServiceModel;
using PriraTor.Utils;
using PriraTor.Winforms.Database;
using PriraTor.Winforms.Util;

internal static class Program
{
    /// <summary>
    /// Assigned once in Main just before the message loop starts, and null until then.
    /// </summary>
    public static MainForm MainForm;

    /// <summary>
    /// Names of DLLs in the Plugins folder that SetPluginDependencies never loads. The set uses the
    /// default string comparer, so matching is case-sensitive.
    /// </summary>
    public static HashSet<string> SkippedPluginFiles = new HashSet<string>
    {
        "fxmsg.dll",
        "gsexpat.dll",
        "gstool3.dll",
        "gszlib.dll",
        "httplib.dll",
        "log4cplus.dll",
        "msvcp80.dll",
        "msvcr100.dll",
        "msvcr80.dll",
        "pdas.dll",
        "ForexConnect.dll",
        "mscorlib.dll",
        "fxcore2.dll",
        "fxtp.dll",
        "QTrade.dll",
        "CharlesSchwab.dll",
        "RestSharp.dll",
    };

    [STAThread]
    private static void Main(string[] args)
    {
        try
        {
            // Runs before logging is configured, so a failure here reaches only the outer catch.
            FixRegistry();

            var options = new CommandLineOptions();
            Parser.Default.ParseArgumentsStrict(args, options);
            XmlConfigurator.Configure();

            try
            {
                // If the user config file is corrupted, it is deleted and startup stops, so the
                // next run starts from default settings. The file name comes from the exception,
                // or from its inner exception when the outer one carries none.
                UpdateSettings();
            }
            catch (ConfigurationException e)
            {
                if (!string.IsNullOrEmpty(e.Filename))
                    File.Delete(e.Filename);
                else
                    File.Delete(((ConfigurationException)e.InnerException).Filename);
                MessageBox.Show("Configuration file has been corrupted! Please restart TradingDiary Pro", "Configuration file problem");
                return;
            }
            if (PriraTor.Properties.Settings.Default.DirectXRendering)
                WindowsFormsSettings.ForceDirectXPaint();
            var builder = new ContainerBuilder();

            SetPluginDependencies(builder);

            builder.RegisterModule(new PriraTor.Framework.ServiceModel.ServiceRegistry());
            builder.RegisterModule(new PluginServiceRegistry());
            builder.RegisterModule(new DockSuiteServiceRegistry());
            builder.RegisterModule(new ReportsRegistry());
            builder.RegisterModule(new WinformsUtilServiceRegistry());
            builder.RegisterModule(new DatabaseExtensibilityServiceRegistry());
            builder.RegisterModule(new WinformsDatabaseServiceRegistry());
            // The parsed options object itself answers every resolution of ILayoutLoadGuard.
            builder.RegisterInstance(options).As<ILayoutLoadGuard>();

            var container = builder.Build();
            SkinManager.Default.RegisterAssembly(typeof (OfficeSkins).Assembly);
            // Caps the pool at 250 worker and 250 I/O threads. SetMaxThreads changes nothing if
            // the values are below the processor count.
            ThreadPool.SetMaxThreads(250, 250);
            SkinManager.EnableMdiFormSkins();
            LookAndFeelHelper.ForceDefaultLookAndFeelChanged();
            BonusSkins.Register();
            // This call must come before any window is created, or it throws.
            Application.SetCompatibleTextRenderingDefault(false);
            Application.EnableVisualStyles();

            // Set before MainForm is built so that culture-dependent resources load in the
            // configured language.
            System.Threading.Thread.CurrentThread.CurrentUICulture=PriraTor.Properties.Settings.Default.Language;
            var font=TransformFont(AppearanceObject.DefaultFont);
            if (font!=null)
                AppearanceObject.DefaultFont = font;
            font=TransformFont(AppearanceObject.DefaultMenuFont);
            if (font!=null)
                AppearanceObject.DefaultMenuFont = font;
            SkinManager.EnableFormSkins();
            MainForm = new MainForm(container);

            // Uses a substring match, so an argument only needs to contain the database extension
            // somewhere, not end with it.
            foreach (var arg in args)
            {
                if (arg.Contains(Constants.DBFileExtension))
                {
                    MainForm.SetStartupFile(arg);
                }
            }
            // Attached after MainForm is constructed, so exceptions thrown during construction go
            // to the outer catch instead.
            Application.ThreadException += UnhandledUIExceptionHandler;
            AppDomain.CurrentDomain.UnhandledException += UnhandledExceptionHandler;
            Application.Run(MainForm);
        }
        catch (Exception ex)
        {
            if (ex.InnerException != null)
                MessageBox.Show(ex.InnerException.Message, "Inner exception");
            MessageBox.Show(ex.StackTrace, "Stack Trace");
        }
    }

    /// <summary>
    /// Shifts a font by the configured size's offset from 7.875. For example, a FontSize of 9.875
    /// gives an offset of 2, so an 8.25 pt font becomes 10.25 pt. A FontSize of exactly 7.875
    /// returns null, and callers then keep the current font.
    /// </summary>
    private static Font TransformFont(Font font)
    {
        var fontSizeDiff = PriraTor.Properties.Settings.Default.FontSize - 7.875f;
        if (fontSizeDiff == 0)
            return null;

        return new Font(font.FontFamily, font.SizeInPoints + fontSizeDiff, font.Style);
    }

    /// <summary>
    /// When CallUpdate is set, values are copied from the previous version's settings. The flag is
    /// then cleared and saved so the copy happens only once.
    /// </summary>
    private static void UpdateSettings()
    {
        if (PriraTor.Properties.Settings.Default.CallUpdate)
        {
            PriraTor.Properties.Settings.Default.Upgrade();
            PriraTor.Properties.Settings.Default.CallUpdate = false;
            PriraTor.Properties.Settings.Default.Save();
        }
    }

    /// <summary>
    /// Runs only with administrator rights. It writes 11001 for this executable unless that value
    /// is already present, and returns quietly when the key is absent.
    /// </summary>
    private static void FixRegistry()
    {
        var identity = WindowsIdentity.GetCurrent();
        var principal = new WindowsPrincipal(identity);
        //Check for admin (administrator) rights
        if (principal.IsInRole(WindowsBuiltInRole.Administrator))
        {
            var fbea = Registry.LocalMachine.OpenSubKey
                (@"Software\\Microsoft\\Internet Explorer\\Main\\FeatureControl\\FEATURE_BROWSER_EMULATION", true);
            if (fbea == null) return; // no such key (mono)
            var s = Path.GetFileName(Assembly.GetExecutingAssembly().Location);
            var fbeav = fbea.GetValue(s);
            if (fbeav == null || (int) fbeav != 11001)
            {
                fbea.SetValue(s, 11001, RegistryValueKind.DWord);
            }
        }
    }


    /// <summary>
    /// UI-thread exceptions are reported without ending the message loop.
    /// </summary>
    private static void UnhandledUIExceptionHandler(object sender, ThreadExceptionEventArgs e)
    {
        UiFeedbackHost.ShowExceptionReport(e.Exception);
    }

    private static void UnhandledExceptionHandler(object sender, UnhandledExceptionEventArgs e)
    {
        // ExceptionObject need not be an Exception, so ex can be null here.
        var ex = e.ExceptionObject as Exception;
        UiFeedbackHost.ShowExceptionReport(ex);
    }

    /// <summary>
    /// Finds or creates the Plugins folder beside the entry assembly. Every DLL there that is not
    /// skipped is loaded, and its types are registered under an interface named IImportPlugin or
    /// IDataFeedPlugin. Only the interface name is compared, so a matching name from any namespace
    /// counts.
    /// </summary>
    private static void SetPluginDependencies(ContainerBuilder builder)
    {
        // CodeBase is a URI, and LocalPath turns it into a file-system path.
        var baseDirUri = new Uri(Assembly.GetEntryAssembly().CodeBase);
        var baseDir = new FileInfo(baseDirUri.LocalPath);
        var di = new DirectoryInfo(baseDir.DirectoryName + "\\Plugins");
        if (!di.Exists) di.Create();

        var fis = di.GetFiles("*.dll");
        foreach (var fi in fis)
        {
            // Any exception while loading or registering one file skips that file, and the
            // remaining files are still processed.
            try
            {
                // Skips listed names, names starting with System, and names containing DevExpress.
                if (SkippedPluginFiles.Contains(fi.Name) || fi.Name.StartsWith("System") || fi.Name.Contains("DevExpress"))
                    continue;

                var pluginAssembly = Assembly.LoadFile(fi.FullName);
                builder.RegisterAssemblyTypes(pluginAssembly)
                    .Where(a => a.GetInterfaces().Any(t => t.Name == "IImportPlugin"))
                    .As(a => a.GetInterfaces().First(t => t.Name == "IImportPlugin"));

                builder.RegisterAssemblyTypes(pluginAssembly)
                    .Where(v => v.GetInterfaces().Any(t => t.Name=="IDataFeedPlugin"))
                    .As(v=> v.GetInterfaces().First(t => t.Name == "IDataFeedPlugin"));
            }
            catch
            {
            }
        }
    }
}

/// <summary>
/// Holds a replaceable factory that builds per-account dictionaries of named values. The getter
/// returns null until a factory is set.
/// </summary>
public sealed class AccountValueHolder
{
    private Func<Dictionary<AccountExt, Dictionary<string, object>>> valueFactory;

    public Func<Dictionary<AccountExt, Dictionary<string, object>>> GetValueFactory()
    {
        return valueFactory;
    }

    public void SetValueFactory(Func<Dictionary<AccountExt, Dictionary<string, object>>> p)
    {
        valueFactory = p;
    }
}
