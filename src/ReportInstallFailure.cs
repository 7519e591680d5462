/*
 * Reports a failed install, with the collected logs, to the install statistics endpoint.
 * ReportFailure first builds a zip of the logs with CreateZip. It then assembles form fields from
 * GetUserData, the installer properties and the error code. It uploads the zip, or the plain
 * installer log when no zip exists. The static sInstallFailReasonExtraInfo is shared state that
 * can be set before the report to extend the failure reason, and upload errors are only logged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using BrilaLix.hyperDroid.ClientCommon.Http;
using BrilaLix.hyperDroid.ClientCommon;
using Microsoft.Win32;

namespace BrilaLix.ClientInstaller
{
    class ReportInstallFailure
    {
        /// <summary>
        /// When not empty, this is appended after the error code in failure_reason.
        /// </summary>
        internal static string sInstallFailReasonExtraInfo = string.Empty;

        public static void ReportFailure(String errorCode, ClientInstallerProperties installerProperties)
        {
            #region ZipCreation
            string zipPath = CreateZip();
            // Nothing is sent when neither the log nor the zip exists. CreateZip returns the
            // staging directory path when that directory cannot be made. File.Exists is false for
            // a directory, so the log is used instead.
            if (!File.Exists(App.sLogFilePath) && !File.Exists(zipPath))
            {
                return;
            }
            #endregion

            Dictionary<string, string> inputData = GetUserData();

            inputData.Add("install_status", "FAILED");

            //Conditions handled for new data switch
            // A null properties object leaves out the guid and install type fields entirely; only
            // the status and failure reason are sent.
            bool isNewData = installerProperties != null && !installerProperties.IsUpgrade;
            if (installerProperties != null)
            {
                inputData.Add("guid", installerProperties.Guid);
            }
            if (installerProperties != null)
            {
                inputData.Add("is_new_guid", installerProperties.IsNewGuid.ToString());
                inputData.Add("is_new_data", isNewData.ToString());

                if (!string.IsNullOrEmpty(App.sPreviousClientVersion))
                {
                    inputData.Add("upgrade_ver", App.sPreviousClientVersion);
                }

                string installtype = isNewData ? "INSTALL" : "UPGRADE";
                inputData.Add("install_type", installtype);
            }

            Logger.Info("the value of failure return code is {0}", errorCode);
            if (!string.IsNullOrEmpty(sInstallFailReasonExtraInfo))
            {
                // For example, error code X with extra info Y is sent as "X, Y".
                inputData.Add("failure_reason", string.Format("{0}, {1}", errorCode, sInstallFailReasonExtraInfo));
            }
            else
            {
                inputData.Add("failure_reason", errorCode);
            }
            try
            {
                string errors = "";
                string response = "";
                // The zip is preferred; the log file is sent as text/plain only when the zip is
                // missing.
                if (File.Exists(zipPath))
                {
                    response = Client.HTTPGaeFileUploader(GetInstallStatsUrl(), inputData, null, zipPath, "application/zip", false, errors);
                }
                else
                {
                    response = Client.HTTPGaeFileUploader(GetInstallStatsUrl(), inputData, null, App.sLogFilePath, "text/plain", false, errors);
                }
                Logger.Info("HTTPGaeFileUploader response: " + response);
            }
            catch (Exception ex)
            {
                Logger.Info("Exception when trying to report install failure");
                Logger.Info(ex.ToString());
            }
        }

        internal static Dictionary<string, string> GetUserData()
        {
            Dictionary<string, string> userData = new Dictionary<string, string>();
            string email = "";
            string regPath = @"Software\BrilaLix\Agent\Cloud";
            try
            {
                // A missing key or value leaves email empty and any registry error is swallowed,
                // so the email field is simply omitted.
                using (RegistryKey cloudKey = Registry.LocalMachine.OpenSubKey(regPath))
                {
                    if (cloudKey != null)
                        email = (string)cloudKey.GetValue("Email", "");
                }
            }
            catch
            {
            }

            if (email != "")
                userData.Add("email", email);

            // Ticks since the Unix epoch, divided by ticks per second, give whole seconds, which
            // are sent as user_time.
            long time = DateTime.UtcNow.Ticks - new DateTime(1970, 1, 1).Ticks;
            time /= TimeSpan.TicksPerSecond;
            userData.Add("user_time", time.ToString());

            return userData;
        }

        public static string GetInstallStatsUrl()
        {
            return string.Format("{0}/{1}", Strings.ChannelsUrl, Strings.BsInstallStatsUrl);
        }

        private static string CreateZip()
        {
            Logger.Info("Creating zip start");

            //Path
            string tempDir = Path.GetTempPath();
            // Files are staged in InstallFailData under the temp folder and zipped to
            // InstallFailData.zip beside it; the staging folder is deleted afterwards.
            string dirPath = Path.Combine(tempDir, "InstallFailData");
            string installerLogsDir = Path.Combine(dirPath, "Installer Logs");
            string installerLogsFile = Path.Combine(dirPath, "clientinstaller.log");
            string zipPath = Path.Combine(tempDir, "InstallFailData.zip");

            try
            {
                //Directory creation
                Logger.Info("Creating zip directory");
                if (!Directory.Exists(dirPath))
                {
                    //Create Directory if it doesn't exists
                    Directory.CreateDirectory(dirPath);
                }
            }
            catch (Exception ex)
            {
                Logger.Error("Failed to create zip directory at : " + dirPath + " ... Err : " + ex.ToString());
                // Returns the directory path rather than a zip path when the staging folder cannot
                // be created.
                return dirPath;
            }

            try
            {
                Logger.Info("Copying installer logs directory from LocalAppData BrilaLix folder");
                string localAppDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                string installerLogsSrcDir = Path.Combine(localAppDataFolder, "BrilaLix");
                if (Directory.Exists(installerLogsSrcDir))
                {
                    // Copies the whole BrilaLix folder under local application data into Installer
                    // Logs. A failure is logged, and zipping continues with whatever was copied.
                    Utils.CopyRecursive(installerLogsSrcDir, installerLogsDir, true);
                }
            }
            catch (Exception ex)
            {
                Logger.Info("Failed in copying installer logs directory... Err : " + ex.ToString());
            }

            //Copying client installer logs file
            try
            {
                Logger.Info("Copying installer log file");
                // File.Copy without overwrite throws if clientinstaller.log already exists; the
                // error is logged and zipping goes on.
                File.Copy(App.sLogFilePath, installerLogsFile);
            }
            catch (Exception ex)
            {
                Logger.Error("Failed to copy installer log file path... Err : " + ex.ToString());
            }

            string hdZip;
            string prevCurrentDir = Environment.CurrentDirectory;
            // The zip tool is run with relative names, so the working directory is switched to the
            // staging folder. The tool itself is looked up in the previous working directory.
            Environment.CurrentDirectory = dirPath;
            Logger.Info("current dir : " + Environment.CurrentDirectory);
            Logger.Info("zip file path : " + zipPath);
            try
            {
                hdZip = Path.Combine(prevCurrentDir, "HD-zip.exe");
                string tempZipFile = "archive.zip";
                if (File.Exists(tempZipFile))
                {
                    File.Delete(tempZipFile);
                }
                // The arguments name archive.zip in the staging folder as output, and any stale
                // archive.zip was deleted just before. The new archive is then moved over any
                // earlier zip at zipPath.
                RunCommand.RunCmd(hdZip, "-r archive.zip *", true);

                if (File.Exists(zipPath))
                {
                    File.Delete(zipPath);
                }
                File.Move("archive.zip", zipPath);
                File.SetAttributes(zipPath, FileAttributes.Normal);
            }
            catch (Exception ex)
            {
                Logger.Error("Failed to create zip... Err : " + ex.ToString());
            }
            finally
            {
                // The working directory is restored before the staging folder is deleted, because
                // Windows cannot remove a directory that is a process's current directory.
                Environment.CurrentDirectory = prevCurrentDir;
                //Clean-up
                try
                {
                    Directory.Delete(dirPath, true);
                }
                catch{}
            }
            Logger.Info("Creating zip end");

            // Returned even when zipping failed; ReportFailure checks File.Exists before using it.
            return zipPath;
        }

    }
}
