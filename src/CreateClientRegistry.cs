/*
 * Writes the client's settings into its registry key during install, and can first back that key
 * up. CreateRegistryBackup copies the key at ClientStrings.BgpKeyPath through BackUpRegFile.
 * CreateRegistry then fills values on ClientRegistryManager.Instance from the installer
 * properties. Both methods report an ErrorCodes value as an int instead of throwing. The rollback
 * classes compare a failed result against REGISTRY_CREATE_FAILED to decide whether to delete or
 * restore the key.
 */
#region

using System;
using BrilaLix.hyperDroid.ClientCommon;
using Microsoft.Win32;
using BrilaLix.ClientInstaller.Common;

#endregion

namespace BrilaLix.ClientInstaller
{
    public class CreateClientRegistry
    {
        /// <summary>
        /// When an upgrade fails, ClientRollBackUpgrade looks for a backup of this same key path
        /// and restores it.
        /// </summary>
        public int CreateRegistryBackup()
        {
            Logger.Info("CreateRegistryBackup start");
            string bgpKeyPath = ClientStrings.BgpKeyPath;
            if (!BackUpRegFile(bgpKeyPath, false))
                return (int)ErrorCodes.REGISTRY_BACKUP_FAILED;
            return (int)ErrorCodes.SUCCESS;
        }

        public int CreateRegistry(ClientInstallerProperties clientInstallerProperties)
        {
            try
            {
                //Set values in registry
                if (!clientInstallerProperties.IsUpgrade)
                {
                    ClientRegistryManager.Instance.CloudInstance = clientInstallerProperties.CloudInstance;

                    ClientRegistryManager.Instance.CampaignMD5 = clientInstallerProperties.CampaignMD5;

                    // The locale is the installer thread's culture name, such as en-US.
                    ClientRegistryManager.Instance.UserSelectedLocale = System.Threading.Thread.CurrentThread.CurrentCulture.Name;
                    ClientRegistryManager.Instance.UpdateInstance = clientInstallerProperties.UpdateInstance;

                    ClientRegistryManager.Instance.Channel = clientInstallerProperties.Channel;
                    ClientRegistryManager.Instance.CampaignJson = clientInstallerProperties.CampaignJson;
                    ClientRegistryManager.Instance.Channel0 = "";
                    ClientRegistryManager.Instance.Channel2 = "";
                    ClientRegistryManager.Instance.UserGuid = clientInstallerProperties.Guid;
                }
                else
                {
                    ClientRegistryManager.Instance.IsClientUpgraded = true;
                }

                //In case of (full Install and Upgrade) or (Upgrade from old bs)
                if ((clientInstallerProperties.IsFullInstall && clientInstallerProperties.IsUpgrade) ||
                    clientInstallerProperties.IsUpgradeFromOldBs)
                    ClientRegistryManager.Instance.IsEngineUpgraded = 1;

                // The values below are written on both fresh installs and upgrades, so an upgrade
                // repoints the version, the first-launch flag and every directory to the new
                // properties.
                ClientRegistryManager.Instance.ClientVersion = Strings.CurrentVersion;
                ClientRegistryManager.Instance.IsClientFirstLaunch = 1;

                ClientRegistryManager.Instance.EngineDataDir = clientInstallerProperties.EngineDataDir;
                ClientRegistryManager.Instance.EngineInstallDir = clientInstallerProperties.EngineInstallDir;
                ClientRegistryManager.Instance.ClientInstallDir = clientInstallerProperties.ClientInstallDir;
                ClientRegistryManager.Instance.CefDataPath = clientInstallerProperties.CefDataDir;
                ClientRegistryManager.Instance.SetupFolder = clientInstallerProperties.BrilaLixSetupFolderPath;

                ClientRegistryManager.Instance.CreateClientUrlRegistryKey();
                // Access is widened only after all values and the URL key exist; an exception
                // anywhere above skips this step and returns REGISTRY_CREATE_FAILED.
                RegistryManager.GrantAllAccessPermission(ClientRegistryManager.Instance.mBGPKey);
            }
            catch (Exception ex)
            {
                Logger.Error("Got exception ex:{0}", ex.ToString());
                return (int)ErrorCodes.REGISTRY_CREATE_FAILED;
            }
            return (int)ErrorCodes.SUCCESS;
        }

        private bool BackUpRegFile(string baseKeyPath, bool isWithFullAccess)
        {
            Logger.Info("BackUpRegFile start for  basekeyPath {0}", baseKeyPath);
            try
            {
                // isWithFullAccess is passed through unchanged, and CreateRegistryBackup passes
                // false. Any exception becomes a false result, which the caller maps to
                // REGISTRY_BACKUP_FAILED.
                ClientEngineInstallUtils.CopyAndRenameReg(baseKeyPath, isWithFullAccess);
            }
            catch (Exception e)
            {
                Logger.Error("Cannot Copy Current Bst User Registry Values, Err: {0}", e);
                return false;
            }
            return true;
        }
    }
}
