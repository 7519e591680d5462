using System;
using System.IO;
using BrilaLix.hyperDroid.ClientCommon;

namespace BrilaLix.ClientInstaller.Common
{
    class CleanUpFiles
    {
        /// <summary>
        /// Removes the setup folder, where client.zip and engine.zip were extracted. Folders that
        /// came extracted beside the installer are not the setup's and stay.
        /// </summary>
        public void CleanUpInstallerFilesAndFolder(ClientInstallerProperties clientInstallerProperties)
        {
            string setupFolder = clientInstallerProperties.BrilaLixSetupFolderPath;
            try
            {
                if (Directory.Exists(setupFolder))
                {
                    Directory.Delete(setupFolder, true);
                }
            }
            catch (Exception ex)
            {
                Logger.Error("Failed to clean up {0}: {1}", setupFolder, ex.ToString());
            }
        }
    }
}
