/*
 * Decides whether the machine can take the install before anything is written, returning the first
 * failing ErrorCodes value as an int. PerformPreInstallChecks runs the checks in a fixed order:
 * operating system, physical memory, .NET, disk space, registry write access, then temp folder
 * write access. It stops at the first failure. Most checks catch their own exceptions and treat a
 * check that cannot run as passed. When the disk check fails, it stores the shortfall in fields,
 * which WriteMemoryDetailsInRegistry then writes to the current user's base key.
 */
#region

using System;
using System.Globalization;
using System.IO;
using BrilaLix.hyperDroid.ClientCommon;
using Microsoft.Win32;

#endregion

namespace BrilaLix.ClientInstaller.PreInstallChecks
{
    public class PreInstallChecks
    {
        /// <summary>
        /// These are bytes per gigabyte (2^30) and per megabyte (2^20); every size below is
        /// computed and logged in these binary units.
        /// </summary>
        private const long GB_MULTIPLIER = 1073741824;
        private const long MB_MULTIPLIER = 1048576;
        /// <summary>
        /// Set only by CheckDiskSpace when a drive is short. Zero means that drive passed or was
        /// not reached, and WriteMemoryDetailsInRegistry then skips it.
        /// </summary>
        private int mSpaceRequiredInGbProgramData;
        private int mSpaceRequiredInMbProgramFiles;
        private readonly string mDataDir;
        private readonly string mInstallDir;
        private readonly bool mIsUpgrade;

        private string mDriveNameProgramData;
        private string mDriveNameProgramFiles;

        /// <summary>
        /// Internal result of CheckDotNetRequiredSetup, which PerformPreInstallChecks translates to
        /// ErrorCodes.
        /// </summary>
        private enum DotNetCheckResult
        {
            Success = 0,
            DotNet4NotSupported = 1,
            DotNet35NotSupported = 2
        }

        public PreInstallChecks(string installDir, string dataDir, bool isUpgradeScenario)
        {
            mInstallDir = installDir;
            mDataDir = dataDir;
            mIsUpgrade = isUpgradeScenario;
        }

        public int PerformPreInstallChecks()
        {
            // The parameterless form checks as a standalone install, which on a fresh install asks
            // for 2 GB of data space instead of 3 GB.
            return PerformPreInstallChecks(false);
        }

        public int PerformPreInstallChecks(bool isStartedByClient)
        {
            Logger.Info("Starting PreInstall Checks");

            string osName = "";
            string servicePack = "";
            string osArch = "";
            Logger.Info("Checking for Supported OS...");
            // If the OS details cannot be read, the three OS checks are skipped and the run
            // continues with the memory check.
            if (Utils.GetOSInfo(out osName, out servicePack, out osArch))
            {
                Logger.Info("OS info: Name: {0}, Service Pack: {1}, Arch: {2}", osName, servicePack, osArch);
                if (!WinXP64UnsupportedCheck(osName, servicePack, osArch))
                {
                    return (int)ErrorCodes.OS_NOT_SUPPORTED;
                }
                if (!WinXPSP3RequiredCheck(osName, servicePack, osArch))
                {
                    return (int)ErrorCodes.WINXP_SP2_NOT_SUPPORTED;
                }
                if (!WinVistaSP2Required(osName, servicePack, osArch))
                {
                    return (int)ErrorCodes.WINVISTA_SP1_NOT_SUPPORTED;
                }
            }
            else
            {
                Logger.Error("Could not check OS info, skipping OS checks");
            }
            if (!CheckPhyiscalMemory())
            {
                return (int)ErrorCodes.INSUFFICIENT_RAM;
            }
            // Called here with false, so the chain tested holds the 4.5, 4.0 and 3.5 checks, and a
            // failure maps to DOTNET_35_NOT_SUPPOTED.
            int ret = CheckDotNetRequiredSetup(false);
            if (ret != (int)DotNetCheckResult.Success)
            {
                switch (ret)
                {
                    case (int)DotNetCheckResult.DotNet4NotSupported:
                        return (int)ErrorCodes.DOTNET_40_NOT_SUPPOTED;
                    case (int)DotNetCheckResult.DotNet35NotSupported:
                        return (int)ErrorCodes.DOTNET_35_NOT_SUPPOTED;
                    default:
                        return (int)ErrorCodes.DOTNET_CHECK_FAILURE;
                }
            }
            if (!CheckDiskSpace(isStartedByClient))
            {
                // Only a disk failure records details, and they are written before the error is
                // returned so they remain available after the run.
                WriteMemoryDetailsInRegistry();
                return (int)ErrorCodes.INSUFFICIENT_DISK_SPACE;
            }
            if (!CheckRegEditPermission())
            {
                return (int)ErrorCodes.REGISTRY_EDIT_PERMISSION_NOT_GRANTED;
            }
            if (!CheckTempFolderPermission())
            {
                return (int)ErrorCodes.TEMP_FOLDER_PERMISSION_NOT_GRANTED;
            }
            return (int)ErrorCodes.SUCCESS;
        }

        /// <summary>
        /// Writes under HKEY_CURRENT_USER at Strings.RegistryBaseKey, creating the key if needed.
        /// CheckDiskSpace returns at its first short drive, so a single run sets at most one of the
        /// two pairs. The program-files size is stored in megabytes, for example 70.
        /// </summary>
        private void WriteMemoryDetailsInRegistry()
        {
            using (var subKey = Registry.CurrentUser.CreateSubKey(Strings.RegistryBaseKey))
            {
                if (mSpaceRequiredInGbProgramData != 0)
                {
                    subKey.SetValue("SpaceRequiredInGbPD", mSpaceRequiredInGbProgramData.ToString(CultureInfo.InvariantCulture));
                    subKey.SetValue("DriveNamePD", mDriveNameProgramData);
                }
                if (mSpaceRequiredInMbProgramFiles != 0)
                {
                    subKey.SetValue("SpaceRequiredInGbPF", mSpaceRequiredInMbProgramFiles.ToString(CultureInfo.InvariantCulture));
                    subKey.SetValue("DriveNamePF", mDriveNameProgramFiles);
                }
            }
        }

        private bool CheckTempFolderPermission()
        {
            Logger.Info("CheckTempFolderPermission start");
            string tempDir = Path.GetTempPath();
            string tempFileName = Strings.TempFileCheckName;
            string tempFile;
            // The seed packs the current day, hour, minute and second into digits. For example,
            // day 15 at 13:45:30 gives 15,000,000 + 13,000 + 4,500 + 30 = 15,017,530.
            DateTime now = DateTime.Now;
            ulong res = (ulong)now.Day * 1000000 + (ulong)now.Hour * 1000 + (ulong)now.Minute * 100 +
                        (ulong)now.Second;
            var mtrnd = new MersenneTwister(res);
            try
            {
                // Each retry appends another random suffix to the name built so far, so the name
                // keeps growing until no such file exists in the temp folder.
                do
                {
                    tempFileName = string.Format("{0}_{1}", tempFileName, Convert.ToString(mtrnd.extract_number()));
                    tempFile = Path.Combine(tempDir, tempFileName);
                } while (File.Exists(tempFile));
            }
            catch
            {
                // A failure while choosing a name counts as a pass, and the permission itself is
                // then not tested.
                return true;
            }
            try
            {
                // File.Create returns an open stream, which is closed here so the delete can
                // succeed. Only UnauthorizedAccessException fails the check; any other exception
                // propagates out of PerformPreInstallChecks.
                File.Create(tempFile).Close();
                File.Delete(tempFile);
            }
            catch (UnauthorizedAccessException ex)
            {
                Logger.Error("Failed in creating a file. Don't have access rights. Ex: {0}", ex.Message);
                Console.WriteLine(ex.ToString());

                return false;
            }
            return true;
        }

        private bool CheckRegEditPermission()
        {
            Logger.Info("Performing Registry Permissions check");
            try
            {
                // Creating a key under HKEY_LOCAL_MACHINE, or opening an existing one, requires
                // write rights there. Any exception, including denied access, fails the check.
                RegistryKey handle = Registry.LocalMachine.CreateSubKey(RegistryManager.Instance.BaseKeyPath);
                handle.Close();
            }
            catch (Exception ex)
            {
                Logger.Error("Error occurred. Err: {0}", ex.ToString());
                return false;
            }
            return true;
        }

        private bool WinXP64UnsupportedCheck(string osName, string servicePack, string osArch)
        {
            try
            {
                // The comparison ignores case and matches only a name equal to XP. Any exception
                // from the 64-bit test lets the check pass.
                if ((string.Compare(osName, "XP", true) == 0) && Utils.IsOs64Bit())
                {
                    Logger.Error("Failed WinXP64UnsupportedCheck");
                    return false;
                }
            }
            catch (Exception ex)
            {
                Logger.Error("Couldn't check WinXP 64 bit, ignoring: " + ex.ToString());
            }
            return true;
        }

        private bool WinXPSP3RequiredCheck(string osName, string servicePack, string osArch)
        {
            try
            {
                if (string.Compare(osName, "XP", true) == 0)
                {
                    // Convert.ToInt32 throws on text that is not a number, and the catch below
                    // turns that into a pass. For example, XP with service pack 2 fails, while
                    // service pack 3 passes.
                    int sp = Convert.ToInt32(servicePack);
                    if (sp < 3)
                    {
                        Logger.Error("Failed WinXPSP3RequiredCheck");
                        // winxp and service pack < 3 => not supported
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error("Failed to do WinXPSP3 check, ignoring. Err: " + ex.ToString());
            }
            return true;
        }

        private bool WinVistaSP2Required(string osName, string servicePack, string osArc)
        {
            try
            {
                if (string.Compare(osName, "VISTA", true) == 0)
                {
                    // Same rule as the XP check with a floor of 2, so Vista with service pack 1
                    // fails.
                    int sp = Convert.ToInt32(servicePack);
                    if (sp < 2)
                    {
                        Logger.Error("Failed WinVistaSP2Required");
                        // servicepack < 2 => not supported
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error("Failed to check vista sp2 required check, ignoing. Err: " + ex.ToString());
            }
            return true;
        }

        /// <summary>
        /// Counts the sizes of the Data and SDCard backup files in the temp folder, but only when
        /// both exist. The space is needed only when the temp folder and the data directory are on
        /// different roots. On the same root the log says a move is used, and 0 is returned. For
        /// example, 2 GB and 1 GB backups on another drive need 3 GB.
        /// </summary>
        private long SpaceRequiredForBackUpDataInTempIfPresent()
        {
            string tempDir = Path.GetTempPath();
            string dataVdiPath = Path.Combine(tempDir, "Data.vdi_backup");
            string sdcardVdiPath = Path.Combine(tempDir, "SDCard.vdi_backup");

            string tempDirRoot = Directory.GetDirectoryRoot(tempDir);
            string dataDirRoot = Directory.GetDirectoryRoot(mDataDir);

            long result = 0;

            if (File.Exists(dataVdiPath) && File.Exists(sdcardVdiPath))
            {
                var dataVdiFile = new FileInfo(dataVdiPath);
                result += dataVdiFile.Length;

                var sdcardVdiFile = new FileInfo(sdcardVdiPath);
                result += sdcardVdiFile.Length;
            }

            long spaceRequired = 0;

            if (!tempDirRoot.Equals(dataDirRoot, StringComparison.OrdinalIgnoreCase))
            {
                Logger.Info("The temp root dir {0} and dataDir root dir {1} are NOT same",
                    tempDirRoot, dataDirRoot);
                spaceRequired = result;
            }
            else
            {
                Logger.Info("The temp root dir {0} and dataDir root dir {1} are same will use move operation",
                    tempDirRoot, dataDirRoot);
            }
            return spaceRequired;
        }

        private bool CheckDiskSpace(bool isStartedByClient)
        {
            try
            {
                Logger.Info("Checking for disk space.");
                // Uses the data directory's drive. An exception anywhere in this method lets the
                // whole check pass.
                var dataDirDrive = new DriveInfo(mDataDir);
                long spaceAvailable = dataDirDrive.AvailableFreeSpace;

                long spaceRequired = 0;
                if (mIsUpgrade)
                {
                    // On upgrade, the requirement is the current size of every VM folder listed in
                    // the registry plus 5 GB for temp files. For example, VMs totalling 8 GB need
                    // 13 GB free.
                    foreach (string vmName in RegistryManager.Instance.VmList)
                    {
                        spaceRequired += Utils.GetDirectorySize(Path.Combine(mDataDir, vmName));
                    }
                    // 5 GB for temp files
                    spaceRequired += (5 * GB_MULTIPLIER);
                }
                else
                {
                    // A fresh install needs 3 GB when started by the client and 2 GB otherwise.
                    if (isStartedByClient)
                    {
                        // while installing engine from client, these much space required
                        spaceRequired = (3 * GB_MULTIPLIER);
                    }
                    else
                    {
                        spaceRequired = (2 * GB_MULTIPLIER);
                    }
                }

                Logger.Info("Space required: {0}MB, space available: {1}MB for DataDir: {2}",
                            (spaceRequired / MB_MULTIPLIER), (spaceAvailable / MB_MULTIPLIER), mDataDir);

                if (spaceAvailable < spaceRequired)
                {
                    Logger.Error("Space available is less, failing disk space check");
                    // The stored value is rounded up to whole gigabytes, so 13.2 GB required
                    // becomes 14.
                    mSpaceRequiredInGbProgramData = (int)Math.Ceiling(spaceRequired * 1.0 / GB_MULTIPLIER);
                    mDriveNameProgramData = dataDirDrive.Name;
                    return false;
                }

                // The install directory's drive is checked only after the data drive passes, with
                // a fixed 70 MB requirement. When both paths are on one drive, each check compares
                // against the same free space separately.
                var programFilesDrive = new DriveInfo(mInstallDir);
                spaceAvailable = programFilesDrive.AvailableFreeSpace;
                spaceRequired = (70 * MB_MULTIPLIER); //for installer files + vm info files

                Logger.Info("Space required: {0}MB, space available: {1}MB for InstallDir: {2}",
                            (spaceRequired / MB_MULTIPLIER), (spaceAvailable / MB_MULTIPLIER), mInstallDir);

                if (spaceAvailable < spaceRequired)
                {
                    Logger.Error("Space available is less, failing disk space check");
                    mSpaceRequiredInMbProgramFiles = (int)(spaceRequired / MB_MULTIPLIER);
                    mDriveNameProgramFiles = programFilesDrive.Name;
                    return false;
                }
            }
            catch (Exception ex)
            {
                Logger.Error("Failed to check disk space, ignoring. Err: " + ex.ToString());
            }
            return true;
        }

        private bool CheckPhyiscalMemory()
        {
            try
            {
                Logger.Info("Checking for physical memory");
                string memCommand = "Select TotalPhysicalMemory from Win32_ComputerSystem";
                // The query result is parsed as a long byte count; a query or parse error is
                // logged and the check passes. The requirement is 1 GB, so 1,073,741,823 bytes
                // fails.
                string osMemory = Profile.GetSysInfo(memCommand);
                long spaceAvailable = long.Parse(osMemory);

                long spaceRequired = GB_MULTIPLIER;
                Logger.Info("Available: {0}MB, Required: {1}MB", spaceAvailable / MB_MULTIPLIER, spaceRequired / MB_MULTIPLIER);
                if (spaceAvailable < spaceRequired)
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                Logger.Error("Failed to check physical memory, ignoring. Err: " + ex.Message);
            }
            return true;
        }

        private int CheckDotNetRequiredSetup(bool checkDotNet45)
        {
            Logger.Info("Checking for .NET support. checkDotNet45: " + checkDotNet45);

            // The NDP key is opened read-only and is null if it is absent; it is handed as is to
            // the check chain.
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP"))
            {
                var chainOfRes = new CheckDotnet45Full();

                // When 4.5 is required, only the 4.5 handler is used unless the OS is XP.
                // Otherwise the 4.0 and 3.5 handlers are linked after it.
                if ((!checkDotNet45) || Utils.IsOSWinXP())
                {
                    var checkFour = new CheckDotnet4Full();
                    chainOfRes.SetSuccessor(checkFour);

                    var checkThreeFive = new CheckDotnet35Full();
                    checkFour.SetSuccessor(checkThreeFive);
                }

                if (!chainOfRes.CheckDotnetSetup(key))
                {
                    // The failure code names .NET 4 only when 4.5 was required on a non-XP system;
                    // every other failure is reported as the 3.5 case.
                    if (checkDotNet45 && (!Utils.IsOSWinXP()))
                    {
                        return (int)DotNetCheckResult.DotNet4NotSupported;
                    }
                    else
                    {
                        return (int)DotNetCheckResult.DotNet35NotSupported;
                    }
                }
            }
            return (int)DotNetCheckResult.Success;
        }
    }
}
