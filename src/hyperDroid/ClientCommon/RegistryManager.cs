using System;
using System.Security.AccessControl;
using System.Security.Principal;
using Microsoft.Win32;

namespace BrilaLix.hyperDroid.ClientCommon
{
    /// <summary>
    /// The engine's key under HKLM. No handle is kept between calls: each value is read from the
    /// key as it is now, so what the engine installer wrote meanwhile is seen.
    /// </summary>
    public class RegistryManager
    {
        private static readonly object sLock = new object();
        private static RegistryManager sInstance;

        public static RegistryManager Instance
        {
            get
            {
                lock (sLock)
                {
                    if (sInstance == null)
                    {
                        RegistryManager instance = new RegistryManager();
                        instance.ReInit(null);
                        sInstance = instance;
                    }
                    return sInstance;
                }
            }
        }

        public string BaseKeyPath { get; private set; }

        /// <summary>
        /// Points the manager at baseKeyPath, or at this build's engine key when it is null.
        /// </summary>
        public void ReInit(string baseKeyPath)
        {
            BaseKeyPath = baseKeyPath ?? Strings.RegistryBaseKey + Strings.GetOemTag();
        }

        public string Host
        {
            get { return (string)GetValue("Host", Strings.CloudHost); }
        }

        public string Host2
        {
            get { return (string)GetValue("Host2", Strings.CloudHost2); }
        }

        /// <summary>
        /// Config\VmList; a single "Android" VM when the engine lists none.
        /// </summary>
        public string[] VmList
        {
            get
            {
                using (RegistryKey configKey = Registry.LocalMachine.OpenSubKey(BaseKeyPath + @"\Config"))
                {
                    string[] defaultVmList = new string[] { "Android" };
                    return configKey == null ? defaultVmList : (string[])configKey.GetValue("VmList", defaultVmList);
                }
            }
        }

        public string InstallID
        {
            get { return (string)GetValue("InstallID", ""); }
            set { SetValue("InstallID", value ?? ""); }
        }

        public string ProposedGUID
        {
            get { return (string)GetValue("ProposedGUID", ""); }
            set { SetValue("ProposedGUID", value ?? ""); }
        }

        private object GetValue(string name, object defaultValue)
        {
            return Utils.GetRegistryValue(Registry.LocalMachine, BaseKeyPath, name, defaultValue);
        }

        private void SetValue(string name, string value)
        {
            Utils.SetRegistryValue(Registry.LocalMachine, BaseKeyPath, name, value, RegistryValueKind.String);
        }

        /// <summary>
        /// Gives everyone full control of the key and its subkeys, so the client, which runs
        /// without elevation, can write its settings. Where ACLs are not supported or not granted
        /// the failure is only logged: the values are written already.
        /// </summary>
        public static void GrantAllAccessPermission(RegistryKey key)
        {
            try
            {
                RegistrySecurity security = key.GetAccessControl();
                security.AddAccessRule(new RegistryAccessRule(
                    new SecurityIdentifier(WellKnownSidType.WorldSid, null),
                    RegistryRights.FullControl,
                    InheritanceFlags.ContainerInherit,
                    PropagationFlags.None,
                    AccessControlType.Allow));
                key.SetAccessControl(security);
            }
            catch (Exception ex)
            {
                Logger.Error("Cannot grant access to {0}: {1}", key.Name, ex.Message);
            }
        }
    }
}
