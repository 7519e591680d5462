/*
 * Runs the installer's WPF entry point. Main sets up logging, crash handlers, install settings and
 * localized strings, then starts the App. The App's OnStartup parses the command line and fills
 * one shared static ClientInstallerProperties object before handing it to MainWindow. Registry
 * reads decide whether this is an upgrade of an older client, an upgrade from an older engine, or
 * a fresh install, and that choice picks the engine folder, the data folder and the cloud hosts.
 * Static fields keep the campaign hash and previous versions, so the unhandled-exception handlers
 * can send failure stats even when startup has not finished.
 */
using System;
using System.IO;
using System.Windows;
using System.Threading;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Win32;
using BrilaLix.hyperDroid.ClientCommon;
using BrilaLix.ClientInstaller.Common;
using System.Net;
using BrilaLix.ClientInstaller;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;

namespace BrilaLix.ClientInstaller
{
    public partial class App : System.Windows.Application
    {
        /// <summary>
        /// Set only by CheckIfAlreadyRunning through its out argument; ExitApplication closes it
        /// when it is not null.
        /// </summary>
        public static Mutex sBrilaLixClientInstallerLock;
        /// <summary>
        /// Filled in Main from the Locales folder next to the executable, before the App is
        /// created.
        /// </summary>
        internal static Dictionary<string, string> sLocalizedString = null;
        /// <summary>
        /// Copy of the campaign hash taken in OnStartup, kept static so the crash handlers can send
        /// it.
        /// </summary>
        public static string sMD5 = "";
        public static string sGuid = "";
        /// <summary>
        /// Written by IsUpgrade with the ClientVersion read from the registry, or empty when none
        /// is stored.
        /// </summary>
        public static string sPreviousClientVersion = "";
        /// <summary>
        /// Written by IsUpgradeFromOldBs or CheckUpgradeFromBcgpTW with whatever version value they
        /// read.
        /// </summary>
        public static string sPreviousEngineVersion = "";
        /// <summary>
        /// Set by GetInstallerLogPath to the same file that Init passes to the logger.
        /// </summary>
        public static string sLogFilePath = ""; 

        /// <summary>
        /// Shared by the instance methods and the static crash handlers. It is null until OnStartup
        /// creates it, which is why the handlers read CloudHost with ?.
        /// </summary>
        private static ClientInstallerProperties mClientInstallerProperties;
        
        [STAThread]
        public static void Main(string[] args)
        {
            // Init runs first, so logging and the exception handlers are in place before any later
            // step can fail.
            Init();

            var exeDir = AppDomain.CurrentDomain.BaseDirectory;
            // Makes relative paths resolve against the executable's folder, whatever folder the
            // process was started from.
            Directory.SetCurrentDirectory(exeDir);

            string localeStringPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Locales");
            sLocalizedString = BrilaLix.hyperDroid.ClientCommon.LocaleStrings.InitLocalization(localeStringPath);

            App app = new App();
            // WPF raises Startup from inside base.OnStartup, so Application_Startup runs partway
            // through the OnStartup override below.
            app.Startup += new StartupEventHandler(Application_Startup);
            app.Exit += new ExitEventHandler(Application_Exit);
            app.InitializeComponent();
            app.Run();
        }

        /// <summary>
        /// For an upgrade, this asks Utils for the existing engine folder; if that throws, the user
        /// is told to remove the other install and the process exits. An empty result, or a
        /// non-upgrade, falls back to pf\ProgramFiles when the pf switch is given, e.g. pf "D:\T"
        /// gives "D:\T\ProgramFiles". Otherwise it uses the machine's Program Files folder plus the
        /// configured install folder name. IsUpgrade must already be set on the shared properties.
        /// </summary>
        private string GetEngineInstallDir(Opt opt)
        {
            Logger.Info("GetEngineInstallDir start");
            string engineInstallDir = string.Empty;
            if (mClientInstallerProperties.IsUpgrade)
            {
                try
                {
                    engineInstallDir = Utils.EngineInstallDir;
                }
                catch (Exception e)
                {
                    Logger.Error("Error while fetching engine registry... Err : " + e.ToString());
                    ShowCustomMessage("BrilaLix(with a different OEM) is already installed on this machine. Kindly remove it first.");
                    ExitApplication((int)InstallerCodes.ClientCodes.OTHER_BRILALIX_OEM_INSTALLED);
                }
            }

            if (string.IsNullOrEmpty(engineInstallDir))
            {
                if (!string.IsNullOrEmpty(opt.pf))
                {
                    engineInstallDir = Path.Combine(opt.pf, "ProgramFiles");
                }
                else
                {
                    engineInstallDir = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
                    engineInstallDir = Path.Combine(engineInstallDir, InstallSettings.Instance.InstallDirFolder);
                }
            }            

            Logger.Info("The Engine install dir returned is {0}", engineInstallDir);
            Logger.Info("GetEngineInstallDir end");
            return engineInstallDir;
        }

        /// <summary>
        /// Scans the arguments in order and returns the hash from the first /in: argument holding
        /// native_, or empty if none does. The prefix match ignores case, but the native_ search
        /// does not. Example: "/in:C:\d\native_abc.exe" is cut from the last native_ to
        /// "native_abc.exe", and removing ".exe" and "native_" leaves "abc".
        /// </summary>
        private string GetCampaingMD5(string[] args)
        {
            foreach (string param in args)
            {
                if (param.StartsWith("/in:",
                        StringComparison.OrdinalIgnoreCase) && param.Contains("native_"))
                {
                    int index = param.LastIndexOf("native_");
                    var tempParam = param.Substring(index);
                    tempParam = tempParam.Replace(".exe","").Replace("native_", "");
                    Logger.Info("the campaign Hash is {0}", tempParam);
                    return tempParam;
                }
            }
            return "";
        }

        /// <summary>
        /// Returns true when any argument is exactly -u, or is -u typed twice with no gap. Each
        /// argument is split at half its length, rounded down; for "-u-u" (length 4), both halves
        /// are "-u". For an odd length such as "-u-", the halves are "-" and "u", so the last
        /// character is dropped and the pair cannot match. An empty argument gives two empty
        /// halves, which fail the -u test.
        /// </summary>
        private bool IsRunInstallerForOTAUpgrade(string[] args)
        {
            foreach (string arg in args)
            {
                int length = arg.Length;
                string firstHalfArgs = arg.Substring(0, length / 2);
                string secondHalfArgs = arg.Substring(length / 2, length / 2);
                //If -u was passed as repetiton. Will split the string into half
                if ((firstHalfArgs.Equals(secondHalfArgs) && firstHalfArgs.Equals("-u")) || arg.Equals("-u"))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Uses the same halving test as IsRunInstallerForOTAUpgrade, but for -s: "-s" and "-s-s"
        /// match, while "-s-" and "-ss" do not.
        /// </summary>
        private bool IsRunInstallerInSilentMode(string[] args)
        {
            foreach (string arg in args)
            {
                int length = arg.Length;
                string firstHalfArgs = arg.Substring(0, length / 2);
                string secondHalfArgs = arg.Substring(length / 2, length / 2);
                //If -s was passed as repetiton. Will split the string into half
                if ((firstHalfArgs.Equals(secondHalfArgs) && firstHalfArgs.Equals("-s")) || arg.Equals("-s"))
                {
                    return true;
                }
            }
            return false;
        }

        private static bool IsUpgradeFromOldBs()
        {
            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(Path.Combine("Software", "BrilaLix" + Strings.GetOemTag())))
                {
                    if (key != null)
                    {
                        string existingVersion = (string)key.GetValue("Version", "");
                        // Saved before the comparison, so the stats later see the read value even
                        // when it is not older.
                        sPreviousEngineVersion = existingVersion;
                        if (!string.IsNullOrEmpty(existingVersion))
                        {
                            Logger.Info("Old BsVersion is {0}", existingVersion);
                            Version oldClientVersion = new Version(existingVersion);
                            Version engineInstallerVersion = new Version("4.3.18.2757");

                            if (engineInstallerVersion > oldClientVersion)
                            {
                                Logger.Info("Upgrade from bs2");
                                return true;
                            }
                        }
                        else
                        {
                            return CheckUpgradeFromBcgpTW();
                        }
                    }
                    else
                    {
                        return CheckUpgradeFromBcgpTW();
                    }
                }
            }
            catch(Exception e)
            {
                Logger.Error("Got exception in checking If Upgrade from old bs ex:{0}", e.ToString());
            }
            return false;
        }

        /// <summary>
        /// Checks a second registry location, reached only when the OEM key had no version; the dmm
        /// OEM skips it and always gets false. It uses the same strict lower-than-threshold rule.
        /// It has no try block of its own, so exceptions rise to IsUpgradeFromOldBs, which catches
        /// them.
        /// </summary>
        private static bool CheckUpgradeFromBcgpTW()
        {
            if (Strings.OEM.Equals("dmm"))
            {
                return false;
            }
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey("Software\\BrilaLix_bcgp_tw"))
            {
                if (key != null)
                {
                    string existingVersion = (string)key.GetValue("Version", "");
                    Logger.Info("the bcgp tw version is " + existingVersion);
                    sPreviousEngineVersion = existingVersion;
                    if (!string.IsNullOrEmpty(existingVersion))
                    {
                        Version oldClientVersion = new Version(existingVersion);
                        Version engineInstallerVersion = new Version("4.3.18.2757");
                        if (engineInstallerVersion > oldClientVersion)
                        {
                            Logger.Info("Upgrade from bcgp_tw");
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Fills the shared properties in a fixed order. IsUpgrade must be known before
        /// GetEngineInstallDir, GetCommonAppDataPath and SetCloudHost read it. CommonAppDataDir
        /// must be set before the setup folder and the Engine, Client and CefData subfolders are
        /// built from it.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            // Assigned to the static opt, so ShowCustomMessage follows the s switch from here on.
            opt = new Opt();
            opt.Parse(e.Args);

            // Raises Startup, so the single-instance check and the certificate callback are in
            // place before host info is collected or the window opens.
            base.OnStartup(e);
            ClientEngineInstallUtils.CollectHostInfo();
            mClientInstallerProperties = new ClientInstallerProperties();

            mClientInstallerProperties.IsRunInstallerForOTAUpgrade = IsRunInstallerForOTAUpgrade(e.Args);
            mClientInstallerProperties.IsRunInSilentMode = IsRunInstallerInSilentMode(e.Args);

            mClientInstallerProperties.CampaignMD5 = GetCampaingMD5(e.Args);
            // Runs after the properties exist, so IsUpgrade also records OldBSVersion on them.
            mClientInstallerProperties.IsUpgrade = IsUpgrade();
            // Always called, so the previous engine version is recorded. Its result is stored only
            // when the client is not itself an upgrade; otherwise IsUpgradeFromOldBs is left unset
            // here.
            bool isUpgradeFromOldBs = IsUpgradeFromOldBs();
            if (!mClientInstallerProperties.IsUpgrade)
            {
                mClientInstallerProperties.IsUpgradeFromOldBs = isUpgradeFromOldBs;
            }
            mClientInstallerProperties.EngineInstallDir = GetEngineInstallDir(opt);
            mClientInstallerProperties.IsFullInstall = ClientEngineInstallUtils.IsFullInstaller();
            mClientInstallerProperties.CommonAppDataDir = GetCommonAppDataPath(opt);
            // Without a pd switch, the setup folder sits next to the data folder, e.g.
            // "C:\ProgramData\X" gives "C:\ProgramData\BrilaLixSetup". With pd, it goes under the
            // machine's real CommonApplicationData instead.
            mClientInstallerProperties.BrilaLixSetupFolderPath =
                string.IsNullOrEmpty(opt.pd) ?
                    Path.Combine(Directory.GetParent(mClientInstallerProperties.CommonAppDataDir).ToString(), "BrilaLixSetup") :
                    Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "BrilaLixSetup");
            mClientInstallerProperties.EngineDataDir = Path.Combine(mClientInstallerProperties.CommonAppDataDir, "Engine");
            mClientInstallerProperties.ClientInstallDir = Path.Combine(mClientInstallerProperties.CommonAppDataDir, "Client");
            mClientInstallerProperties.CefDataDir = Path.Combine(mClientInstallerProperties.CommonAppDataDir, "CefData");
            // Copies the campaign hash into the static field that the crash handlers read.
            sMD5 = mClientInstallerProperties.CampaignMD5;
            SetCloudHost();
            MainWindow mw = new MainWindow(mClientInstallerProperties);
            mw.Show();
        }

        /// <summary>
        /// An upgrade reuses the hosts stored by the earlier install through RegistryManager. A
        /// fresh install reads Host and Host2 from the current user's registry, falling back to the
        /// built-in cloud host strings.
        /// </summary>
        private void SetCloudHost()
        {
            string host = string.Empty;
            string host2 = string.Empty;
            //For Upgrade from previous versions old host would be present.
            if (mClientInstallerProperties.IsUpgrade)
            {
                host = RegistryManager.Instance.Host;
                host2 = RegistryManager.Instance.Host2;
            }
            else
            {
                host = (string)ClientEngineInstallUtils.GetBrilaLixRegistryHKCUValue("Host", Strings.CloudHost);
                host2 = (string)ClientEngineInstallUtils.GetBrilaLixRegistryHKCUValue("Host2", Strings.CloudHost2);
            }
            Logger.Info("Setting Host: {0} and Host2: {1}", host, host2);
            mClientInstallerProperties.CloudHost = host;
            mClientInstallerProperties.CloudHost2 = host2;
        }

        /// <summary>
        /// The pd switch takes priority and gives pd\ProgramData. An upgrade derives the folder
        /// from the stored CefData path. If no path is stored, it uses CommonApplicationData plus
        /// the configured data folder name, the same as a fresh install.
        /// </summary>
        private string GetCommonAppDataPath(Opt opt)
        {
            Logger.Info("GetCommonFolderPath start");            
            if (!string.IsNullOrEmpty(opt.pd))
            {
                return Path.Combine(opt.pd, "ProgramData");
            }

            if (mClientInstallerProperties.IsUpgrade)
            {
                string cefDataPath = ClientRegistryManager.Instance.CefDataPath;
                if (string.IsNullOrEmpty(cefDataPath))
                {
                    return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), InstallSettings.Instance.DataDirFolder);
                }
                else
                {
                    // Strips '/' and then '\' from both ends, so GetParent sees no trailing
                    // separator, e.g. "C:\PD\X\CefData\" becomes "C:\PD\X\CefData", whose parent
                    // is "C:\PD\X". Without the trim, the parent of a path ending in a separator
                    // would be the CefData folder itself.
                    string tempString = cefDataPath.Trim(new char[] { Path.AltDirectorySeparatorChar});
                    return Directory.GetParent(tempString.Trim(new char[] { Path.DirectorySeparatorChar })).ToString();
                }
            }

            string commonAppDarePath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            commonAppDarePath = Path.Combine(commonAppDarePath, InstallSettings.Instance.DataDirFolder);

            return commonAppDarePath;
        }

        /// <summary>
        /// Order matters: the log path is fixed first so that the handler registration and settings
        /// load after it can log.
        /// </summary>
        private static void Init()
        {
            Logger.InitLogAtPath(GetInstallerLogPath(), "ClientInstaller", true);
            RegisterExceptionHandlers();

            InstallSettings.Init();
        }

        /// <summary>
        /// Returns true only when the registry holds a ClientVersion strictly older than this
        /// installer's version; a missing key or value, or an equal or newer version, gives false.
        /// The crash handlers also call it, so it can run more than once, and it overwrites
        /// sPreviousClientVersion each time.
        /// </summary>
        private static bool IsUpgrade()
        {
            Logger.Info("IsUpgrade start");

            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(ClientStrings.BgpKeyPath))
            {
                if (key != null)
                {
                    string existingVersion = (string)key.GetValue("ClientVersion", "");
                    sPreviousClientVersion = existingVersion;

                    if (!string.IsNullOrEmpty(existingVersion))
                    {
                        Logger.Info("Previous Client version is " + existingVersion);
                        // The crash handlers run this before OnStartup may have created the properties.
                        if (mClientInstallerProperties != null)
                        {
                            mClientInstallerProperties.OldBSVersion = existingVersion;
                        }

                        Version prevClientClientVersion = new Version(existingVersion);

                        Logger.Info("Current Client version is " + Strings.CurrentVersion);

                        Version currentClientInstallerVersion = new Version(Strings.CurrentVersion);
                        if (currentClientInstallerVersion > prevClientClientVersion)
                            return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Builds a log file under LocalApplicationData\Brilalix, named from the current local time
        /// in day, month, year, second, minute, hour order. A run in the same second gets the same
        /// name, so the old file is deleted first, and a failed delete is ignored.
        /// </summary>
        public static string GetInstallerLogPath()
        {
            string tempPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            tempPath = Path.Combine(tempPath, "Brilalix");
            DateTime time = DateTime.Now;

            string fileName = Path.Combine(tempPath, string.Format("ClientInstaller_{0}_{1}_{2}_{3}_{4}_{5}.log",
                                                                        time.Day, time.Month, time.Year, time.Second, time.Minute, time.Hour));

            if (File.Exists(fileName))
            {
                try
                {
                    File.Delete(fileName);
                }
                catch { }
            }
            sLogFilePath = fileName;
            return fileName;
        }

        /// <summary>
        /// Handles exceptions on Windows Forms threads, enabled by the CatchException mode set in
        /// RegisterExceptionHandlers. It re-reads the registry to label the failure as update or
        /// install, then sends stats with this handler's code and reports the failure with whatever
        /// properties exist. It then shows the exception text and exits with the same code.
        /// </summary>
        static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            Logger.Error("Unhandled Thread Exception:");
            Logger.Error(e.Exception.ToString());

            Logger.Info("Sending failure stats");
            // Either upgrade kind counts as an update; only updates send the previous client
            // version.
            if (IsUpgrade() || IsUpgradeFromOldBs())
            {
                ClientEngineInstallUtils.SendInstallerStats("update", "fail", ClientStrings.EmulatorInstallUri,
                                                    sMD5, sGuid, "", ClientEngineInstallUtils.ConvertEnumToString(InstallerCodes.ClientCodes.APPLICATION_THREAD_EXCEPTION_FAILED),
                                                    false, sPreviousClientVersion, "", mClientInstallerProperties?.CloudHost);
            }
            else
            {
                ClientEngineInstallUtils.SendInstallerStats("install", "fail", ClientStrings.EmulatorInstallUri,
                                sMD5, sGuid, "", ClientEngineInstallUtils.ConvertEnumToString(InstallerCodes.ClientCodes.APPLICATION_THREAD_EXCEPTION_FAILED),
                                false, "", "", mClientInstallerProperties?.CloudHost);
            }
            ReportInstallFailure.ReportFailure(InstallerCodes.ClientCodes.APPLICATION_THREAD_EXCEPTION_FAILED.ToString(), mClientInstallerProperties);
            ShowCustomMessage(e.Exception.ToString());
            ExitApplication((int)InstallerCodes.ClientCodes.APPLICATION_THREAD_EXCEPTION_FAILED);
        }

        /// <summary>
        /// Follows the same sequence as Application_ThreadException for exceptions that no other
        /// handler caught, using the unhandled-exception code.
        /// </summary>
        static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Logger.Error("Unhandled Application Exception:");
            Logger.Error(e.ExceptionObject.ToString());

            Logger.Info("Sending failure stats");
            if (IsUpgrade() || IsUpgradeFromOldBs())
            {
                ClientEngineInstallUtils.SendInstallerStats("update", "fail", ClientStrings.EmulatorInstallUri,
                                            sMD5, sGuid, "", ClientEngineInstallUtils.ConvertEnumToString(InstallerCodes.ClientCodes.UNHANDLED_EXCEPTION_FAILED),
                                            false, sPreviousClientVersion, "", mClientInstallerProperties?.CloudHost);
            }
            else
            {
                ClientEngineInstallUtils.SendInstallerStats("install", "fail", ClientStrings.EmulatorInstallUri,
                                            sMD5, sGuid, "", ClientEngineInstallUtils.ConvertEnumToString(InstallerCodes.ClientCodes.UNHANDLED_EXCEPTION_FAILED),
                                            false, "", "", mClientInstallerProperties?.CloudHost);
            }
            ReportInstallFailure.ReportFailure(InstallerCodes.ClientCodes.UNHANDLED_EXCEPTION_FAILED.ToString(), mClientInstallerProperties);
            ShowCustomMessage(e.ExceptionObject.ToString());
            ExitApplication((int)InstallerCodes.ClientCodes.UNHANDLED_EXCEPTION_FAILED);
        }

        /// <summary>
        /// Routes a normal WPF exit through ExitApplication, so the mutex is closed and the exit
        /// code is kept.
        /// </summary>
        static void Application_Exit(object sender, ExitEventArgs e)
        {
            ExitApplication(e.ApplicationExitCode);
        }

        /// <summary>
        /// Utils.IsAlreadyRunning hands back the named mutex through sBrilaLixClientInstallerLock.
        /// When another instance is running, the user is told and this process exits with its own
        /// code.
        /// </summary>
        private static void CheckIfAlreadyRunning()
        {
            if (Utils.IsAlreadyRunning(ClientStrings.BgpClientInstallerName, out sBrilaLixClientInstallerLock))
            {
                ShowCustomMessage("Installer process is already running on this machine.");
                ExitApplication((int)InstallerCodes.ClientCodes.CLIENT_INSTALLER_PROCESS_ALREADY_RUNNING);
            }
        }

        private static void Application_Startup(object sender, StartupEventArgs e)
        {
            CheckIfAlreadyRunning();

            // Added to the process-wide callback, so it covers every later request in this process
            // that goes through ServicePointManager.
            ServicePointManager.ServerCertificateValidationCallback += ValidateRemoteCertificate;
            ServicePointManager.DefaultConnectionLimit = 1000; //must be set otherwise queries can timeout
        }

        private static void RegisterExceptionHandlers()
        {
            System.Windows.Forms.Application.ThreadException += new ThreadExceptionEventHandler(Application_ThreadException);
            System.Windows.Forms.Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
        }

        /// <summary>
        /// Accepts a server certificate only when the standard chain and name checks reported no
        /// error at all.
        /// </summary>
        private static bool ValidateRemoteCertificate(object sender, X509Certificate cert, X509Chain chain, SslPolicyErrors policyErrors)
        {
            return policyErrors == SslPolicyErrors.None;
        }

        /// <summary>
        /// Closes the mutex handle if one was taken, then ends the process with errorLevel.
        /// Environment.Exit does not return, so code after a call here is not reached.
        /// </summary>
        internal static void ExitApplication(int errorLevel = 0)
        {
            if (sBrilaLixClientInstallerLock != null)
            {
                sBrilaLixClientInstallerLock.Close();
            }
            Environment.Exit(errorLevel);
        }

        /// <summary>
        /// Shows the text in a message box, or writes it to standard error when the s switch is
        /// set.
        /// </summary>
        internal static void ShowCustomMessage(string message)
        {
            // Before OnStartup parses the arguments, opt is null and the message is shown as in a
            // normal run.
            if (opt == null || !opt.s)
            {
                System.Windows.MessageBox.Show(message);
            }
            else
            { 
                Console.Error.WriteLine(message);
            }
        }

        /// <summary>
        /// Null until OnStartup parses the command line.
        /// </summary>
        internal static Opt opt = null;

        /// <summary>
        /// Holds the switches that GetOpt.Parse fills from the command line. The s switch turns
        /// message boxes into standard error output, and pf and pd move the program and data
        /// folders under the given roots.
        /// </summary>
        public class Opt : GetOpt
        {
            public bool s = false;
            public string pf = "";  // programfiles folder location
            public string pd = "";  // programdata folder location
        }


    }
}
