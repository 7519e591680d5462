/*
 * Tests rolling back a failed install. For a fresh install, each failure code removes the registry
 * key, CEF folder or client folder that its step had reached. For an upgrade, the real steps run
 * up to a failed engine install, and the old folders and registry must come back afterwards. Each
 * test builds the state the rollback needs before calling HandleRollBack.
 */
using System.IO;
using BrilaLix.ClientInstaller;
using BrilaLix.ClientInstaller.Common;
using BrilaLix.ClientInstaller.RollBack;
using BrilaLix.hyperDroid.ClientCommon;
using Microsoft.Win32;
using Xunit;

namespace ClientInstaller.Tests
{
    public class RollBackTests : InstallerTestBase
    {
        /// <summary>
        /// Each row gives a result code, then whether the client key, the CEF folder and the client
        /// folder are expected to be gone.
        /// </summary>
        [Theory]
        // A pre-install failure is an engine code and has changed nothing.
        [InlineData((int)ErrorCodes.INSUFFICIENT_DISK_SPACE, false, false, false)]
        [InlineData((int)InstallerCodes.ClientCodes.CLIENT_EXTRACT_FAILED, true, false, false)]
        [InlineData((int)InstallerCodes.ClientCodes.DEPLOY_PF_FAILED, true, false, true)]
        [InlineData((int)InstallerCodes.ClientCodes.ENGINE_INSTALL_FAILED, true, true, true)]
        public void FreshRollBackRemovesThePartsTheFailingStepReached(int result, bool isRegistryRemoved,
            bool isCefRemoved, bool isClientRemoved)
        {
            // The key and both folders exist before the rollback, so anything missing afterwards
            // was removed by it.
            Assert.Equal(0, new CreateClientRegistry().CreateRegistry(mProperties));
            Directory.CreateDirectory(mProperties.CefDataDir);
            Directory.CreateDirectory(mProperties.ClientInstallDir);

            IClientRollBack clientRollBack = new ClientRollBackFresh();

            // The rollback reports success for every row, including the pre-install failure that
            // removes nothing.
            Assert.Equal((int)RollBack.Success, clientRollBack.HandleRollBack(result, mProperties));
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(ClientStrings.BgpKeyPath))
            {
                // A null key means the rollback deleted the client key.
                Assert.Equal(isRegistryRemoved, key == null);
            }
            Assert.Equal(isCefRemoved, !Directory.Exists(mProperties.CefDataDir));
            Assert.Equal(isClientRemoved, !Directory.Exists(mProperties.ClientInstallDir));
        }

        [Fact]
        public void UpgradeRollBackBringsBackOldFoldersAndRegistry()
        {
            // The old version is written before the backup, so it is what a restored key should
            // show.
            ClientRegistryManager.Instance.ClientVersion = "4.0.9.1000";
            WriteFile(Path.Combine(mProperties.ClientInstallDir, "old.txt"), "old client");
            WriteFile(Path.Combine(mProperties.CefDataDir, "old.dat"), "old cef");
            CreateZip("client", @"Client/BrilaLix.exe", @"CefData/cef.dat");
            // DeployFiles takes Locales from the working directory; an empty folder is given here.
            Directory.CreateDirectory(Path.Combine(mWorkDir, "Locales"));
            mProperties.IsUpgrade = true;
            // The steps of an upgrade up to a failed engine install.
            CreateClientRegistry createRegistry = new CreateClientRegistry();
            // These calls follow the upgrade order: registry backup, new registry, extraction,
            // then deployment.
            Assert.Equal(0, createRegistry.CreateRegistryBackup());
            Assert.Equal(0, createRegistry.CreateRegistry(mProperties));
            DeployClientFiles deployClientFiles = new DeployClientFiles();
            Assert.Equal(0, deployClientFiles.ExtractClientFiles(mProperties));
            Assert.Equal(0, deployClientFiles.DeployFiles(mProperties, Path.Combine(mProperties.BrilaLixSetupFolderPath, "Client")));

            IClientRollBack clientRollBack = new ClientRollBackUpgrade();

            Assert.Equal(0, clientRollBack.HandleRollBack((int)InstallerCodes.ClientCodes.ENGINE_INSTALL_FAILED, mProperties));
            Assert.True(File.Exists(Path.Combine(mProperties.ClientInstallDir, "old.txt")));
            // The ".old" folder is moved back into place, so it no longer exists once the rollback
            // is done.
            Assert.False(Directory.Exists(mProperties.ClientInstallDir + ".old"));
            Assert.True(File.Exists(Path.Combine(mProperties.CefDataDir, "old.dat")));
            // The backup key is consumed by the restore and no longer exists.
            Assert.False(ClientEngineInstallUtils.BackUpRegistryExists(ClientStrings.BgpKeyPath));
            ClientRegistryManager registry = ClientRegistryManager.Instance;
            Assert.Equal("4.0.9.1000", registry.ClientVersion);
            Assert.False(registry.IsClientUpgraded);
            // The version whose upgrade failed is recorded while the restored key keeps the old
            // version.
            Assert.Equal(Strings.CurrentVersion, registry.FailedUpgradeVersion);
        }
    }
}
