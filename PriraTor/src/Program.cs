/*
 * Starts the application in a fixed order. Main sets a per-executable browser-emulation registry
 * value when run as administrator, parses the arguments and configures logging. It then migrates
 * user settings, deleting the settings file and stopping if that file cannot be read. Next it
 * builds an Autofac container from the plugin DLLs and the service modules and applies skins, UI
 * culture and a font-size offset. Finally it creates the main window, opens the journal files
 * named in the arguments and runs the message loop, showing startup errors in message boxes.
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
using PriraTor.DockSuite;
using PriraTor.Properties;
using log4net.Config;
using DevExpress.Skins;
using DevExpress.LookAndFeel;
using DevExpress.UserSkins;
using DevExpress.XtraEditors;
using PriraTor.Database.Extensibility;
using PriraTor.Framework.Calculation;
using PriraTor.Framework.ServiceModel;
using PriraTor.ServiceModel;
using PriraTor.Utils;
using PriraTor.Winforms.Database;
using PriraTor.Winforms.Util;
using Microsoft.Win32;


internal static class ApplicationBootstrap
{
    /// <summary>
    /// Writes the DWORD 11001 under the executable's file name in the HKLM
    /// FEATURE_BROWSER_EMULATION key, only for members of the Administrators role and only when the
    /// value is missing or different; other runs leave the registry untouched.
    /// </summary>
    private static void UptadedateX64KeyRegX(){
         var wp = new WindowsPrincipal(WindowsIdentity.GetCurrent());
         var isAdmin = wp.IsInRole(WindowsBuiltInRole.Administrator);
         if(isAdmin){
           var reg = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION",true);
           var fileName = Path.GetFileName(Assembly.GetExecutingAssembly().Location);
           if(reg==null)
               return;
           var res = reg.GetValue(fileName);
           if(res==null || (int)res != 11001)
           reg.SetValue(fileName,11001,RegistryValueKind.DWord);
         }

    }
    [STAThread]
    static void Main(string[] args)
    {
        try {
            UptadedateX64KeyRegX();
            var commandLineOptions = new CommandLineOptions();
            // The filled options object is registered in the container further down, so parsing
            // has to finish before the build.
            Parser.Default.ParseArgumentsStrict(args, commandLineOptions);
            XmlConfigurator.Configure();
            try
            {
                // Runs before any other Settings read, because a corrupt user config throws
                // ConfigurationException here and the handler deletes that file so the next start
                // no longer reads it.
                UpgradeSettings();
            }
            catch (ConfigurationException exc)
            {
                // The broken file's name comes from the exception itself or, when that is empty,
                // from its inner exception.
                if (!string.IsNullOrEmpty(exc.Filename))
                    File.Delete(exc.Filename);
                else
                    File.Delete(((ConfigurationException)exc.InnerException).Filename);
                MessageBox.Show("Configuration file has been corrupted! Please restart TradingDiary Pro",
                                "Configuration file problem");
                return;
            }

            // Read only after the upgrade, so the migrated value is the one used.
            if (Settings.Default.DirectXRendering)
                WindowsFormsSettings.ForceDirectXPaint();

            ContainerBuilder builder = new ContainerBuilder();
            // Plugins are registered before the modules, so under Autofac's last-registration-wins
            // rule a module that registers the same service becomes its default.
            DiscoverAppropriatePluginsX(builder);
            builder.RegisterModule(new ServiceRegistry());
            builder.RegisterModule(new ServicesModule());
            builder.RegisterModule(new DockSuiteServiceRegistry());
            builder.RegisterModule(new ReportsRegistry());
            builder.RegisterModule(new WinformsUtilServiceRegistry());
            builder.RegisterModule(new DatabaseExtensibilityServiceRegistry());
            builder.RegisterModule(new WinformsDatabaseServiceRegistry());
            // Consumers resolve the options through the base type only.
            builder.RegisterInstance(commandLineOptions).As<CommandLineOptionsBase>();
            var container = builder.Build();

            SkinManager.Default.RegisterAssembly(typeof(DevExpress.UserSkins.OfficeSkins).Assembly);
            // Caps the pool at 250 worker and 250 completion-port threads.
            System.Threading.ThreadPool.SetMaxThreads(250, 250);

            SkinManager.EnableMdiFormSkins();
            LookAndFeelHelper.ForceDefaultLookAndFeelChanged();
            BonusSkins.Register();
            
            Application.SetCompatibleTextRenderingDefault(false);
            Application.EnableVisualStyles();
            
                            // Set before MainWindow is constructed so its resources load in the
                            // chosen language.
                            Thread.CurrentThread.CurrentUICulture = Settings.Default.Language;
            // A null result means no size offset, and the existing defaults are kept.
            var font = ChangeFontSize(DevExpress.Utils.AppearanceObject.DefaultFont);
            if (font != null)
                DevExpress.Utils.AppearanceObject.DefaultFont = font;
            font = ChangeFontSize(DevExpress.Utils.AppearanceObject.DefaultMenuFont);
            if (font != null)
                DevExpress.Utils.AppearanceObject.DefaultMenuFont = font;
            
            SkinManager.EnableFormSkins();
            MainForm = new MainWindow(container);
            // Every argument containing the journal extension is opened in argument order; the
            // same array was also given to the parser.
            foreach (var s in args)
            {
                if (s.Contains(Constants.DBFileExtension))
                    MainForm.OpenDatabase(s);
            }
            // Attached only after the window exists, so earlier failures reach the catch below
            // instead.
            Application.ThreadException +=Application_ThreadException;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            Application.Run(MainForm);
        }
        catch(Exception e){
 // Shows the inner message when there is one, otherwise the exception's own message, then always the stack trace; Main then returns and
 // the process ends.
 if(e.InnerException!=null)
             System.Windows.Forms.MessageBox.Show(e.InnerException.Message,"Inner exception");
 else
             System.Windows.Forms.MessageBox.Show(e.Message,"Exception");
          
            System.Windows.Forms.MessageBox.Show(e.StackTrace,"Stack Trace");
        }
    }

    /// <summary>
    /// Shifts the size by the gap between the saved FontSize and 7.875. For example, FontSize 9
    /// gives 1.125, so an 8.25 pt font becomes 9.375 pt with the same family and style.
    /// </summary>
    private static Font ChangeFontSize(Font font)
    {
        var diff = Settings.Default.FontSize - 7.875f;
        if (diff == 0)
            return null;
        return new Font(font.FontFamily, font.SizeInPoints + diff, font.Style);
    }

    /// <summary>
    /// CallUpdate true makes Upgrade copy user settings from an earlier installed version; clearing
    /// the flag and saving makes this happen once.
    /// </summary>
    private static void UpgradeSettings() {
        if (Settings.Default.CallUpdate == false)
            return;

        Settings.Default.Upgrade();
        Settings.Default.CallUpdate = false;
        Settings.Default.Save();
    }
   private static void Application_ThreadException(object sen,ThreadExceptionEventArgs e)
    {
        AppServices.ExceptionHandle(e.Exception);
    }
   /// <summary>
   /// ExceptionObject that is not an Exception reaches the handler as null.
   /// </summary>
   static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
    {
        Exception exception = e.ExceptionObject as Exception;
        AppServices.ExceptionHandle(exception);
    }
    /// <summary>
    /// Scans a Plugins folder beside the entry assembly, creating it first so GetFiles cannot fail
    /// on a missing directory. Any DLL whose load or registration throws is skipped silently.
    /// </summary>
    private static  void DiscoverAppropriatePluginsX(ContainerBuilder builder){
        
var uri = new Uri(Assembly.GetEntryAssembly().CodeBase);
  var fileinfo = new FileInfo(uri.LocalPath);

            var directory = new DirectoryInfo(fileinfo.DirectoryName + "\\Plugins");
            if (!directory.Exists)
                directory.Create();
            foreach (var file in directory.GetFiles("*.dll"))
            {
                try
                {
                    // Skips listed names, names starting with System and names containing
                    // DevExpress before any load is attempted.
                    if(SkippedAssemblyNames.Contains(file.Name) || file.Name.StartsWith("System") || file.Name.Contains("DevExpress"))
                        continue;

                    var fileName = file.FullName;
                    var assembly = Assembly.LoadFile(fileName);
                    // Interfaces are matched by simple name, so an IImportPlugin or
                    // IDataFeedPlugin from any namespace counts, and each matching type is exposed
                    // as the first such interface.
                    builder.RegisterAssemblyTypes(assembly).Where(k => k.GetInterfaces().Any(t=>t.Name == "IImportPlugin")).As(k => k.GetInterfaces().First(r=>r.Name == "IImportPlugin"));
                    builder.RegisterAssemblyTypes(assembly).Where(k => k.GetInterfaces().Any(t=>t.Name == "IDataFeedPlugin")).As(k => k.GetInterfaces().First(r=>r.Name == "IDataFeedPlugin"));
                }
                catch
                {
                    continue;
                }
            

    }
    }
    /// <summary>
    /// Matching uses the default string comparer, so names must be exact including case.
    /// </summary>
    public static HashSet<string> SkippedAssemblyNames=new HashSet<string> { 
 "fxmsg.dll", "gsexpat.dll",  "gstool3.dll", "gszlib.dll",
 "httplib.dll", "log4cplus.dll",
  "msvcp80.dll",  "msvcr100.dll",  "msvcr80.dll", "pdas.dll",
      "ForexConnect.dll", "mscorlib.dll", "fxcore2.dll", "fxtp.dll", 
            "QTrade.dll", "CharlesSchwab.dll", "RestSharp.dll"

    };
   /// <summary>
   /// Assigned in Main just before the message loop and null until then.
   /// </summary>
   public static MainWindow MainForm;
}
