namespace BrilaLix.hyperDroid.ClientCommon
{
    /// <summary>
    /// Folder names of this build: the engine goes under Program Files\InstallDirFolder, the data
    /// under ProgramData\DataDirFolder.
    /// </summary>
    public class InstallSettings
    {
        public static InstallSettings Instance { get; private set; }

        public string InstallDirFolder { get; private set; }
        public string DataDirFolder { get; private set; }

        public static void Init()
        {
            Instance = new InstallSettings
            {
                InstallDirFolder = "BrilaLix",
                DataDirFolder = "BrilaLix"
            };
        }
    }
}
