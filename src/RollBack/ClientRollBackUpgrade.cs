/*
 * Undoes a failed upgrade by putting back the registry backup and the .old copies of the client
 * and CEF folders. HandleRollBack picks its steps by comparing the result with each stage's error
 * code, and records each failed restore as a bit in its return value. It marks the current version
 * as a failed upgrade only when every attempted restore succeeded.
 */
#region

using System;
using System.IO;
using BrilaLix.ClientInstaller.Common;
using BrilaLix.hyperDroid.ClientCommon;
using Microsoft.Win32;

#endregion

namespace BrilaLix.ClientInstaller.RollBack
{
    class ClientRollBackUpgrade : IClientRollBack
    {
        /// <summary>
        /// The members after Success are bit positions, not values: a registry failure sets 2, the
        /// client folder 4, and CEF 8.
        /// </summary>
        private enum RollBackUpgrade
        {
            Success,
            REGISTRY_RESTORE_FAILED,
            PF_RESTORE_FAILED,
            CEF_RESTORE_FAILED
        }

        #region Overrides of IClientRollBack

        public int HandleRollBack(int result, ClientInstallerProperties clientInstallerProperties)
        {
            Logger.Info("Handle Rollback upgrade");
            int rollbackres = (int)RollBackUpgrade.Success;

            if (result >= (int)ErrorCodes.REGISTRY_CREATE_FAILED)
            {
                Logger.Info("restoring client registry");
                if (!RestoreClientRegistry())
                    SetBit(ref rollbackres, (int)RollBackUpgrade.REGISTRY_RESTORE_FAILED);
            }

            if (result >= (int)ErrorCodes.CLIENT_INSTALLATION_FAILED)
            {
                Logger.Info("restoring client folder");
                if (!RestoreOldFiles(clientInstallerProperties.ClientInstallDir))
                    SetBit(ref rollbackres, (int)RollBackUpgrade.PF_RESTORE_FAILED);
            }

            if (result >= (int)ErrorCodes.CEF_INSTALLATION_FAILED)
            {
                Logger.Info("restoring cef folder");
                if (!RestoreOldFiles(clientInstallerProperties.CefDataDir))
                    SetBit(ref rollbackres, (int)RollBackUpgrade.CEF_RESTORE_FAILED);
            }

            // For example, failed registry and CEF restores return 2 | 8 = 10. Zero means nothing
            // failed, and only then is FailedUpgradeVersion written.
            if (rollbackres == (int)RollBackUpgrade.Success)
            {
                ClientRegistryManager.Instance.FailedUpgradeVersion = Strings.CurrentVersion;
            }
            return rollbackres;
        }

        #endregion

        /// <summary>
        /// Moves srcDir.old back to srcDir. A missing .old folder means there is nothing to restore
        /// and counts as success.
        /// </summary>
        private bool RestoreOldFiles(string srcDir)
        {
            try
            {
                string oldSrcDir = srcDir + ".old";
                if (Directory.Exists(oldSrcDir))
                {
                    return ClientEngineInstallUtils.MoveDirectory(oldSrcDir, srcDir);
                }
                else
                {
                    Logger.Info("srcDir {0} does not exists, not restoring", oldSrcDir);
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.Error("RestoreOldFiles failed ex:{0}", ex.ToString());
                return false;
            }
        }

        private bool RestoreClientRegistry()
        {
            try
            {
                string bgpKeyPath = ClientStrings.BgpKeyPath;
                // A missing backup of the key also counts as success, so the key as left by the
                // failed upgrade stays in place.
                if (ClientEngineInstallUtils.BackUpRegistryExists(bgpKeyPath))
                {
                    return ClientEngineInstallUtils.RestoreRegistry(bgpKeyPath, true);
                }
            }
            catch (Exception ex)
            {
                Logger.Error("RestoreClientRegistry failed ex:{0}", ex.ToString());
                return false;
            }
            return true;
        }

        /// <summary>
        /// ORs in the bit at the given position, so position 1 adds 2.
        /// </summary>
        private static void SetBit(ref int val, int position)
        {
            val = val | (1 << position);
        }

    }
}
