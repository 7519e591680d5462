using System;
using Microsoft.Win32;

namespace BrilaLix.hyperDroid.ClientCommon
{
    /// <summary>
    /// The user's GUID, which stats and reports carry. It outlives a reinstall: the installer
    /// keeps a copy under HKCU, because the engine installer may rewrite the engine key.
    /// </summary>
    public static class UUID
    {
        private const string BACKUP_VALUE_NAME = "InstallIDBackup";

        public static string sInstallID = "";
        public static string sProposedGuid = "";

        /// <summary>
        /// Reuses the GUID found in the client key, the engine key or the backup, in that order;
        /// else a new one. useExisting tells which of the two it is.
        /// </summary>
        public static void GetGuidAndMakeBackup(out string guid, out bool useExisting)
        {
            string engineKeyPath = RegistryManager.Instance.BaseKeyPath;
            string storedGuid = ReadGuid(Registry.LocalMachine, ClientStrings.BgpKeyPath, "UserGuid")
                ?? ReadGuid(Registry.LocalMachine, engineKeyPath, "InstallID")
                ?? ReadGuid(Registry.CurrentUser, Strings.RegistryBaseKey, BACKUP_VALUE_NAME);
            useExisting = storedGuid != null;
            guid = storedGuid ?? Guid.NewGuid().ToString();
            sInstallID = guid;
            sProposedGuid = ReadGuid(Registry.LocalMachine, engineKeyPath, "ProposedGUID") ?? guid;
            Logger.Info("Using guid {0}, existing: {1}", guid, useExisting);
            try
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(Strings.RegistryBaseKey))
                {
                    key.SetValue(BACKUP_VALUE_NAME, guid);
                }
            }
            catch (Exception ex)
            {
                Logger.Error("Cannot back up the guid: " + ex.Message);
            }
        }

        /// <summary>
        /// The value when it is a valid GUID, else null.
        /// </summary>
        private static string ReadGuid(RegistryKey hive, string keyPath, string name)
        {
            Guid parsed;
            string value = Utils.GetRegistryValue(hive, keyPath, name, null) as string;
            return Guid.TryParse(value, out parsed) ? value : null;
        }
    }
}
