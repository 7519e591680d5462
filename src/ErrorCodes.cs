namespace BrilaLix.ClientInstaller
{
    /// <summary>
    /// Results of the install steps that the rollbacks compare against. Each value is tied to the
    /// code it is reported as: the client registry steps to their ClientCodes, the first steps
    /// that touch the client and CEF folders to theirs, so a rollback undoes a part once the
    /// failing step's code reaches that part's threshold; the pre-install results to the engine
    /// codes, since they are reported and shown as engine codes.
    /// </summary>
    internal enum ErrorCodes
    {
        SUCCESS = InstallerCodes.ClientCodes.SUCCESS,
        REGISTRY_BACKUP_FAILED = InstallerCodes.ClientCodes.CLIENT_REGISTRY_BACKUP_FAILED,
        REGISTRY_CREATE_FAILED = InstallerCodes.ClientCodes.CLIENT_REGISTRY_CREATION_FAILED,
        CLIENT_INSTALLATION_FAILED = InstallerCodes.ClientCodes.CLIENT_BACKUP_FAILED,
        CEF_INSTALLATION_FAILED = InstallerCodes.ClientCodes.CEFDATA_BACKUP_FAILED,
        OS_NOT_SUPPORTED = InstallerCodes.EngineCodes.WINXP64_UNSUPPORTED,
        WINXP_SP2_NOT_SUPPORTED = InstallerCodes.EngineCodes.WINXPSP3_REQUIRED,
        WINVISTA_SP1_NOT_SUPPORTED = InstallerCodes.EngineCodes.WINVISTASP2_REQUIRED,
        INSUFFICIENT_RAM = InstallerCodes.EngineCodes.INSUFFICIENT_PHYSICALMEMORY,
        REGISTRY_EDIT_PERMISSION_NOT_GRANTED = InstallerCodes.EngineCodes.REGISTRY_EDITING_DISABLED,
        DOTNET_35_NOT_SUPPOTED = InstallerCodes.EngineCodes.DOTNET35_FULLREQUIRED,
        DOTNET_40_NOT_SUPPOTED = InstallerCodes.EngineCodes.DOTNET45_REQUIRED,
        TEMP_FOLDER_PERMISSION_NOT_GRANTED = InstallerCodes.EngineCodes.TEMP_FOLDER_PERMISSION,
        INSUFFICIENT_DISK_SPACE = InstallerCodes.EngineCodes.INSUFFICIENT_DISKSPACE,
        DOTNET_CHECK_FAILURE = InstallerCodes.EngineCodes.OTHER_EXCEPTION
    }
}
