using System;
using System.Diagnostics;
using System.Text;

namespace BrilaLix.hyperDroid.ClientCommon
{
    public class RunCommand
    {
        public class CmdRes
        {
            public int ExitCode;
            public string StdOut = "";
            public string StdErr = "";
        }

        /// <summary>
        /// Runs cmd in the current directory and waits for it, capturing its output. The caller may
        /// quote cmd for paths with spaces; the quotes are not part of the file name. A program
        /// that cannot start gives ExitCode -1 with the reason in StdErr.
        /// </summary>
        public static CmdRes RunCmd(string cmd, string args, bool isLogOutput)
        {
            CmdRes res = new CmdRes();
            StringBuilder stdOut = new StringBuilder();
            StringBuilder stdErr = new StringBuilder();
            try
            {
                using (Process process = new Process())
                {
                    process.StartInfo.FileName = cmd.Trim('"');
                    process.StartInfo.Arguments = args;
                    process.StartInfo.UseShellExecute = false;
                    process.StartInfo.CreateNoWindow = true;
                    process.StartInfo.RedirectStandardOutput = true;
                    process.StartInfo.RedirectStandardError = true;
                    process.OutputDataReceived += (sender, e) => { if (e.Data != null) stdOut.AppendLine(e.Data); };
                    process.ErrorDataReceived += (sender, e) => { if (e.Data != null) stdErr.AppendLine(e.Data); };
                    process.Start();
                    process.BeginOutputReadLine();
                    process.BeginErrorReadLine();
                    process.WaitForExit();
                    res.ExitCode = process.ExitCode;
                }
            }
            catch (Exception ex)
            {
                Logger.Error("Cannot run {0}: {1}", cmd, ex.ToString());
                res.ExitCode = -1;
                stdErr.AppendLine(ex.Message);
            }
            res.StdOut = stdOut.ToString();
            res.StdErr = stdErr.ToString();
            if (isLogOutput)
            {
                Logger.Info("{0} exited with {1}. Output: {2} Errors: {3}", cmd, res.ExitCode, res.StdOut, res.StdErr);
            }
            return res;
        }
    }
}
