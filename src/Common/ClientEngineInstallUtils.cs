using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using BrilaLix.hyperDroid.ClientCommon;
using BrilaLix.hyperDroid.ClientCommon.Http;
using Microsoft.Win32;

namespace BrilaLix.ClientInstaller.Common
{
    /// <summary>
    /// Helpers of the install steps: host facts, stats, registry backup, archives, folders, and
    /// the Windows entries (shortcuts, uninstall entry) made at the end.
    /// </summary>
    static class ClientEngineInstallUtils
    {
        private const string BACKUP_KEY_SUFFIX = ".old";
        private const string GUID_STATS_URI = "/bs3/stats/guid_stats";
        private const string CLIENT_EXE_NAME = "BrilaLix.exe";
        private const string PRODUCT_NAME = "BrilaLix";
        private const string UNINSTALL_KEY_PATH = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\BrilaLixGP";

        public static string OsVer = "";
        public static bool is64BitOperatingSystem;

        public static void CollectHostInfo()
        {
            OsVer = Environment.OSVersion.Version.ToString();
            is64BitOperatingSystem = Environment.Is64BitOperatingSystem;
            Logger.Info("OS version {0}, 64 bit: {1}", OsVer, is64BitOperatingSystem);
        }

        /// <summary>
        /// The package carries the engine when the installer's folder holds engine.zip or an
        /// extracted Engine folder, the two places BwInstallProduct_DoWork takes it from.
        /// </summary>
        public static bool IsFullInstaller()
        {
            string currentDir = Directory.GetCurrentDirectory();
            return File.Exists(Path.Combine(currentDir, "engine.zip")) ||
                Directory.Exists(Path.Combine(currentDir, "Engine"));
        }

        public static object GetBrilaLixRegistryHKCUValue(string name, object defaultValue)
        {
            return Utils.GetRegistryValue(Registry.CurrentUser, Strings.RegistryBaseKey, name, defaultValue);
        }

        /// <summary>
        /// Posts one install event to cloudHost + uri. With isAsync the post runs on a background
        /// thread, so the install does not wait for it; callers pass false where the process
        /// exits next. A failed post is only logged.
        /// </summary>
        public static void SendInstallerStats(string eventType, string status, string uri, string campaignMd5,
            string guid, string channel, string errorCode, bool isAsync, string prevClientVersion,
            string prevEngineVersion, string cloudHost)
        {
            Dictionary<string, string> fields = new Dictionary<string, string>
            {
                {"event", eventType},
                {"status", status},
                {"campaign_md5", campaignMd5},
                {"guid", guid},
                {"campaign_name", channel},
                {"error_code", errorCode},
                {"client_ver", Strings.CurrentVersion},
                {"prev_client_ver", prevClientVersion},
                {"prev_engine_ver", prevEngineVersion},
                {"oem", Strings.OEM}
            };
            PostStats(cloudHost + uri, fields, isAsync);
        }

        public static void SendInstallerGuidStats(string guid, bool useExisting, bool isUpgrade)
        {
            Dictionary<string, string> fields = new Dictionary<string, string>
            {
                {"guid", guid},
                {"is_existing_guid", useExisting.ToString()},
                {"is_upgrade", isUpgrade.ToString()},
                {"client_ver", Strings.CurrentVersion}
            };
            PostStats(Strings.CloudHost + GUID_STATS_URI, fields, true);
        }

        private static void PostStats(string url, Dictionary<string, string> fields, bool isAsync)
        {
            ThreadStart post = () =>
            {
                try
                {
                    Logger.Info("Sending stats to {0}: {1}", url, string.Join(", ", fields));
                    Client.Post(url, fields);
                }
                catch (Exception ex)
                {
                    Logger.Error("Failed to send stats to {0}: {1}", url, ex.Message);
                }
            };
            if (isAsync)
            {
                new Thread(post) { IsBackground = true }.Start();
            }
            else
            {
                post();
            }
        }

        public static string ConvertEnumToString(Enum value)
        {
            return value.ToString();
        }

        /// <summary>
        /// Copies the HKLM key with its subkeys to the one backup key "&lt;keyPath&gt;.old",
        /// replacing an older backup. Throws when the key is missing or cannot be copied.
        /// </summary>
        public static void CopyAndRenameReg(string keyPath, bool isWithFullAccess)
        {
            using (RegistryKey srcKey = Registry.LocalMachine.OpenSubKey(keyPath))
            {
                if (srcKey == null)
                {
                    throw new InvalidOperationException("No registry key " + keyPath + " to back up");
                }
                Registry.LocalMachine.DeleteSubKeyTree(keyPath + BACKUP_KEY_SUFFIX, false);
                using (RegistryKey backupKey = Registry.LocalMachine.CreateSubKey(keyPath + BACKUP_KEY_SUFFIX))
                {
                    CopyKey(srcKey, backupKey);
                    if (isWithFullAccess)
                    {
                        RegistryManager.GrantAllAccessPermission(backupKey);
                    }
                }
            }
        }

        public static bool BackUpRegistryExists(string keyPath)
        {
            using (RegistryKey backupKey = Registry.LocalMachine.OpenSubKey(keyPath + BACKUP_KEY_SUFFIX))
            {
                return backupKey != null;
            }
        }

        /// <summary>
        /// Puts the backup's values and subkeys back in place of the key's own and removes the
        /// backup. The key itself stays, so handles that others hold open on it stay valid.
        /// </summary>
        public static bool RestoreRegistry(string keyPath, bool isWithFullAccess)
        {
            try
            {
                using (RegistryKey backupKey = Registry.LocalMachine.OpenSubKey(keyPath + BACKUP_KEY_SUFFIX))
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(keyPath))
                {
                    foreach (string subKeyName in key.GetSubKeyNames())
                    {
                        key.DeleteSubKeyTree(subKeyName);
                    }
                    foreach (string valueName in key.GetValueNames())
                    {
                        key.DeleteValue(valueName);
                    }
                    CopyKey(backupKey, key);
                    if (isWithFullAccess)
                    {
                        RegistryManager.GrantAllAccessPermission(key);
                    }
                }
                Registry.LocalMachine.DeleteSubKeyTree(keyPath + BACKUP_KEY_SUFFIX);
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error("Failed to restore registry {0}: {1}", keyPath, ex.ToString());
                return false;
            }
        }

        private static void CopyKey(RegistryKey srcKey, RegistryKey dstKey)
        {
            foreach (string valueName in srcKey.GetValueNames())
            {
                dstKey.SetValue(valueName, srcKey.GetValue(valueName, null, RegistryValueOptions.DoNotExpandEnvironmentNames),
                    srcKey.GetValueKind(valueName));
            }
            foreach (string subKeyName in srcKey.GetSubKeyNames())
            {
                using (RegistryKey srcSubKey = srcKey.OpenSubKey(subKeyName))
                using (RegistryKey dstSubKey = dstKey.CreateSubKey(subKeyName))
                {
                    CopyKey(srcSubKey, dstSubKey);
                }
            }
        }

        /// <summary>
        /// Extracts every entry of zip below dir, replacing files left by an earlier run. ExitCode
        /// is 0 on success, else 1 with the reason in StdErr.
        /// </summary>
        public static RunCommand.CmdRes ExtractZip(string zip, string dir)
        {
            Logger.Info("Extracting {0} to {1}", zip, dir);
            RunCommand.CmdRes res = new RunCommand.CmdRes();
            try
            {
                using (ZipArchive archive = ZipFile.OpenRead(zip))
                {
                    foreach (ZipArchiveEntry entry in archive.Entries)
                    {
                        string path = Path.Combine(dir, entry.FullName);
                        Directory.CreateDirectory(Path.GetDirectoryName(path));
                        if (entry.Name.Length > 0)
                        {
                            entry.ExtractToFile(path, true);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                res.ExitCode = 1;
                res.StdErr = ex.ToString();
            }
            return res;
        }

        /// <summary>
        /// Moves src to dst, replacing dst. False when src is missing or the move fails. Between
        /// drives, where a move is impossible, the folder is copied and the source removed.
        /// </summary>
        public static bool MoveDirectory(string src, string dst)
        {
            Logger.Info("Moving {0} to {1}", src, dst);
            if (!Directory.Exists(src))
            {
                Logger.Error("Cannot move {0}: it does not exist", src);
                return false;
            }
            try
            {
                if (Directory.Exists(dst))
                {
                    Directory.Delete(dst, true);
                }
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(dst)));
                if (string.Equals(Path.GetPathRoot(Path.GetFullPath(src)), Path.GetPathRoot(Path.GetFullPath(dst)),
                        StringComparison.OrdinalIgnoreCase))
                {
                    Directory.Move(src, dst);
                }
                else
                {
                    Utils.CopyRecursive(src, dst, true);
                    Directory.Delete(src, true);
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error("Failed to move {0} to {1}: {2}", src, dst, ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Gives everyone full control of dir, so the client can write there without elevation.
        /// Where ACLs are not supported or not granted the failure is only logged.
        /// </summary>
        public static void ModifyDirectoryPermissionsForEveryone(string dir)
        {
            try
            {
                DirectoryInfo dirInfo = new DirectoryInfo(dir);
                DirectorySecurity security = dirInfo.GetAccessControl();
                security.AddAccessRule(new FileSystemAccessRule(
                    new SecurityIdentifier(WellKnownSidType.WorldSid, null),
                    FileSystemRights.FullControl,
                    InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                    PropagationFlags.None,
                    AccessControlType.Allow));
                dirInfo.SetAccessControl(security);
            }
            catch (Exception ex)
            {
                Logger.Error("Cannot change permissions of {0}: {1}", dir, ex.Message);
            }
        }

        /// <summary>
        /// A client upgrade needs an engine: the one this package carries, or one already
        /// installed in the folder the engine key names.
        /// </summary>
        public static bool IsUpgradePossible()
        {
            if (IsFullInstaller())
            {
                return true;
            }
            try
            {
                return Directory.Exists(Utils.EngineInstallDir);
            }
            catch (Exception ex)
            {
                Logger.Error("No installed engine to upgrade with: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// True when the installed client is this version or a newer one. No key, no version or an
        /// unreadable version gives false; App.IsUpgrade is the other side.
        /// </summary>
        public static bool IsVersionDowngrade()
        {
            try
            {
                string installedVersion = (string)Utils.GetRegistryValue(Registry.LocalMachine, ClientStrings.BgpKeyPath, "ClientVersion", "");
                return !string.IsNullOrEmpty(installedVersion) &&
                    new Version(installedVersion) >= new Version(Strings.CurrentVersion);
            }
            catch (Exception ex)
            {
                Logger.Error("Cannot read the installed client version: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// An engine of the 0.x line is installed.
        /// </summary>
        public static bool IsUpgradeFromBrilaLixOne()
        {
            string engineVersion = GetEngineVersion();
            Version version;
            return Version.TryParse(engineVersion, out version) && version.Major == 0;
        }

        /// <summary>
        /// Ends the running client, so that its files can be replaced. The engine's processes are
        /// HD-Quit's part.
        /// </summary>
        public static void QuitBrilaLixBeforeInstall()
        {
            foreach (Process process in Process.GetProcessesByName(Path.GetFileNameWithoutExtension(CLIENT_EXE_NAME)))
            {
                try
                {
                    Logger.Info("Killing {0}", process.ProcessName);
                    process.Kill();
                    process.WaitForExit(5000);
                }
                catch (Exception ex)
                {
                    Logger.Error("Cannot quit {0}: {1}", process.ProcessName, ex.Message);
                }
            }
        }

        /// <summary>
        /// Runs the engine's HD-Quit.exe, which stops the engine's processes and services.
        /// </summary>
        public static void RunHdQuit()
        {
            try
            {
                string hdQuit = Path.Combine(Utils.EngineInstallDir, "HD-Quit.exe");
                RunCommand.RunCmd(hdQuit, "", true);
            }
            catch (Exception ex)
            {
                Logger.Error("Cannot run HD-Quit: " + ex.Message);
            }
        }

        /// <summary>
        /// Removes the Windows library that older versions registered for the apps.
        /// </summary>
        public static void DeleteLibrary()
        {
            try
            {
                string library = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                    @"Microsoft\Windows\Libraries", PRODUCT_NAME + ".library-ms");
                if (File.Exists(library))
                {
                    File.Delete(library);
                }
            }
            catch (Exception ex)
            {
                Logger.Error("Cannot delete the library: " + ex.Message);
            }
        }

        /// <summary>
        /// Shortcuts to the client on the common desktop and in the common Start menu.
        /// </summary>
        public static void CreateBrilalixShortcuts(string clientInstallDir)
        {
            string target = Path.Combine(clientInstallDir, CLIENT_EXE_NAME);
            string startMenuDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms), PRODUCT_NAME);
            CreateShortcut(Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory), target, clientInstallDir);
            CreateShortcut(startMenuDir, target, clientInstallDir);
        }

        /// <summary>
        /// Writes "&lt;dir&gt;\BrilaLix.lnk" through the shell's WScript.Shell object.
        /// </summary>
        private static void CreateShortcut(string dir, string target, string workingDir)
        {
            try
            {
                Directory.CreateDirectory(dir);
                Type shellType = Type.GetTypeFromProgID("WScript.Shell", true);
                object shell = Activator.CreateInstance(shellType);
                object shortcut = shellType.InvokeMember("CreateShortcut", BindingFlags.InvokeMethod, null, shell,
                    new object[] { Path.Combine(dir, PRODUCT_NAME + ".lnk") });
                Type shortcutType = shortcut.GetType();
                shortcutType.InvokeMember("TargetPath", BindingFlags.SetProperty, null, shortcut, new object[] { target });
                shortcutType.InvokeMember("WorkingDirectory", BindingFlags.SetProperty, null, shortcut, new object[] { workingDir });
                shortcutType.InvokeMember("Save", BindingFlags.InvokeMethod, null, shortcut, null);
            }
            catch (Exception ex)
            {
                Logger.Error("Cannot create a shortcut in {0}: {1}", dir, ex.Message);
            }
        }

        public static void DeleteControlPanelRegistry()
        {
            try
            {
                Registry.LocalMachine.DeleteSubKeyTree(UNINSTALL_KEY_PATH, false);
            }
            catch (Exception ex)
            {
                Logger.Error("Cannot delete the uninstall entry: " + ex.Message);
            }
        }

        /// <summary>
        /// The entry of Programs and Features. Uninstalling runs the engine's uninstaller.
        /// </summary>
        public static void CreateControlPanelRegistry()
        {
            try
            {
                string clientInstallDir = ClientRegistryManager.Instance.ClientInstallDir;
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(UNINSTALL_KEY_PATH))
                {
                    key.SetValue("DisplayName", PRODUCT_NAME);
                    key.SetValue("DisplayVersion", Strings.CurrentVersion);
                    key.SetValue("Publisher", PRODUCT_NAME);
                    key.SetValue("InstallLocation", clientInstallDir);
                    key.SetValue("DisplayIcon", Path.Combine(clientInstallDir, CLIENT_EXE_NAME));
                    key.SetValue("UninstallString", "\"" + Path.Combine(Utils.EngineInstallDir, "HD-DeployTool_Uninstaller.exe") + "\"");
                    key.SetValue("NoModify", 1, RegistryValueKind.DWord);
                    key.SetValue("NoRepair", 1, RegistryValueKind.DWord);
                }
            }
            catch (Exception ex)
            {
                Logger.Error("Cannot create the uninstall entry: " + ex.Message);
            }
        }

        /// <summary>
        /// Tells the engine which partner (OEM) installed it.
        /// </summary>
        public static void CreatePartnerRegistryEntry()
        {
            try
            {
                Utils.SetRegistryValue(Registry.LocalMachine, RegistryManager.Instance.BaseKeyPath, "Partner", "bgp", RegistryValueKind.String);
            }
            catch (Exception ex)
            {
                Logger.Error("Cannot write the partner entry: " + ex.Message);
            }
        }

        /// <summary>
        /// Version of the installed engine; "" when none is registered.
        /// </summary>
        public static string GetEngineVersion()
        {
            return (string)Utils.GetRegistryValue(Registry.LocalMachine, RegistryManager.Instance.BaseKeyPath, "Version", "");
        }

        /// <summary>
        /// Keeps a copy of the installer's log in the Logs folder beside the client.
        /// </summary>
        public static void CopyLogFileToLogDir(string logFilePath)
        {
            try
            {
                string logDir = Path.Combine(Directory.GetParent(ClientRegistryManager.Instance.ClientInstallDir).FullName, "Logs");
                Directory.CreateDirectory(logDir);
                File.Copy(logFilePath, Path.Combine(logDir, Path.GetFileName(logFilePath)), true);
            }
            catch (Exception ex)
            {
                Logger.Error("Cannot copy the log file: " + ex.Message);
            }
        }
    }
}
