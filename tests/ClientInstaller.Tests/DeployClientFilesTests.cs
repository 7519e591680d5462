/*
 * Tests extracting client.zip under the setup folder and deploying its Client and CefData parts,
 * plus the Locales folder of the working directory, into the install folders. The upgrade test
 * checks that the old folders are kept with an ".old" suffix while the wallpaper is carried into
 * the new client. Extraction must run before deployment, and each step's failure code is returned
 * as is.
 */
using System.IO;
using BrilaLix.ClientInstaller;
using Xunit;

namespace ClientInstaller.Tests
{
    public class DeployClientFilesTests : InstallerTestBase
    {
        public DeployClientFilesTests()
        {
            // The zip holds the client files under Client/ and the CEF data under CefData/, the
            // layout that DeployFiles takes apart.
            CreateZip("client", @"Client/BrilaLix.exe", @"Client/Assets/logo.png", @"CefData/cef.dat");
            WriteFile(Path.Combine(mWorkDir, "Locales", "i18n.en-US.txt"), "OK_TEXT=OK");
        }

        /// <summary>
        /// As BwInstallProduct_DoWork: client.zip is extracted under the setup folder and deployed
        /// from there.
        /// </summary>
        private int ExtractAndDeploy()
        {
            DeployClientFiles deployClientFiles = new DeployClientFiles();
            int result = deployClientFiles.ExtractClientFiles(mProperties);
            // A failed extraction is returned at once, so DeployFiles never runs on a missing
            // folder.
            if (result != (int)InstallerCodes.ClientCodes.SUCCESS)
            {
                return result;
            }
            return deployClientFiles.DeployFiles(mProperties, Path.Combine(mProperties.BrilaLixSetupFolderPath, "Client"));
        }

        [Fact]
        public void FreshInstallDeploysClientLocalesAndCefData()
        {
            Assert.Equal(0, ExtractAndDeploy());

            Assert.True(File.Exists(Path.Combine(mProperties.ClientInstallDir, "BrilaLix.exe")));
            Assert.True(File.Exists(Path.Combine(mProperties.ClientInstallDir, "Locales", "i18n.en-US.txt")));
            Assert.True(File.Exists(Path.Combine(mProperties.CefDataDir, "cef.dat")));
        }

        [Fact]
        public void UpgradeKeepsTheOldClientAndCarriesTheWallpaperOver()
        {
            // The old install gets a wallpaper, a client file and a CEF file, so the test can tell
            // which files moved and which were kept.
            WriteFile(Path.Combine(mProperties.ClientInstallDir, "Assets", "backgroundImage"), "wallpaper");
            WriteFile(Path.Combine(mProperties.ClientInstallDir, "old.txt"), "old client");
            WriteFile(Path.Combine(mProperties.CefDataDir, "old.dat"), "old cef");
            mProperties.IsUpgrade = true;

            Assert.Equal(0, ExtractAndDeploy());

            // The old client folder is renamed with an ".old" suffix, not deleted, and its files
            // are gone from the new folder.
            Assert.True(File.Exists(Path.Combine(mProperties.ClientInstallDir + ".old", "old.txt")));
            Assert.False(File.Exists(Path.Combine(mProperties.ClientInstallDir, "old.txt")));
            // The wallpaper keeps its old content rather than being replaced from the package.
            Assert.Equal("wallpaper", File.ReadAllText(Path.Combine(mProperties.ClientInstallDir, "Assets", "backgroundImage")));
            Assert.True(File.Exists(Path.Combine(mProperties.CefDataDir + ".old", "old.dat")));
            Assert.True(File.Exists(Path.Combine(mProperties.CefDataDir, "cef.dat")));
        }

        [Fact]
        public void MissingPartsGiveTheirStepCodes()
        {
            // Removing client.zip makes extraction fail; it also lets CreateZip write a new
            // client.zip, since ZipFile.CreateFromDirectory throws when the target file exists.
            File.Delete(Path.Combine(mWorkDir, "client.zip"));

            Assert.Equal((int)InstallerCodes.ClientCodes.CLIENT_EXTRACT_FAILED, ExtractAndDeploy());

            // A package whose client.zip holds no Client folder has nothing to deploy.
            CreateZip("client", @"CefData/cef.dat");

            Assert.Equal((int)InstallerCodes.ClientCodes.DEPLOY_PF_FAILED, ExtractAndDeploy());
        }
    }
}
