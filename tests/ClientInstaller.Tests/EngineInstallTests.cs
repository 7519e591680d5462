using System;
using System.IO;
using BrilaLix.ClientInstaller;
using BrilaLix.hyperDroid.ClientCommon;
using Xunit;

namespace ClientInstaller.Tests
{
    public class EngineInstallTests : InstallerTestBase
    {
        public EngineInstallTests()
        {
            // engine.zip carries the engine installer's stand-in, built beside the tests.
            string stagingDir = Path.Combine(mWorkDir, "staging_engine");
            Directory.CreateDirectory(stagingDir);
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "HD-DeployTool_N_bgp.exe"),
                Path.Combine(stagingDir, "HD-DeployTool_N_bgp.exe"));
            System.IO.Compression.ZipFile.CreateFromDirectory(stagingDir, Path.Combine(mWorkDir, "engine.zip"));
            Directory.Delete(stagingDir, true);
        }

        /// <summary>
        /// As BwInstallProduct_DoWork: engine.zip is extracted under the setup folder and its
        /// installer run from there.
        /// </summary>
        private int ExtractAndInstall()
        {
            EngineInstall engineInstall = new EngineInstall();
            Assert.Equal(0, engineInstall.ExtractEngine(mProperties));
            return engineInstall.RunEngineInstaller(mProperties, Path.Combine(mProperties.BrilaLixSetupFolderPath, "Engine"));
        }

        [Fact]
        public void EngineInstallerRunsWithTheInstallAndDataFolders()
        {
            Assert.Equal(0, ExtractAndInstall());

            Assert.True(Directory.Exists(mProperties.EngineInstallDir));
            Assert.True(Directory.Exists(mProperties.EngineDataDir));
            Assert.Equal(mWorkDir, Directory.GetCurrentDirectory());
            // The program reopens the engine key after the engine installer wrote it.
            RegistryManager.Instance.ReInit(null);
            Assert.Equal(mProperties.EngineInstallDir, Utils.EngineInstallDir);
        }

        [Fact]
        public void FailedEngineInstallerGives10AndKeepsItsExitCode()
        {
            // A file where the install folder's parent should be: the folders cannot be made.
            WriteFile(Path.Combine(mWorkDir, "ProgramFiles"), "not a folder");

            Assert.Equal((int)InstallerCodes.ClientCodes.ENGINE_INSTALL_FAILED, ExtractAndInstall());

            int exitCode = (int)InstallerCodes.EngineCodes.BS_COPYBRILALIXFOLDERS_FAILED;
            // Unix keeps only the low byte of an exit code; Windows keeps the negative code.
            if (Environment.OSVersion.Platform == PlatformID.Unix)
            {
                exitCode &= 0xFF;
            }
            Assert.Equal(exitCode, mProperties.EngineInstallerExitCode);
        }
    }
}
