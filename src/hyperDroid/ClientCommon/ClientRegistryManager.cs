using Microsoft.Win32;
using System.Security.AccessControl;

namespace BrilaLix.hyperDroid.ClientCommon
{
    /// <summary>
    /// The client's key, HKLM ClientStrings.BgpKeyPath. Each value is named after its property,
    /// as App and MainWindow read them straight from the registry. The key stays open; ReInit
    /// opens it again after another program (the cleaner, a restore) replaced it.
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
            mBGPKey.CreateSubKey("Url").Close();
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

        private string GetString(string name)
        {
            return mBGPKey.GetValue(name, "") as string ?? "";
        }

        private void SetString(string name, string value)
        {
            mBGPKey.SetValue(name, value ?? "");
        }

        private int GetInt(string name)
        {
            object value = mBGPKey.GetValue(name, 0);
            return value is int ? (int)value : 0;
        }

        /// <summary>
        /// Flags are stored as DWORDs, 1 for set.
        /// </summary>
        private void SetInt(string name, int value)
        {
            mBGPKey.SetValue(name, value, RegistryValueKind.DWord);
        }
    }
}
