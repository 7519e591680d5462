// Stand-in for HD-DeployTool_N_bgp.exe, the engine's own installer, which cannot be had here. It
// does the part the client installer relies on: creates the install and data folders and
// registers them with the engine's version under HKLM Software\BrilaLix. No engine is installed.
using System;
using System.IO;
using System.Reflection;
using Microsoft.Win32;

namespace BrilaLix.DeployTool
{
    static class Program
    {
        // The engine installer's exit codes (InstallerCodes.EngineCodes).
        private const int SUCCESS = 0;
        private const int PRE_INSTALL_CHECKS_FAILED = -1;
        private const int BS_COPYBRILALIXFOLDERS_FAILED = -2;
        private const int BS_REGISTRY_CREATION_FAILED = -3;

        /// <summary>
        /// Arguments: "&lt;installDir&gt;" "&lt;dataDir&gt;" -s -c.
        /// </summary>
        static int Main(string[] args)
        {
            if (args.Length != 4 || args[2] != "-s" || args[3] != "-c")
            {
                Console.Error.WriteLine("Usage: HD-DeployTool_N_bgp.exe \"<installDir>\" \"<dataDir>\" -s -c");
                return PRE_INSTALL_CHECKS_FAILED;
            }
            string installDir = args[0];
            string dataDir = args[1];
            try
            {
                Directory.CreateDirectory(installDir);
                Directory.CreateDirectory(dataDir);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("Cannot create the engine folders: " + ex.Message);
                return BS_COPYBRILALIXFOLDERS_FAILED;
            }
            try
            {
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"Software\BrilaLix"))
                {
                    key.SetValue("InstallDir", installDir);
                    key.SetValue("DataDir", dataDir);
                    key.SetValue("Version", Assembly.GetExecutingAssembly().GetName().Version.ToString());
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("Cannot write the engine registry: " + ex.Message);
                return BS_REGISTRY_CREATION_FAILED;
            }
            Console.WriteLine("Engine registered in " + installDir);
            return SUCCESS;
        }
    }
}
