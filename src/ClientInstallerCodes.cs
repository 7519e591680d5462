/*
 * Defines the client installer's own result codes as an enum nested in a class. The codes run from
 * 0 to 14 without gaps and are all non-negative. They are numbered independently of the negative
 * engine codes, and only SUCCESS shares a value with them.
 */
using BrilaLix.ClientInstaller.ClientCommon;

namespace BrilaLix.ClientInstaller
{
    class ClientInstallerCodes
    {
        internal enum InstallerCodes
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
            KEEP_CURRENT_VERSION = 14
        }
    }
}
