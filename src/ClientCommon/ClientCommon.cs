/*
 * Defines the numeric result codes for the engine installation step. Zero and two are non-failure
 * outcomes, and every failure has its own negative value from -1 to -44. A second enum repeats a
 * subset of those failures with identical names and numbers, so casting an int from one type to
 * the other keeps both the name and the meaning.
 */
namespace BrilaLix.ClientInstaller.ClientCommon
{
    /// <summary>
    /// Each member matches an EngineInstallerCodes member in both name and value; for example,
    /// BS_START_DRIVER_FAILED is -7 in both. A member added here must reuse the engine value, or a
    /// cast between the two enums lands on a different name.
    /// </summary>
    public enum RequireRestartInstallFailCodes
    {
        BS_REGISTRY_CREATION_FAILED = -3,
        BS_REGISTRY_SYMLINK_FAILED = -4,
        BS_INSTALL_DRIVER_FAILED = -6,
        BS_START_DRIVER_FAILED = -7,
        BS_INSTALL_ANDROID_SERVICE_FAILED = -8,
        BS_START_ANDROID_SERVICE_FAILED = -9,
        BS_INSTALL_LOGROTATOR_SERVICE_FAILED = -10,
        BS_START_LOGROTATOR_SERVICE_FAILED = -11,
        BS_RESERVE_HTTP_PORTS_FAILED = -14,
        BS_QUIT_EXE_FAILED_WHEN_UPGRADING = -19,
        BS_SERVICE_MARKED_FOR_DELETION = -30
    }

    /// <summary>
    /// Failures are all negative, and the other outcomes are zero or positive, so a less-than-zero
    /// test separates them. Renumbering a member changes the meaning of any int already stored or
    /// cast.
    /// </summary>
    public enum EngineInstallerCodes
    {
        SUCCESS = 0,
        LAUNCH_BRILALIX_ON_SUCCESSFUL_INSTALLATION = 2,
        PRE_INSTALL_CHECKS_FAILED = -1,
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
        BS_DISK_SPACE_FULL = -44
    }
}
