using System;
using System.IO;
using System.Threading;
using Microsoft.Win32;
using BrilaLix.hyperDroid.ClientCommon.Interop;

namespace BrilaLix.hyperDroid.ClientCommon
{
    public static class Utils
    {
        /// <summary>
        /// InstallDir of the installed engine; throws when the engine key or the value is absent.
        /// </summary>
        public static string EngineInstallDir
        {
            get
            {
                string installDir = GetRegistryValue(Registry.LocalMachine, RegistryManager.Instance.BaseKeyPath, "InstallDir", null) as string;
                if (string.IsNullOrEmpty(installDir))
                {
                    throw new InvalidOperationException("The engine's InstallDir is not registered");
                }
                return installDir;
            }
        }

        /// <summary>
        /// A value of keyPath under hive; defaultValue when the key or the value is missing. The
        /// key is opened for this read only, so it is read as it is now.
        /// </summary>
        internal static object GetRegistryValue(RegistryKey hive, string keyPath, string name, object defaultValue)
        {
            using (RegistryKey key = hive.OpenSubKey(keyPath))
            {
                return key == null ? defaultValue : key.GetValue(name, defaultValue);
            }
        }

        /// <summary>
        /// Writes a value of keyPath under hive, creating the key; the key is closed again at once.
        /// </summary>
        internal static void SetRegistryValue(RegistryKey hive, string keyPath, string name, object value, RegistryValueKind kind)
        {
            using (RegistryKey key = hive.CreateSubKey(keyPath))
            {
                key.SetValue(name, value, kind);
            }
        }

        /// <summary>
        /// True when another process holds the named mutex. Otherwise this process now holds it in
        /// mutex until it exits.
        /// </summary>
        public static bool IsAlreadyRunning(string name, out Mutex mutex)
        {
            bool createdNew;
            mutex = new Mutex(true, name, out createdNew);
            if (!createdNew)
            {
                mutex.Close();
                mutex = null;
            }
            return !createdNew;
        }

        /// <summary>
        /// name is "XP", "VISTA", "7", "8", "8.1" or "10", servicePack the service pack number
        /// ("0" for none), arch "x64" or "x86". False where the OS is not Windows.
        /// </summary>
        public static bool GetOSInfo(out string name, out string servicePack, out string arch)
        {
            OperatingSystem os = Environment.OSVersion;
            name = "";
            servicePack = os.ServicePack.Replace("Service Pack", "").Trim();
            if (servicePack.Length == 0)
            {
                servicePack = "0";
            }
            arch = IsOs64Bit() ? "x64" : "x86";
            if (os.Platform != PlatformID.Win32NT)
            {
                return false;
            }
            Version version = os.Version;
            if (version.Major == 5)
            {
                name = "XP";
            }
            else if (version.Major == 6)
            {
                name = new string[] { "VISTA", "7", "8", "8.1" }[Math.Min(version.Minor, 3)];
            }
            else
            {
                name = version.Major.ToString();
            }
            return true;
        }

        public static bool IsOs64Bit()
        {
            return Environment.Is64BitOperatingSystem;
        }

        public static bool IsOSWinXP()
        {
            string name, servicePack, arch;
            return GetOSInfo(out name, out servicePack, out arch) && name == "XP";
        }

        /// <summary>
        /// Windows before 8 cannot tell whether the firmware enables virtualization, and neither can
        /// a failed call; both count as enabled, so only a known "off" stops the install.
        /// </summary>
        public static bool IsVtxEnabled()
        {
            try
            {
                if (Environment.OSVersion.Version < new Version(6, 2))
                {
                    return true;
                }
                return Kernel32.IsProcessorFeaturePresent(Kernel32.PF_VIRT_FIRMWARE_ENABLED);
            }
            catch (Exception ex)
            {
                Logger.Error("Cannot check virtualization support: " + ex.Message);
                return true;
            }
        }

        /// <summary>
        /// Bytes of all files below path; 0 for a missing folder.
        /// </summary>
        public static long GetDirectorySize(string path)
        {
            long size = 0;
            if (Directory.Exists(path))
            {
                foreach (string file in Directory.GetFiles(path, "*", SearchOption.AllDirectories))
                {
                    size += new FileInfo(file).Length;
                }
            }
            return size;
        }

        /// <summary>
        /// True when the folder is missing or holds nothing.
        /// </summary>
        public static bool IsDirectoryEmpty(string path)
        {
            return !Directory.Exists(path) || Directory.GetFileSystemEntries(path).Length == 0;
        }

        public static void CopyRecursive(string srcDir, string dstDir, bool overwrite)
        {
            Directory.CreateDirectory(dstDir);
            foreach (string file in Directory.GetFiles(srcDir))
            {
                File.Copy(file, Path.Combine(dstDir, Path.GetFileName(file)), overwrite);
            }
            foreach (string dir in Directory.GetDirectories(srcDir))
            {
                CopyRecursive(dir, Path.Combine(dstDir, Path.GetFileName(dir)), overwrite);
            }
        }
    }
}
