/*
 * Undoes a failed fresh install by deleting what it created, choosing the steps from how far the
 * install got. HandleRollBack treats the result as a stage threshold. A result at or above
 * REGISTRY_CREATE_FAILED deletes the client registry key. At or above CEF_INSTALLATION_FAILED it
 * deletes the CEF data folder, and at or above CLIENT_INSTALLATION_FAILED it deletes the client
 * install folder.
 */
#region

using System;
using BrilaLix.hyperDroid.ClientCommon;
using BrilaLix.ClientInstaller.Common;
using Microsoft.Win32;
using System.IO;
using System.Diagnostics;

#endregion

namespace BrilaLix.ClientInstaller.RollBack
{
    class ClientRollBackFresh : IClientRollBack
    {
        #region Overrides of IClientRollBack

        public int HandleRollBack(int result, ClientInstallerProperties clientInstallerProperties)
        {
            Logger.Info("Handling rollback for fresh install");
            if (result >= (int)ErrorCodes.REGISTRY_CREATE_FAILED)
            {
                Logger.Info("deleting BrilaLix registry");
                DeleteClientRegistry();
            }
            if (result >= (int)ErrorCodes.CEF_INSTALLATION_FAILED)
            {
                Logger.Info("deleting cef data files");
                DeleteClientFiles(clientInstallerProperties.CefDataDir);
            }
            if (result >= (int)ErrorCodes.CLIENT_INSTALLATION_FAILED)
            {
                Logger.Info("deleting client files");
                DeleteClientFiles(clientInstallerProperties.ClientInstallDir);
            }
            // The helpers only log deletion errors, so the rollback reports success whatever was
            // actually removed.
            return (int)RollBack.Success;
        }
        #endregion

        /// <summary>
        /// Reads the engine's InstallDir from HKEY_LOCAL_MACHINE, runs the uninstaller found there
        /// and blocks until it exits. Errors are logged, not thrown.
        /// </summary>
        private void RunEngineUninstaller()
        {
            try
            {
                RegistryKey eKey = Registry.LocalMachine.OpenSubKey(@"Software\\BrilaLix");
                if (eKey != null)
                {
                    String engineInstallDir = (String)eKey.GetValue("InstallDir", "");

                    string eUninstallerPath = Path.Combine(engineInstallDir, "HD-DeployTool_Uninstaller.exe");

                    Process eUninstallerProcess = new Process();
                    eUninstallerProcess.StartInfo.FileName = eUninstallerPath;
                    eUninstallerProcess.Start();
                    eUninstallerProcess.WaitForExit();
                }
            }
            catch (Exception ex)
            {
                Logger.Error("got exception in engine uninstaller running {0}", ex.ToString());
            }
        }

        private void DeleteClientRegistry()
        {
            try
            {
                // Removes the whole key tree; a missing key raises an exception that is only
                // logged.
                Registry.LocalMachine.DeleteSubKeyTree(ClientStrings.BgpKeyPath);

            }
            catch (Exception ex)
            {
                Logger.Error("Got exception ex:{0} when deleting client registry", ex.ToString());
            }
        }

        private void DeleteClientFiles(string directory)
        {
            try
            {
                // Deletes recursively; a missing folder or a locked file is logged and left as is.
                Directory.Delete(directory, true);
            }
            catch (Exception ex)
            {
                Logger.Error("Got exception ex:{0} when deleting client Files", ex.ToString());
            }
        }
    }
}
