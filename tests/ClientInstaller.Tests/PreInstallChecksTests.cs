/*
 * Tests the checks run before installing: the .NET version found in the registry and the free disk
 * space for an upgrade. RunChecks builds the checks from the properties as the installer does.
 * RegisterDotNet writes the framework keys, which RemoveKeys deletes before each test, so each
 * test sees only what it registers.
 */
using System.IO;
using BrilaLix.ClientInstaller;
using BrilaLix.hyperDroid.ClientCommon;
using Microsoft.Win32;
using Xunit;
using Checks = BrilaLix.ClientInstaller.PreInstallChecks.PreInstallChecks;

namespace ClientInstaller.Tests
{
    public class PreInstallChecksTests : InstallerTestBase
    {
        /// <summary>
        /// The checks are built from the engine folders and IsUpgrade, so a test must set IsUpgrade
        /// before calling this.
        /// </summary>
        private int RunChecks()
        {
            // As BwInstallProduct_DoWork runs them.
            Checks checks = new Checks(mProperties.EngineInstallDir, mProperties.EngineDataDir, mProperties.IsUpgrade);
            return checks.PerformPreInstallChecks(true);
        }

        /// <summary>
        /// Marks one framework version as installed: an Install value of 1 as a DWORD, plus one
        /// version or service-pack value.
        /// </summary>
        private static void RegisterDotNet(string subKey, string name, object value)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(NDP_KEY_PATH + "\\" + subKey))
            {
                key.SetValue("Install", 1, RegistryValueKind.DWord);
                key.SetValue(name, value);
            }
        }

        [Fact]
        public void PassWithDotNet4Registered()
        {
            // Only .NET 4 Full is registered, and the test expects it alone to pass the checks.
            RegisterDotNet(@"v4\Full", "Version", "4.8.03761");

            Assert.Equal((int)ErrorCodes.SUCCESS, RunChecks());
        }

        [Fact]
        public void WithoutDotNet4Or35Sp1TheResultIsTheDotNet35Code()
        {
            // .NET 3.5 with SP 0 means no service pack; with no v4 key either, neither of the
            // accepted frameworks is present.
            RegisterDotNet("v3.5", "SP", 0);

            int result = RunChecks();

            Assert.Equal((int)ErrorCodes.DOTNET_35_NOT_SUPPOTED, result);
            // The same number is both the engine's ErrorCodes value and the client's
            // DOT_NET_35_FULL_NOT_INSTALLED.
            Assert.Equal(InstallerCodes.ClientCodes.DOT_NET_35_FULL_NOT_INSTALLED, (InstallerCodes.ClientCodes)result);
        }

        [Fact]
        public void TooLittleDiskSpaceReachesTheDiskSpaceErrorWithItsFigures()
        {
            RegisterDotNet(@"v4\Full", "Version", "4.8.03761");
            mProperties.IsUpgrade = true;
            // An upgrade needs room for a copy of each VM; a sparse file makes the VM larger than
            // any free space here without using it.
            string dataDisk = Path.Combine(mProperties.EngineDataDir, "Android", "Data.vdi");
            Directory.CreateDirectory(Path.GetDirectoryName(dataDisk));
            using (FileStream stream = File.Create(dataDisk))
            {
                // 8L << 40 bytes is 8 TiB, which is 8 × 1024 = 8192 GiB.
                stream.SetLength(8L << 40);
            }

            int result = RunChecks();

            Assert.Equal((int)ErrorCodes.INSUFFICIENT_DISK_SPACE, result);
            // The error dialog's case for it, which reads back the figures written here.
            Assert.Equal(InstallerCodes.ClientCodes.INSUFFICIENT_DISK_SIZE_PRE_INSTALL, (InstallerCodes.ClientCodes)result);
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey("Software\\BrilaLix"))
            {
                // The required space written for the dialog is the 8192 GiB VM plus 5, so 8197.
                Assert.Equal((8 * 1024 + 5).ToString(), key.GetValue("SpaceRequiredInGbPD"));
                Assert.False(string.IsNullOrEmpty((string)key.GetValue("DriveNamePD")));
            }
        }
    }
}
