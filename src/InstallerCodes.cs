/*
 * Defines the numeric result codes the installer passes around: client step results, engine
 * installer exit codes, and the engine failures grouped as needing a restart. EngineCodes is the
 * base set, and the other two enums take many members straight from it, so a value of one type can
 * be cast to another and compared directly. Changing an EngineCodes value changes every member
 * aliased to it as well.
 */
namespace BrilaLix.ClientInstaller
{
    /// <summary>
    /// Has no access modifier, so it is internal and its nested enums, public or not, can only be
    /// used inside this assembly.
    /// </summary>
    class InstallerCodes
    {
        /// <summary>
        /// Client setup results. 0 is success, and each client step failure has its own positive
        /// number from 1 to 19. The negative members name engine and pre-install failures: the
        /// error dialog receives the engine installer's exit code, and pre-install results are
        /// engine codes, so each takes the value of the EngineCodes member whose message it shows.
        /// </summary>
        internal enum ClientCodes
        {
            SUCCESS = 0,
            PRE_INSTALL_CHECK_FAILED = 1,
            CLIENT_REGISTRY_BACKUP_FAILED = 2,
            CLIENT_REGISTRY_CREATION_FAILED = 3,
            CLIENT_EXTRACT_FAILED = 4,
            CLIENT_BACKUP_FAILED = 5,
            DEPLOY_PF_FAILED = 6,
            CEFDATA_BACKUP_FAILED = 7,
            DEPLOY_CEFDATA_FAILED = 8,
            ENGINE_EXTRACT_FAILED = 9,
            ENGINE_INSTALL_FAILED = 10,
            APPLICATION_THREAD_EXCEPTION_FAILED = 11,
            UNHANDLED_EXCEPTION_FAILED = 12,
            UPGRADE_NOT_SUPPORTED = 13,
            KEEP_CURRENT_VERSION = 14,
            CLIENT_INSTALLER_PROCESS_ALREADY_RUNNING = 15,
            OTHER_BRILALIX_OEM_INSTALLED = 16,
            VERSION_DOWNGRADE = 17,
            MINIMUM_REQUIREMENT_NOT_MET = 18,
            CANCEL_BTN_WHILE_UPGRADE = 19,
            /// <summary>
            /// Example: DRIVER_INSTALLATION_FAILED takes -6 from BS_INSTALL_DRIVER_FAILED; because
            /// the aliases are negative they can never equal the client step codes 0 to 19.
            /// </summary>
            DRIVER_INSTALLATION_FAILED = EngineCodes.BS_INSTALL_DRIVER_FAILED,
            DRIVER_MODIFICATION_FAILED = EngineCodes.BS_START_DRIVER_FAILED,
            SERVICE_INSTALLATION_FAILED = EngineCodes.BS_INSTALL_ANDROID_SERVICE_FAILED,
            SERVICE_CREATION_FAILED = EngineCodes.BS_START_ANDROID_SERVICE_FAILED,
            DATA_BACKUP_FAILED = EngineCodes.BS_CREATE_DATADIR_BACKUP_FAILED,
            FOLDER_BACKUP_FAILED = EngineCodes.BS_CREATE_INSTALLDIR_BACKUP_FAILED,
            INSUFFICIENT_DISK_SIZE = EngineCodes.BS_DISK_SPACE_FULL,
            /// <summary>
            /// The two disk-space members carry different numbers, -44 for INSUFFICIENT_DISK_SIZE
            /// and -56 here, so a comparison against one does not match the other.
            /// </summary>
            INSUFFICIENT_DISK_SIZE_PRE_INSTALL = EngineCodes.INSUFFICIENT_DISKSPACE,
            OS_SERVICEPACK_NOT_SUPPORTED = EngineCodes.WINXP64_UNSUPPORTED,
            OS_VERSION_XPSP3_NOT_SUPPORTED = EngineCodes.WINXPSP3_REQUIRED,
            OS_VERSION_VISTASP2_NOT_SUPPORTED = EngineCodes.WINVISTASP2_REQUIRED,
            INSUFFICIENT_PHYSICAL_MEMORY_SIZE = EngineCodes.INSUFFICIENT_PHYSICALMEMORY,
            // Its message is the DirectX one, as DX_UNSUPPORTED says.
            DOT_NET_4_NOT_INSTALLED = EngineCodes.DX_UNSUPPORTED,
            REGISTRY_PERMISSION_ISSUE = EngineCodes.REGISTRY_EDITING_DISABLED,
            DOT_NET_35_FULL_NOT_INSTALLED = EngineCodes.DOTNET35_FULLREQUIRED,
            DOT_NET_45_NOT_INSTALLED = EngineCodes.DOTNET45_REQUIRED,
            TEMP_FOLDER_ACCESS_DENIED = EngineCodes.TEMP_FOLDER_PERMISSION,
            DX_CERT_ISSUE = EngineCodes.DX_UNSUPPORTED_BUT_ANOMALY_IN_VID_CONTROLLER
        }

        /// <summary>
        /// Exit codes of the engine installer: every failure is negative, and 0 and 2 are the only
        /// non-negative members, so a test of code &lt; 0 separates failures from both non-failure
        /// results.
        /// </summary>
        public enum EngineCodes
        {
            SUCCESS = 0,
            /// <summary>
            /// The only positive member; it differs from SUCCESS in value, so a check for 0 alone
            /// does not match it.
            /// </summary>
            LAUNCH_BRILALIX_ON_SUCCESSFUL_INSTALLATION = 2,
            BS_COPYBRILALIXFOLDERS_FAILED = -2,
            BS_REGISTRY_CREATION_FAILED = -3,
            BS_REGISTRY_SYMLINK_FAILED = -4,
            BS_INPUTMAPPER_EXTRACTION_FAILED = -5,
            BS_INSTALL_DRIVER_FAILED = -6,
            BS_START_DRIVER_FAILED = -7,
            BS_INSTALL_ANDROID_SERVICE_FAILED = -8,
            BS_START_ANDROID_SERVICE_FAILED = -9,
            BS_INSTALL_LOGROTATOR_SERVICE_FAILED = -10,
            BS_START_LOGROTATOR_SERVICE_FAILED = -11,
            BS_INSTALL_UPDATER_SERVICE_FAILED = -12,
            BS_START_UPDATER_SERVICE_FAILED = -13,
            BS_RESERVE_HTTP_PORTS_FAILED = -14,
            BS_GAMEMANAGER_REGISTRY_CREATION_FAILED = -15,
            BS_GAMEMANAGER_DATA_COPY_FAILED = -16,
            BS_VERSION_DOWNGRADE = -17,
            BS_UPGRADE_FROM_GINGERBREAD_NOT_SUPPORTED = -18,
            BS_QUIT_EXE_FAILED_WHEN_UPGRADING = -19,
            BS_UNINSTALL_PREVIOUS_VERSION_FAILED = -20,
            BS_CREATE_CONTROL_PANEL_REGISTRY_FAILED = -21,
            BS_USER_FORM_CLOSE = -22,
            BS_UNHANDLED_THREAD_EXCEPTION = -23,
            BS_UNHANDLED_APPLICATION_EXCEPTION = -24,
            BS_CREATE_REGISTRY_BACKUP_FAILED = -25,
            BS_CREATE_INSTALLDIR_BACKUP_FAILED = -26,
            BS_CREATE_DATADIR_BACKUP_FAILED = -27,
            BS_CREATE_GAMEMANAGERDIR_BACKUP_FAILED = -28,
            BS_RESTORE_DATA_FAILED = -29,
            BS_SERVICE_MARKED_FOR_DELETION = -30,
            BS_INSUFFICIENT_PRIVILEGES = -31,
            BS_PLUS_FILE_MOVE_FAILED = -32,
            BS_START_ANDROID_PLUS_SERVICE_FAILED = -33,
            BS_CANT_USE_RECOVER_AND_PARTIAL = -34,
            BS_PARTIAL_UPGRADE_NO_ANDROID_FILES = -35,
            BS_ANDROID_VM_CLONE_FAILED = -36,
            BS_FAILED_TO_COPY_BSTKGLOBAL = -37,
            BS_DUMMY_ROLL_BACK = -38,
            BS_FAILED_IN_CLEANUP_WHILE_UPGRADE = -39,
            PROCESS_ALREADY_RUNNING = -40,
            BS_FAILED_TO_CREATE_BSTKGLOBAL = -41,
            BS_FAILED_TO_CREATE_VMCONFIG = -42,
            BS_PLUS_DRIVER_DOESNT_EXIST = -43,
            BS_DISK_SPACE_FULL = -44,
            BS_FORCED_ROLLBACK = -45,
            /// <summary>
            /// Values run -46, -47, -48 and then -50; -49 has no member, so casting -49 to this
            /// enum gives an unnamed value.
            /// </summary>
            WINXP64_UNSUPPORTED = -46,
            WINXPSP3_REQUIRED = -47,
            WINVISTASP2_REQUIRED = -48,
            INSUFFICIENT_PHYSICALMEMORY = -50,
            DX_UNSUPPORTED = -51,
            REGISTRY_EDITING_DISABLED = -52,
            DOTNET35_FULLREQUIRED = -53,
            DOTNET45_REQUIRED = -54,
            TEMP_FOLDER_PERMISSION = -55,
            INSUFFICIENT_DISKSPACE = -56,
            OTHER_EXCEPTION = -57,
            DX_UNSUPPORTED_BUT_ANOMALY_IN_VID_CONTROLLER = -58,
            RESTART_REQUIRED = -59,
            APPS_SVC_NOT_RUNNING = -60,
            INSTANCE_CREATION_FAILED = -61,
        }

        /// <summary>
        /// Eleven engine failures, each copying its EngineCodes value, so an engine exit code can
        /// be checked for membership with Enum.IsDefined on this type; for example -7 is a member
        /// and -44 is not.
        /// </summary>
        public enum RequireRestartInstallFailCodes
        {
            /// <summary>
            /// A new restart case is added by copying the EngineCodes member by name and value; an
            /// engine code left out of this list is simply not in the set.
            /// </summary>
            BS_REGISTRY_CREATION_FAILED = EngineCodes.BS_REGISTRY_CREATION_FAILED,
            BS_REGISTRY_SYMLINK_FAILED = EngineCodes.BS_REGISTRY_SYMLINK_FAILED,
            BS_INSTALL_DRIVER_FAILED = EngineCodes.BS_INSTALL_DRIVER_FAILED,
            BS_START_DRIVER_FAILED = EngineCodes.BS_START_DRIVER_FAILED,
            BS_INSTALL_ANDROID_SERVICE_FAILED = EngineCodes.BS_INSTALL_ANDROID_SERVICE_FAILED,
            BS_START_ANDROID_SERVICE_FAILED = EngineCodes.BS_START_ANDROID_SERVICE_FAILED,
            BS_INSTALL_LOGROTATOR_SERVICE_FAILED = EngineCodes.BS_INSTALL_LOGROTATOR_SERVICE_FAILED,
            BS_START_LOGROTATOR_SERVICE_FAILED = EngineCodes.BS_START_LOGROTATOR_SERVICE_FAILED,
            BS_RESERVE_HTTP_PORTS_FAILED = EngineCodes.BS_RESERVE_HTTP_PORTS_FAILED,
            BS_QUIT_EXE_FAILED_WHEN_UPGRADING = EngineCodes.BS_QUIT_EXE_FAILED_WHEN_UPGRADING,
            BS_SERVICE_MARKED_FOR_DELETION = EngineCodes.BS_SERVICE_MARKED_FOR_DELETION,
        }
    }
}
