namespace BrilaLix.hyperDroid.ClientCommon
{
    /// <summary>
    /// Names shared with the engine: its registry key, the cloud hosts and the version of this
    /// client.
    /// </summary>
    public static class Strings
    {
        /// <summary>
        /// The engine key under HKLM (InstallDir, DataDir, Version, Host, Host2, Config\VmList) and
        /// under HKCU (Host overrides, pre-install disk figures).
        /// </summary>
        public const string RegistryBaseKey = @"Software\BrilaLix";
        public const string CurrentVersion = "4.1.14.1460";
        public const string CloudHost = "https://cloud.vendor.example";
        public const string CloudHost2 = "https://cloud2.vendor.example";
        public const string ChannelsUrl = "https://channels.vendor.example";
        public const string BsInstallStatsUrl = "bs3/stats/bs_install_stats";
        public const string SupportEmail = "support@vendor.example";
        public const string TempFileCheckName = "BrilaLixTempFileCheck";

        public const string OEM = "bgp";

        /// <summary>
        /// Suffix of the engine key of an OEM build, e.g. "_bcgp_tw"; this build's OEM uses the
        /// plain key.
        /// </summary>
        public static string GetOemTag()
        {
            return OEM == "bgp" ? "" : "_" + OEM;
        }
    }

    public static class ClientStrings
    {
        public const string BgpKeyPath = @"Software\BrilaLixGP";
        public const string BgpClientInstallerName = "BrilaLixGPClientInstallerLock";
        public const string EmulatorInstallUri = "/bs3/stats/emulator_install_stats";
        public const string EngineInstallUri = "/bs3/stats/engine_install_stats";
    }
}
