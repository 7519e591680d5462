using Microsoft.Win32;
using System.Security.AccessControl;

namespace BrilaLix.hyperDroid.ClientCommon
{
    /// <summary>
    /// The client's key, HKLM ClientStrings.BgpKeyPath. Each value is named after its property,
    /// as App and MainWindow read them straight from the registry. Each value is read and written
    /// through a handle of its own, so that it sees the key as it is now, also after the cleaner
    /// or a restore replaced it; mBGPKey is the handle whose access list the installer widens, and
    /// ReInit opens it again.
    /// </summary>
    public class ClientRegistryManager
    {
        private static readonly object sLock = new object();
        private static ClientRegistryManager sInstance;

        /// <summary>
        /// Opened with full rights, so that RegistryManager.GrantAllAccessPermission can change its
        /// access list.
        /// </summary>
        public RegistryKey mBGPKey;

        public static ClientRegistryManager Instance
        {
            get
            {
                lock (sLock)
                {
                    if (sInstance == null)
                    {
                        ClientRegistryManager instance = new ClientRegistryManager();
                        instance.ReInit();
                        sInstance = instance;
                    }
                    return sInstance;
                }
            }
        }

        public void ReInit()
        {
            if (mBGPKey != null)
            {
                mBGPKey.Close();
            }
            Registry.LocalMachine.CreateSubKey(ClientStrings.BgpKeyPath).Close();
            mBGPKey = Registry.LocalMachine.OpenSubKey(ClientStrings.BgpKeyPath,
                RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryRights.FullControl);
        }

        /// <summary>
        /// The Url subkey, where the client keeps the addresses it is given.
        /// </summary>
        public void CreateClientUrlRegistryKey()
        {
            Registry.LocalMachine.CreateSubKey(ClientStrings.BgpKeyPath + @"\Url").Close();
        }

        public string CefDataPath { get => GetString("CefDataPath"); set => SetString("CefDataPath", value); }
        public string CloudInstance { get => GetString("CloudInstance"); set => SetString("CloudInstance", value); }
        public string CampaignMD5 { get => GetString("CampaignMD5"); set => SetString("CampaignMD5", value); }
        public string UserSelectedLocale { get => GetString("UserSelectedLocale"); set => SetString("UserSelectedLocale", value); }
        public string UpdateInstance { get => GetString("UpdateInstance"); set => SetString("UpdateInstance", value); }
        public string Channel { get => GetString("Channel"); set => SetString("Channel", value); }
        public string CampaignJson { get => GetString("CampaignJson"); set => SetString("CampaignJson", value); }
        public string Channel0 { get => GetString("Channel0"); set => SetString("Channel0", value); }
        public string Channel2 { get => GetString("Channel2"); set => SetString("Channel2", value); }
        public string UserGuid { get => GetString("UserGuid"); set => SetString("UserGuid", value); }
        public string ClientVersion { get => GetString("ClientVersion"); set => SetString("ClientVersion", value); }
        public string EngineDataDir { get => GetString("EngineDataDir"); set => SetString("EngineDataDir", value); }
        public string EngineInstallDir { get => GetString("EngineInstallDir"); set => SetString("EngineInstallDir", value); }
        public string ClientInstallDir { get => GetString("ClientInstallDir"); set => SetString("ClientInstallDir", value); }
        public string SetupFolder { get => GetString("SetupFolder"); set => SetString("SetupFolder", value); }
        public string FailedUpgradeVersion { get => GetString("FailedUpgradeVersion"); set => SetString("FailedUpgradeVersion", value); }
        public int IsEngineUpgraded { get => GetInt("IsEngineUpgraded"); set => SetInt("IsEngineUpgraded", value); }
        public int IsClientFirstLaunch { get => GetInt("IsClientFirstLaunch"); set => SetInt("IsClientFirstLaunch", value); }
        public bool IsClientUpgraded { get => GetInt("IsClientUpgraded") != 0; set => SetInt("IsClientUpgraded", value ? 1 : 0); }
        public bool FeatureFileUpdateNeeded { get => GetInt("FeatureFileUpdateNeeded") != 0; set => SetInt("FeatureFileUpdateNeeded", value ? 1 : 0); }

        private static string GetString(string name)
        {
            return Utils.GetRegistryValue(Registry.LocalMachine, ClientStrings.BgpKeyPath, name, "") as string ?? "";
        }

        private static void SetString(string name, string value)
        {
            Utils.SetRegistryValue(Registry.LocalMachine, ClientStrings.BgpKeyPath, name, value ?? "", RegistryValueKind.String);
        }

        private static int GetInt(string name)
        {
            object value = Utils.GetRegistryValue(Registry.LocalMachine, ClientStrings.BgpKeyPath, name, 0);
            return value is int ? (int)value : 0;
        }

        /// <summary>
        /// Flags are stored as DWORDs, 1 for set.
        /// </summary>
        private static void SetInt(string name, int value)
        {
            Utils.SetRegistryValue(Registry.LocalMachine, ClientStrings.BgpKeyPath, name, value, RegistryValueKind.DWord);
        }
    }
}
