/*
 * Tests what runs before the install starts: command-line options, the downgrade check, detecting
 * a full package, reusing the stored guid, loading localized texts and the log's formatting. Each
 * test runs in the temporary working directory of InstallerTestBase, so file lookups relative to
 * it, such as Engine and Locales, see only what the test creates.
 */
using System.Globalization;
using System.IO;
using System.Threading;
using BrilaLix.ClientInstaller.Common;
using BrilaLix.hyperDroid.ClientCommon;
using Microsoft.Win32;
using Xunit;

namespace ClientInstaller.Tests
{
    /// <summary>
    /// What App and MainWindow decide before the install starts.
    /// </summary>
    public class StartupTests : InstallerTestBase
    {
        /// <summary>
        /// The fields of App.Opt.
        /// </summary>
        private class Opt : GetOpt
        {
            /// <summary>
            /// GetOpt matches options to these field names; a bool needs no value and a string
            /// takes the next argument.
            /// </summary>
            public bool s = false;
            public string pf = "";
            public string pd = "";
        }

        [Fact]
        public void OptionsAreReadByFieldNameAndOtherArgumentsLeftAlone()
        {
            Opt opt = new Opt();

            // "-u" matches no field and "/in:..." is not in dash form, so both are skipped and do
            // not shift "-pf" or "-s".
            opt.Parse(new string[] { "-u", "-pf", "D:\\Programs", "/in:C:\\d\\native_ab12.exe", "-s" });

            Assert.True(opt.s);
            Assert.Equal("D:\\Programs", opt.pf);
            // pd keeps its default because no "-pd" was given.
            Assert.Equal("", opt.pd);
        }

        /// <summary>
        /// No stored version is not a downgrade, an older one is not either, and installing over
        /// the same version counts as one.
        /// </summary>
        [Theory]
        [InlineData(null, false)]
        [InlineData("4.0.9.1000", false)]
        [InlineData(Strings.CurrentVersion, true)]
        public void InstalledClientOfThisVersionOrNewerIsADowngrade(string installedVersion, bool isDowngrade)
        {
            // The null row writes nothing, leaving the client key without a version.
            if (installedVersion != null)
            {
                ClientRegistryManager.Instance.ClientVersion = installedVersion;
            }

            Assert.Equal(isDowngrade, ClientEngineInstallUtils.IsVersionDowngrade());
        }

        [Fact]
        public void PackageIsFullWhenItHoldsTheEngine()
        {
            // The working directory starts with no Engine folder, so the package counts as
            // client-only.
            Assert.False(ClientEngineInstallUtils.IsFullInstaller());

            Directory.CreateDirectory(Path.Combine(mWorkDir, "Engine"));

            Assert.True(ClientEngineInstallUtils.IsFullInstaller());
        }

        [Fact]
        public void StoredGuidIsReusedAlsoAfterTheClientKeyIsGone()
        {
            string firstGuid, guid;
            bool useExisting;
            // On the first call no guid is stored, so a new one comes back and useExisting is
            // false.
            UUID.GetGuidAndMakeBackup(out firstGuid, out useExisting);
            Assert.False(useExisting);
            // Storing the guid in the client key is what lets the second call find it.
            ClientRegistryManager.Instance.UserGuid = firstGuid;

            UUID.GetGuidAndMakeBackup(out guid, out useExisting);

            Assert.True(useExisting);
            Assert.Equal(firstGuid, guid);

            Registry.LocalMachine.DeleteSubKeyTree(ClientStrings.BgpKeyPath);

            // Even with the client key deleted, the first guid still comes back, so it is also
            // kept outside that key.
            UUID.GetGuidAndMakeBackup(out guid, out useExisting);

            Assert.True(useExisting);
            Assert.Equal(firstGuid, guid);
        }

        [Fact]
        public void TextsComeFromTheCultureThenEnglishThenTheKey()
        {
            string localesDir = Path.Combine(mWorkDir, "Locales");
            // Lines starting with '#' are skipped and each line splits at its first '=', so TITLE
            // reads "a=b".
            WriteFile(Path.Combine(localesDir, "i18n.en-US.txt"), "# texts\nOK_TEXT=OK\nCANCEL_TEXT=Cancel\nTITLE=a=b");
            WriteFile(Path.Combine(localesDir, "i18n.de-DE.txt"), "OK_TEXT=Gut");
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // The culture matters only while InitLocalization runs, since the texts are chosen
            // then; it is restored afterwards so other tests keep their own culture.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                LocaleStrings.InitLocalization(localesDir);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }

            Assert.Equal("Gut", LocaleStrings.GetLocalizedString("OK_TEXT"));
            // German has no CANCEL_TEXT, so it falls back to the English file.
            Assert.Equal("Cancel", LocaleStrings.GetLocalizedString("CANCEL_TEXT"));
            Assert.Equal("a=b", LocaleStrings.GetLocalizedString("TITLE"));
            // With false as the second argument, an unknown key comes back unchanged.
            Assert.Equal("NO_SUCH_TEXT", LocaleStrings.GetLocalizedString("NO_SUCH_TEXT", false));
        }

        [Fact]
        public void LogKeepsMessagesWithBracesAndFormatsOnlyWithArguments()
        {
            string logFile = Path.Combine(mWorkDir, "log", "installer.log");
            // The log is opened at a new path so that this test reads only its own lines.
            Logger.InitLogAtPath(logFile, "ClientInstallerTests", false);

            // With no arguments the message is written as is; passing it through string.Format
            // would throw on its braces.
            Logger.Info("the json response is {\"campaign_name\":\"x\"}");
            // With arguments, the placeholders are filled in: {0} becomes deploy and {1} becomes
            // 6.
            Logger.Error("step {0} failed with {1}", "deploy", 6);

            string log = File.ReadAllText(logFile);
            Assert.Contains("INFO: the json response is {\"campaign_name\":\"x\"}", log);
            Assert.Contains("ERROR: step deploy failed with 6", log);
        }
    }
}
