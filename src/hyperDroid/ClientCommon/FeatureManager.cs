using System;
using Microsoft.Win32;

namespace BrilaLix.hyperDroid.ClientCommon
{
    /// <summary>
    /// Which install steps this build handles. Both are on unless the client key turns one off
    /// with a DWORD 0 of the same name.
    /// </summary>
    public class FeatureManager
    {
        public static FeatureManager Instance { get; private set; }

        public bool IsShortcutToBeHandled { get; private set; }
        public bool IsUninstallEntryToBeHandled { get; private set; }

        /// <summary>
        /// Reads the flags again. A registry error is thrown with throwOnError, else logged and the
        /// flags stay on.
        /// </summary>
        public static void Init(bool throwOnError)
        {
            FeatureManager features = new FeatureManager
            {
                IsShortcutToBeHandled = true,
                IsUninstallEntryToBeHandled = true
            };
            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(ClientStrings.BgpKeyPath))
                {
                    if (key != null)
                    {
                        features.IsShortcutToBeHandled = (int)key.GetValue("IsShortcutToBeHandled", 1) != 0;
                        features.IsUninstallEntryToBeHandled = (int)key.GetValue("IsUninstallEntryToBeHandled", 1) != 0;
                    }
                }
            }
            catch (Exception ex)
            {
                if (throwOnError)
                {
                    throw;
                }
                Logger.Error("Cannot read the features: " + ex.Message);
            }
            Instance = features;
        }
    }
}
