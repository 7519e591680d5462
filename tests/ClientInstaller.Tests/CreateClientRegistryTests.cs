/*
 * Tests the step that writes the client's registry key: a fresh install, an upgrade that backs up
 * the key before rewriting it, and failure codes. Each test starts from the cleaned keys and
 * temporary folders of InstallerTestBase. Results are read back through
 * ClientRegistryManager.Instance or straight from the key.
 */
using BrilaLix.ClientInstaller;
using BrilaLix.ClientInstaller.Common;
using BrilaLix.hyperDroid.ClientCommon;
using Microsoft.Win32;
using Xunit;

namespace ClientInstaller.Tests
{
    public class CreateClientRegistryTests : InstallerTestBase
    {
        [Fact]
        public void FreshInstallWritesVersionFoldersCampaignAndGuid()
        {
            // IsUpgrade is not set here, so this runs the fresh-install path with the folders,
            // campaign and guid filled in by InstallerTestBase.
            int result = new CreateClientRegistry().CreateRegistry(mProperties);

            Assert.Equal((int)ErrorCodes.SUCCESS, result);
            // ReInit makes the singleton read the key again, so the asserts below see what the
            // step wrote and not values it held before.
            ClientRegistryManager.Instance.ReInit();
            ClientRegistryManager registry = ClientRegistryManager.Instance;
            Assert.Equal(Strings.CurrentVersion, registry.ClientVersion);
            Assert.Equal(mProperties.ClientInstallDir, registry.ClientInstallDir);
            Assert.Equal(mProperties.CefDataDir, registry.CefDataPath);
            Assert.Equal(mProperties.EngineInstallDir, registry.EngineInstallDir);
            Assert.Equal(mProperties.CampaignMD5, registry.CampaignMD5);
            Assert.Equal(mProperties.Guid, registry.UserGuid);
            // A fresh install is expected to mark the first launch with 1 and leave the upgraded
            // flag off.
            Assert.Equal(1, registry.IsClientFirstLaunch);
            Assert.False(registry.IsClientUpgraded);
            // App.IsUpgrade and MainWindow read these names straight from the key.
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(ClientStrings.BgpKeyPath))
            {
                Assert.Equal(Strings.CurrentVersion, key.GetValue("ClientVersion"));
                Assert.Equal(mProperties.ClientInstallDir, key.GetValue("ClientInstallDir"));
            }
        }

        [Fact]
        public void UpgradeBacksUpTheKeyFirstAndMarksTheClientUpgraded()
        {
            // Seeding a version and a channel gives the upgrade an existing key to back up and a
            // campaign to keep.
            ClientRegistryManager.Instance.ClientVersion = "4.0.9.1000";
            ClientRegistryManager.Instance.Channel = "old channel";
            mProperties.IsUpgrade = true;
            mProperties.IsFullInstall = true;
            CreateClientRegistry createRegistry = new CreateClientRegistry();

            // The backup is taken before CreateRegistry rewrites the key, so it holds the old
            // version and channel.
            Assert.Equal((int)ErrorCodes.SUCCESS, createRegistry.CreateRegistryBackup());
            Assert.Equal((int)ErrorCodes.SUCCESS, createRegistry.CreateRegistry(mProperties));

            Assert.True(ClientEngineInstallUtils.BackUpRegistryExists(ClientStrings.BgpKeyPath));
            ClientRegistryManager registry = ClientRegistryManager.Instance;
            Assert.True(registry.IsClientUpgraded);
            // With IsFullInstall set, the engine-upgraded flag is expected to read 1 as well.
            Assert.Equal(1, registry.IsEngineUpgraded);
            Assert.Equal(Strings.CurrentVersion, registry.ClientVersion);
            // An upgrade keeps the campaign of the first install.
            Assert.Equal("old channel", registry.Channel);
        }

        [Fact]
        public void FailuresAreNamedAsClientRegistryCodes()
        {
            CreateClientRegistry createRegistry = new CreateClientRegistry();
            // With the key gone there is nothing to back up; this one-argument overload throws if
            // the key is already missing, unlike the calls in RemoveKeys.
            Registry.LocalMachine.DeleteSubKeyTree(ClientStrings.BgpKeyPath);

            int backupResult = createRegistry.CreateRegistryBackup();

            // The cast to InstallerCodes.ClientCodes checks the returned number by its name.
            Assert.Equal("CLIENT_REGISTRY_BACKUP_FAILED", ((InstallerCodes.ClientCodes)backupResult).ToString());

            // Any exception inside the step fails it; here the properties are missing.
            int createResult = createRegistry.CreateRegistry(null);

            Assert.Equal("CLIENT_REGISTRY_CREATION_FAILED", ((InstallerCodes.ClientCodes)createResult).ToString());
        }
    }
}
