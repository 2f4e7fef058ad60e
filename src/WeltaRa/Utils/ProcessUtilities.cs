using System;
using System.Diagnostics;
using System.IO;
using NLog;

namespace WeltaRa.Utils
{
    /// <summary>
    /// Ends processes the Player started or depends on.
    /// </summary>
    public static class ProcessUtilities
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Kills every process of that name (with or without ".exe") with its child processes
        /// (Windows taskkill /T; elsewhere the process alone).
        /// </summary>
        public static void KillProcessTree(string processName)
        {
            foreach (Process process in Process.GetProcessesByName(Path.GetFileNameWithoutExtension(processName)))
            {
                try
                {
                    if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                    {
                        using (Process taskkill = Process.Start(new ProcessStartInfo("taskkill", "/T /F /PID " + process.Id) { CreateNoWindow = true, UseShellExecute = false }))
                        {
                            taskkill.WaitForExit();
                        }
                    }
                    else
                    {
                        process.Kill();
                    }
                }
                catch (Exception e)
                {
                    logger.ErrorException("cannot kill process " + processName + " (" + process.Id + ")", e);
                }
            }
        }
    }
}
