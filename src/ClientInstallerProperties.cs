/*
 * Holds the settings one client install run carries: install and data folders, campaign and cloud
 * values, the install GUID and channel, flags for the kind of run, and the engine installer's exit
 * code. Each property is a plain get/set over a private field with no checks, so whatever a caller
 * stores, null included, is exactly what later readers get. String fields start as empty strings,
 * the two cloud host fields start from the shared Strings constants, bools start false and the
 * exit code starts at 0.
 */
using System;

namespace BrilaLix.ClientInstaller
{
    public class ClientInstallerProperties
    {
        /// <summary>
        /// These flags have no initializer, so a new instance reads as a fresh, non-upgrade,
        /// non-silent run until a caller sets them.
        /// </summary>
        private bool mIsUpgrade;
        private bool mIsFullInstall;
        private bool mIsNewGuid;
        private bool mIsRunInstallerForOTAUpgrade;
        private bool mIsRunInSilentMode;
        private bool mIsUpgradeFromOldBs;
        /// <summary>
        /// Starts at 0, the value InstallerCodes.EngineCodes names SUCCESS, so reading it before
        /// the engine installer has reported a result looks like success.
        /// </summary>
        private int mEngineInstallerExitCode;

        public string EngineInstallDir
        {
            get
            {
                return mEngineInstallDir;
            }
            set
            {
                mEngineInstallDir = value;
            }
        }

        public string EngineDataDir
        {
            get
            {
                return mEngineDataDir;
            }
            set
            {
                mEngineDataDir = value;
            }
        }

        public string CampaignMD5
        {
            get
            {
                return mCampaignMD5;
            }
            set
            {
                mCampaignMD5 = value;
            }
        }

        public string UpdateInstance
        {
            get
            {
                return mUpdateInstance;
            }
            set
            {
                mUpdateInstance = value;
            }
        }

        public string CloudInstance
        {
            get
            {
                return mCloudInstance;
            }
            set
            {
                mCloudInstance = value;
            }
        }

        public string BrilaLixSetupFolderPath
        {
            get
            {
                return mBrilaLixSetupFolderPath;
            }
            set
            {
                mBrilaLixSetupFolderPath = value;
            }
        }

        /// <summary>
        /// Backed by mCommonAppData; the property and field names differ, so search for both when
        /// tracing where the value is read or written.
        /// </summary>
        public string CommonAppDataDir
        {
            get
            {
                return mCommonAppData;
            }
            set
            {
                mCommonAppData = value;
            }
        }

        public string CefDataDir
        {
            get
            {
                return mCefDataDir;
            }
            set
            {
                mCefDataDir = value;
            }
        }

		public bool IsUpgrade
		{
			get
			{
				return mIsUpgrade;
			}

			set
			{
				mIsUpgrade = value;
			}
		}

		public bool IsFullInstall
		{
			get
			{
				return mIsFullInstall;
			}

			set
			{
				mIsFullInstall = value;
			}
		}

		/// <summary>
		/// Kept as a string, not a System.Guid, so no format is checked when it is set; IsNewGuid
		/// is a separate flag and nothing here ties the two together.
		/// </summary>
		public string Guid
		{
			get
			{
				return mGuid;
			}

			set
			{
				mGuid = value;
			}
		}

        public string Channel
        {
            get
            {
                return mChannel;
            }

            set
            {
                mChannel = value;
            }
        }

        public bool IsNewGuid
        {
            get
            {
                return mIsNewGuid;
            }
            set
            {
                mIsNewGuid = value;
            }
        }
		
		public string CampaignJson
		{
			get
			{
				return mCampaignJson;
			}
			set
			{
				mCampaignJson = value;
			}
		}
		
		public bool IsRunInstallerForOTAUpgrade
		{
			get
			{
				return mIsRunInstallerForOTAUpgrade;
			}

			set
			{
				mIsRunInstallerForOTAUpgrade = value;
			}
		}
		
		public bool IsRunInSilentMode
		{
			get
			{
				return mIsRunInSilentMode;
			}

			set
			{
				mIsRunInSilentMode = value;
			}
		}

        public bool IsUpgradeFromOldBs
        {
            get
            {
                return mIsUpgradeFromOldBs;
            }
            
            set
            {
                mIsUpgradeFromOldBs = value;
            }
        }

        public string ClientInstallDir
        {
            get
            {
                return mClientInstallDir;
            }

            set
            {
                mClientInstallDir = value;
            }
        }

        public int EngineInstallerExitCode
        {
            get
            {
                return mEngineInstallerExitCode;
            }

            set
            {
                mEngineInstallerExitCode = value;
            }
        }

        public string OldBSVersion
        {
            get
            {
                return mOldBSVersion;
            }
            set
            {
                mOldBSVersion = value;
            }
        }

        public string CloudHost
        {
            get
            {
                return mCloudHost;
            }
            set
            {
                mCloudHost = value;
            }
        }

        /// <summary>
        /// A second host value kept apart from CloudHost; each has its own field and default, and
        /// setting one leaves the other unchanged.
        /// </summary>
        public string CloudHost2
        {
            get
            {
                return mCloudHost2;
            }
            set
            {
                mCloudHost2 = value;
            }
        }

		/// <summary>
		/// String fields start as empty strings, so a reader that never set one gets an empty
		/// string, not null; a setter can still store null.
		/// </summary>
		private string mEngineInstallDir = "";
		private string mEngineDataDir = "";
		private string mCampaignMD5 = "";
		private string mUpdateInstance = "";
		private string mCloudInstance = "";
        private string mBrilaLixSetupFolderPath = "";
        private string mCommonAppData = "";
        private string mCefDataDir = "";
        private string mGuid = "";
        private string mChannel = "";
		private string mCampaignJson = "";
        private string mClientInstallDir = "";
        private string mOldBSVersion = "";
        /// <summary>
        /// The cloud hosts default to the shared constants in hyperDroid.ClientCommon.Strings, so
        /// callers only need to set them to use a different host.
        /// </summary>
        private string mCloudHost = hyperDroid.ClientCommon.Strings.CloudHost;
        private string mCloudHost2 = hyperDroid.ClientCommon.Strings.CloudHost2;
	}
}
