namespace BrilaLix.ClientInstaller.RollBack
{
    /// <summary>
    /// Undoes the install steps that ran before a failure. result is the failing step's code;
    /// the return is RollBack.Success or a non-zero value when a part could not be undone.
    /// </summary>
    interface IClientRollBack
    {
        int HandleRollBack(int result, ClientInstallerProperties clientInstallerProperties);
    }

    enum RollBack
    {
        Success
    }
}
