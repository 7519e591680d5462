/*
 * Installs the engine component. ExtractEngine unzips engine.zip from the current directory into
 * an "Engine" folder under the setup folder. RunEngineInstaller then runs the deploy tool from
 * that folder, passing it the engine install and data directories. Failures map to
 * InstallerCodes.ClientCodes values returned as int. On a failed run, the tool's own exit code is
 * also kept on the properties object.
 */
using System;
using BrilaLix.hyperDroid.ClientCommon;
using BrilaLix.ClientInstaller.Common;
using System.IO;

namespace BrilaLix.ClientInstaller
{
    class EngineInstall
    {
        internal int ExtractEngine(ClientInstallerProperties clientInstallerProperties)
        {
            Logger.Info("ExtractEngine start");
            string zipPath = Directory.GetCurrentDirectory();
            string engineZip = Path.Combine(zipPath, "engine.zip");
            string enginePath = Path.Combine(clientInstallerProperties.BrilaLixSetupFolderPath, "Engine");
            
            RunCommand.CmdRes extractEngineResult = ClientEngineInstallUtils.ExtractZip(engineZip, enginePath);
            if (extractEngineResult.ExitCode != 0)
            {
                Logger.Error("Extract Engine Failed");
                Logger.Error(extractEngineResult.StdErr);
                Logger.Error(extractEngineResult.StdOut);
                return (int)InstallerCodes.ClientCodes.ENGINE_EXTRACT_FAILED;
            }
            return (int)InstallerCodes.ClientCodes.SUCCESS;
        }

        internal int RunEngineInstaller(ClientInstallerProperties clientInstallerProperties,
            string engineExtractDir)
        {
            Logger.Info("RunEngineInstaller start");
            string engineBinaryPath = Path.Combine(engineExtractDir, "HD-DeployTool_N_bgp.exe");
            // Quoted so a path with spaces stays one token on the command line.
            engineBinaryPath = '"' + engineBinaryPath + '"';
            // Both directories are quoted for the same reason, with the fixed "-s -c" flags after
            // them.
            string engineInstallerArguments = String.Format(
                    "\"{0}\" \"{1}\" -s -c",
                    clientInstallerProperties.EngineInstallDir,
                    clientInstallerProperties.EngineDataDir);

            string currentDirPath = Directory.GetCurrentDirectory();
            // The tool runs with the extract folder as its working directory. The previous
            // directory is restored afterwards, because later steps resolve client.zip and Locales
            // against it.
            Directory.SetCurrentDirectory(engineExtractDir);
            Logger.Info("running installer with arguments {0}", engineInstallerArguments);
            RunCommand.CmdRes runEngineSetupResult = RunCommand.RunCmd(engineBinaryPath, engineInstallerArguments, false);
            Directory.SetCurrentDirectory(currentDirPath);
            if (runEngineSetupResult.ExitCode != 0)
            {
                // Kept so callers can report the tool's own exit code as well as the generic
                // ENGINE_INSTALL_FAILED.
                clientInstallerProperties.EngineInstallerExitCode = runEngineSetupResult.ExitCode;
                Logger.Error("Engine Installer failed with return code {0}", runEngineSetupResult.ExitCode);
                return (int)InstallerCodes.ClientCodes.ENGINE_INSTALL_FAILED;
            }
            return (int)InstallerCodes.ClientCodes.SUCCESS;
        }
    }
}
