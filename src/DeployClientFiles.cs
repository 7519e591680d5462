/*
 * Places the installer's client files. ExtractClientFiles unzips client.zip from the process's
 * current directory into a "Client" folder under the setup folder. DeployFiles then moves that
 * content into the install directory. On an upgrade it first renames the old install to a ".old"
 * sibling and carries the user's wallpaper and Promo folder over from it. It also moves Locales
 * from the current directory into place, swaps in CefData when the package has it, and widens
 * directory permissions. Each method returns an InstallerCodes.ClientCodes value cast to int, with
 * SUCCESS as the only non-failure result.
 */
using System;
using System.IO;
using BrilaLix.hyperDroid.ClientCommon;
using BrilaLix.ClientInstaller.Common;

namespace BrilaLix.ClientInstaller
{
    class DeployClientFiles
    {
        internal int ExtractClientFiles(ClientInstallerProperties clientInstallerProperties)
        {
            Logger.Info("ExtractClientFiles start");
            string clientZip = Path.Combine(Directory.GetCurrentDirectory(), "client.zip");
            string clientExtractedDir = Path.Combine(clientInstallerProperties.BrilaLixSetupFolderPath, "Client");
            
            RunCommand.CmdRes extractClientResult = ClientEngineInstallUtils.ExtractZip(clientZip, clientExtractedDir);
            // Any non-zero exit code from the extract command counts as failure. Its stderr and
            // stdout are logged before returning.
            if (extractClientResult.ExitCode != 0)
            {
                Logger.Info("ExtractClientFiles failed");
                Logger.Error(extractClientResult.StdErr);
                Logger.Error(extractClientResult.StdOut);
                return (int)InstallerCodes.ClientCodes.CLIENT_EXTRACT_FAILED;
            }
            return (int)InstallerCodes.ClientCodes.SUCCESS;
        }

        /// <summary>
        /// clientExtractedFilesDir must be the parent holding "Client" and, optionally, "CefData"
        /// subfolders, as ExtractClientFiles produces under the setup folder.
        /// </summary>
        internal int DeployFiles(ClientInstallerProperties clientInstallerProperties, string clientExtractedFilesDir)
        {
            Logger.Info("DeployFiles start");

            string clientExtractedDir = Path.Combine(clientExtractedFilesDir, "Client");
            string cliendDeployDir = clientInstallerProperties.ClientInstallDir;
            string cefExtractedDir = Path.Combine(clientExtractedFilesDir, "CefData");
            string cefDeployDir = clientInstallerProperties.CefDataDir;
            // Locales is read from the current directory, not from the extracted folder.
            string localeExtractedDir = Path.Combine(Directory.GetCurrentDirectory(), "Locales");
            string localeDeployDir = Path.Combine(cliendDeployDir, "Locales");
            string clientOldDir = cliendDeployDir + ".old";
            // On upgrade the existing install is moved aside first. This frees the install path
            // for the new files and keeps the old files for the restore step below.
            if (clientInstallerProperties.IsUpgrade && Directory.Exists(cliendDeployDir))
            {
                Logger.Info("Client Dir exists");
                if (!ClientEngineInstallUtils.MoveDirectory(cliendDeployDir, clientOldDir))
                {
                    return (int)InstallerCodes.ClientCodes.CLIENT_BACKUP_FAILED;
                }
                
            }
            if (!ClientEngineInstallUtils.MoveDirectory(clientExtractedDir, cliendDeployDir))
            {
                return (int)InstallerCodes.ClientCodes.DEPLOY_PF_FAILED;
            }
            // Restore failures are only logged, so the deploy still goes on. The result of the
            // Promo move is not checked.
            if (clientInstallerProperties.IsUpgrade)
            {
                try
                {
                    if(Directory.Exists(clientOldDir))
                    {
                        //restore wallpaper image
                        string wallpaperDirPath = Path.Combine(clientOldDir, "Assets");
                        string wallpaperImagePath = Path.Combine(wallpaperDirPath, "backgroundImage");
                        string presentWallpaperImagePath = Path.Combine(cliendDeployDir, "Assets");
                        string promoDirPath = Path.Combine(clientOldDir, "Promo");
                        string presentPromoDirPath = Path.Combine(cliendDeployDir, "Promo");

                        if (File.Exists(wallpaperImagePath) && 
                            Directory.Exists(presentWallpaperImagePath))
                        {
                            string destPath = Path.Combine(presentWallpaperImagePath, "backgroundImage");
                            // The user's wallpaper replaces the one the new client package brings.
                            File.Copy(wallpaperImagePath, destPath, true);
                        }
                        ClientEngineInstallUtils.MoveDirectory(promoDirPath, presentPromoDirPath);
                    }
                }
                catch(Exception ex)
                {
                    Logger.Error("Exception in restoring Wallpaper/Promo folder. Ex: " + ex.ToString());
                }
            }
            // This runs after the client move because its target lies inside the newly placed
            // install directory.
            if (!ClientEngineInstallUtils.MoveDirectory(localeExtractedDir, localeDeployDir))
            {
                Logger.Error("Locales deploy failed");
                return (int)InstallerCodes.ClientCodes.DEPLOY_PF_FAILED;
            }
            // The CefData backup happens only when the package carries new CefData. Otherwise the
            // existing folder stays in use.
            if (clientInstallerProperties.IsUpgrade && Directory.Exists(cefExtractedDir))
            {
                Logger.Info("CEF Dir exists");
                Logger.Info("creating cef dir backup");
                if (!ClientEngineInstallUtils.MoveDirectory(cefDeployDir, cefDeployDir + ".old"))
                {
                    return (int)InstallerCodes.ClientCodes.CEFDATA_BACKUP_FAILED;
                }
            }
            if (Directory.Exists(cefExtractedDir) && !ClientEngineInstallUtils.MoveDirectory(cefExtractedDir, cefDeployDir))
            {
                return (int)InstallerCodes.ClientCodes.DEPLOY_CEFDATA_FAILED;
            }

            // CefData permissions are changed only on a fresh install, while the client directory
            // gets them on every run.
            if (!clientInstallerProperties.IsUpgrade)
            {
                ClientEngineInstallUtils.ModifyDirectoryPermissionsForEveryone(
                    clientInstallerProperties.CefDataDir);
            }
            ClientEngineInstallUtils.ModifyDirectoryPermissionsForEveryone(
                 clientInstallerProperties.ClientInstallDir);
            return (int)InstallerCodes.ClientCodes.SUCCESS;
        }
    }
}
