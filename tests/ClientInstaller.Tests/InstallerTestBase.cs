using System;
using System.IO;
using System.IO.Compression;
using BrilaLix.ClientInstaller;
using BrilaLix.hyperDroid.ClientCommon;
using Microsoft.Win32;
using Xunit;

// The registry is one per machine under Mono, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ClientInstaller.Tests
{
    /// <summary>
    /// A temporary folder as the installer's working directory, properties filled as App fills
    /// them, and removal of the keys and folders the install steps make.
    /// </summary>
    public abstract class InstallerTestBase : IDisposable
    {
        protected const string NDP_KEY_PATH = @"SOFTWARE\Microsoft\NET Framework Setup\NDP";

        protected readonly string mWorkDir;
        protected readonly ClientInstallerProperties mProperties;
        private readonly string mPreviousDir;

        protected InstallerTestBase()
        {
            RemoveKeys();
            mWorkDir = Path.Combine(Path.GetTempPath(), "ClientInstallerTests_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(mWorkDir);
            mPreviousDir = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(mWorkDir);
            Logger.InitLogAtPath(Path.Combine(mWorkDir, "Logs", "ClientInstaller.log"), "ClientInstallerTests", false);

            // As App.OnStartup: the data root, and beside it the setup folder.
            string commonAppDataDir = Path.Combine(mWorkDir, "ProgramData", "BrilaLix");
            mProperties = new ClientInstallerProperties
            {
                CampaignMD5 = "ab12",
                Guid = Guid.NewGuid().ToString(),
                EngineInstallDir = Path.Combine(mWorkDir, "ProgramFiles", "BrilaLix"),
                CommonAppDataDir = commonAppDataDir,
                BrilaLixSetupFolderPath = Path.Combine(mWorkDir, "ProgramData", "BrilaLixSetup"),
                EngineDataDir = Path.Combine(commonAppDataDir, "Engine"),
                ClientInstallDir = Path.Combine(commonAppDataDir, "Client"),
                CefDataDir = Path.Combine(commonAppDataDir, "CefData")
            };
            // The keys an earlier test held open were removed; the program reopens them the same
            // way after the cleaner or the engine installer ran.
            RegistryManager.Instance.ReInit(null);
            ClientRegistryManager.Instance.ReInit();
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(mPreviousDir);
            RemoveKeys();
            Directory.Delete(mWorkDir, true);
        }

        private static void RemoveKeys()
        {
            Registry.LocalMachine.DeleteSubKeyTree(ClientStrings.BgpKeyPath, false);
            Registry.LocalMachine.DeleteSubKeyTree(ClientStrings.BgpKeyPath + ".old", false);
            Registry.LocalMachine.DeleteSubKeyTree(Strings.RegistryBaseKey, false);
            Registry.CurrentUser.DeleteSubKeyTree(Strings.RegistryBaseKey, false);
            Registry.LocalMachine.DeleteSubKeyTree(NDP_KEY_PATH, false);
        }

        /// <summary>
        /// Writes the files under name/ in the working directory and zips that folder's content
        /// as name.zip, as the package ships client.zip and engine.zip.
        /// </summary>
        protected void CreateZip(string name, params string[] relativePaths)
        {
            string stagingDir = Path.Combine(mWorkDir, "staging_" + name);
            foreach (string relativePath in relativePaths)
            {
                WriteFile(Path.Combine(stagingDir, relativePath), relativePath);
            }
            ZipFile.CreateFromDirectory(stagingDir, Path.Combine(mWorkDir, name + ".zip"));
            Directory.Delete(stagingDir, true);
        }

        protected static void WriteFile(string path, string content)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, content);
        }
    }
}
