/*
 * Checks the registry for installed .NET Framework versions as a chain: each checker tests one
 * version under the NDP key it is given and, if the check fails, hands the same key to its
 * successor. A chain returns true as soon as one link finds its version, and false only when a
 * failing link has no successor set. Links are wired with SetSuccessor before CheckDotnetSetup is
 * called on the first link.
 */
using System;
using Microsoft.Win32;

using BrilaLix.hyperDroid.ClientCommon;

namespace BrilaLix.ClientInstaller.PreInstallChecks
{
    public abstract class DotnetCheckerBase
    {
        /// <summary>
        /// Null until SetSuccessor is called; a null successor makes this link the end of the
        /// chain.
        /// </summary>
        protected DotnetCheckerBase mSuccessor;

        public abstract bool CheckDotnetSetup(RegistryKey dotnetNDPKey);

        /// <summary>
        /// Replaces any earlier successor; passing null ends the chain at this link.
        /// </summary>
        public void SetSuccessor(DotnetCheckerBase successor)
        {
            mSuccessor = successor;
        }
    }

    public class CheckDotnet35Full : DotnetCheckerBase
    {
        public override bool CheckDotnetSetup(RegistryKey dotnetNDPKey)
        {
            Logger.Info("Checking for dotnet 3.5 installation");
            //Open the subkey "v3.5" to check if dotnet 3.5 is installed
            RegistryKey dotNetOldSubKey = dotnetNDPKey.OpenSubKey("v3.5");
            if (dotNetOldSubKey == null)
            {
                Logger.Error("Machine does not have dot net 3.5 installed");
                return mSuccessor != null ? mSuccessor.CheckDotnetSetup(dotnetNDPKey) : false;
            }
            // A missing Install or SP value reads as 0 and fails the test below. Example:
            // Install=1 and SP=1 returns true; Install=1 and SP=0 goes to the successor.
            int install = (int)dotNetOldSubKey.GetValue("Install", 0);
            int sp = (int)dotNetOldSubKey.GetValue("SP", 0);
            // Both values are read before Close, so the subkey is released on both branches below.
            dotNetOldSubKey.Close();
            // check if the dot net install key value is set 1 and that the service pack is greater than 0
            if (install != 1 || sp == 0)
            {
                Logger.Error("Machine does not have dot net 3.5 installed or dot net 3.5 sp greater than 0");
                return mSuccessor != null ? mSuccessor.CheckDotnetSetup(dotnetNDPKey) : false;
            }
            Logger.Info("Machine has dot net 3.5 installed");
            return true;
        }
    }

    public class CheckDotnet45Full : DotnetCheckerBase
    {
        public override bool CheckDotnetSetup(RegistryKey dotnetNDPKey)
        {
            Logger.Info("Checking for dotnet 4.5 installation");
            RegistryKey dotNet45SubKey = dotnetNDPKey.OpenSubKey("v4\\Full");
            if (dotNet45SubKey == null)
            {
                Logger.Error("Machine does not have dot net 4.5 installed");
                return mSuccessor != null ? mSuccessor.CheckDotnetSetup(dotnetNDPKey) : false;
            }
            int install = (int)dotNet45SubKey.GetValue("Install", 0);
            string versionvalue = (string)dotNet45SubKey.GetValue("Version");
            dotNet45SubKey.Close();
            Version version = new Version(versionvalue);

            // check if the dot net install key value is set 1 and that the version is greater than 4.5
            if (install != 1 || version.Major < 4 || version.Minor < 5)
            {
                Logger.Error("Machine does not have dot net 4.5 installed");
                return mSuccessor != null ? mSuccessor.CheckDotnetSetup(dotnetNDPKey) : false;
            }
            Logger.Info("Machine has dot net 4.5 installed");
            return true;
        }
    }

    public class CheckDotnet4Full : DotnetCheckerBase
    {
        public override bool CheckDotnetSetup(RegistryKey dotnetNDPKey)
        {
            Logger.Info("Checking for dotnet 4 full installation");
            // Opens the same v4\Full subkey as the 4.5 check but tests only Install, so any
            // version under it passes once Install is 1.
            RegistryKey dotNet4SubKey = dotnetNDPKey.OpenSubKey("v4\\Full");
            if (dotNet4SubKey == null)
            {
                Logger.Error("Machine does not have dot net 4 full installed");
                return mSuccessor != null ? mSuccessor.CheckDotnetSetup(dotnetNDPKey) : false;
            }
            int install = (int)dotNet4SubKey.GetValue("Install");
            dotNet4SubKey.Close();
            // check if the dot net install key value is set 1
            if (install != 1)
            {
                Logger.Error("Machine does not have dot net 4 full installed");
                return mSuccessor != null ? mSuccessor.CheckDotnetSetup(dotnetNDPKey) : false;
            }
            Logger.Info("Machine has dot net 4 full is installed");
            return true;
        }
    }
}
