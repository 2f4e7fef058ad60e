using System;
using System.Deployment.Application;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Win32;
using NLog;
using EvleVio.Localization;
using CyvovelPlayer.Wpf.Events;

namespace Cyvovel.Player.Infrastructure
{
    /// <summary>
    /// What the start needs to know about the process: its arguments, version and kind of
    /// installation, and whether another Player runs.
    /// </summary>
    public static class StartupUtil
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private const string UninstallRegistryKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
        private const string DotNetFrameworkRegistryKey = @"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full";

        /// <summary>
        /// Arguments handed over in place of the command line (program at [0]) by code that runs
        /// the start inside its own process (the tests); null reads the command line.
        /// </summary>
        public static string[] Arguments { get; set; }

        /// <summary>
        /// The command line with the program at args[0]; null when no argument follows it.
        /// </summary>
        public static string[] GetArguments()
        {
            string[] args = Arguments ?? Environment.GetCommandLineArgs();
            return args.Length > 1 ? args : null;
        }

        /// <summary>
        /// A launch through a file associated with the Player gives the file as the only argument:
        /// its lines are then the arguments (one a line, empty lines skipped). Returns false only
        /// when that file cannot be read; any other argument line is left as it is.
        /// </summary>
        public static bool TryReadArgsFromLaunchFile(ref string[] args)
        {
            if (args.Length != 2 || !File.Exists(args[1]))
            {
                return true;
            }
            try
            {
                string[] fileArgs = File.ReadAllLines(args[1]).Select(line => line.Trim()).Where(line => line.Length > 0).ToArray();
                Logger.Info("program arguments read from launch file " + args[1]);
                args = new[] { args[0] }.Concat(fileArgs).ToArray();
                return true;
            }
            catch (Exception e)
            {
                Logger.ErrorException("cannot read launch file " + args[1], e);
                return false;
            }
        }

        /// <summary>
        /// The ClickOnce version when deployed so, else the version of the program.
        /// </summary>
        public static string GetVersion()
        {
            if (IsNetworkDeployed())
            {
                return ClickonceVersion();
            }
            return Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

        /// <summary>
        /// The version the installer registered for the application of that name, else GetVersion().
        /// </summary>
        public static string GetVersion(string applicationName)
        {
            using (RegistryKey uninstallKey = Registry.LocalMachine.OpenSubKey(UninstallRegistryKey))
            {
                if (uninstallKey != null)
                {
                    foreach (string subKeyName in uninstallKey.GetSubKeyNames())
                    {
                        using (RegistryKey appKey = uninstallKey.OpenSubKey(subKeyName))
                        {
                            if (appKey != null && applicationName.Equals(appKey.GetValue("DisplayName") as string)
                                && appKey.GetValue("DisplayVersion") != null)
                            {
                                return appKey.GetValue("DisplayVersion").ToString();
                            }
                        }
                    }
                }
            }
            return GetVersion();
        }

        /// <summary>
        /// Writes the machine, user, operating system and runtime the Player runs on to the log.
        /// </summary>
        public static void PrintHostDetailsToLog()
        {
            Logger.Info("Host: machine=" + Environment.MachineName + ", user=" + Environment.UserName
                + ", os=" + Environment.OSVersion + (Environment.Is64BitOperatingSystem ? " (64 bit)" : " (32 bit)")
                + ", process=" + (Environment.Is64BitProcess ? "64 bit" : "32 bit")
                + ", clr=" + Environment.Version + ", culture=" + global::System.Globalization.CultureInfo.CurrentCulture.Name);
        }

        public static bool IsClickonceOfflineLaunch()
        {
            return IsNetworkDeployed();
        }

        /// <summary>
        /// Whether the Player runs as a ClickOnce deployment. Mono's System.Deployment has no
        /// ApplicationDeployment: there the type does not load, and the Player is no ClickOnce
        /// deployment.
        /// </summary>
        private static bool IsNetworkDeployed()
        {
            try
            {
                return IsNetworkDeployedOnFramework();
            }
            catch (TypeLoadException)
            {
                return false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IsNetworkDeployedOnFramework()
        {
            return ApplicationDeployment.IsNetworkDeployed;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string ClickonceVersion()
        {
            return ApplicationDeployment.CurrentDeployment.CurrentVersion.ToString();
        }

        /// <summary>
        /// An installed (MSI) Player runs from the program files folder.
        /// </summary>
        public static bool IsNormalOfflineLaunch()
        {
            string exeDir = AppDomain.CurrentDomain.BaseDirectory;
            return !IsNetworkDeployed() &&
                   new[] { Environment.SpecialFolder.ProgramFiles, Environment.SpecialFolder.ProgramFilesX86 }
                       .Select(Environment.GetFolderPath)
                       .Any(dir => !string.IsNullOrEmpty(dir) && exeDir.StartsWith(dir, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// True when no other process of this program runs.
        /// </summary>
        public static bool IsProcessRunningAlone()
        {
            return !IsApplicationAlreadyRunningBasicCheck(false).IsRunning;
        }

        /// <summary>
        /// Looks for another process of this program; with sameSessionOnly, only in this Windows
        /// session.
        /// </summary>
        public static ApplicationRunningResult IsApplicationAlreadyRunningBasicCheck(bool sameSessionOnly)
        {
            Process current = Process.GetCurrentProcess();
            // The program's name, not the process's: under Mono every program's process is "mono".
            string programName = Assembly.GetEntryAssembly() != null ? Assembly.GetEntryAssembly().GetName().Name : current.ProcessName;
            Process other = Process.GetProcessesByName(programName)
                .FirstOrDefault(p => p.Id != current.Id && (!sameSessionOnly || p.SessionId == current.SessionId));
            return new ApplicationRunningResult { IsRunning = other != null, RunningProcess = other };
        }

        /// <summary>
        /// Tells the user that another Player runs.
        /// </summary>
        public static void ShowApplicationAlreadyRunningMessage(string message, string title, ApplicationRunningResult result)
        {
            Logger.Info("MessageBox: " + message + " (process " + result.RunningProcess.Id + ")");
            Messenger.Default.Send(new OpenCyvovelMessageBoxEvent(MessageBoxResult.None, title, message, CyvovelStrings.Close));
        }

        /// <summary>
        /// The check of IsApplicationAlreadyRunningBasicCheck, telling the user when another Player
        /// runs.
        /// </summary>
        public static bool IsApplicationAlreadyRunning(bool sameSessionOnly, string message, string title)
        {
            ApplicationRunningResult result = IsApplicationAlreadyRunningBasicCheck(sameSessionOnly);
            if (result.IsRunning)
            {
                ShowApplicationAlreadyRunningMessage(message, title, result);
            }
            return result.IsRunning;
        }

        /// <summary>
        /// Reads the installed .NET Framework 4 version from the registry (the runtime's own
        /// version when the key is missing) and compares its major.minor with the minimal one.
        /// </summary>
        public static bool IsDotNetFwVersionSupported(out string dotNetFwVersion, double minimalVersion)
        {
            dotNetFwVersion = null;
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(DotNetFrameworkRegistryKey))
            {
                if (key != null && key.GetValue("Version") != null)
                {
                    dotNetFwVersion = key.GetValue("Version").ToString();
                }
            }
            if (dotNetFwVersion == null)
            {
                dotNetFwVersion = Environment.Version.ToString();
            }
            Version version = new Version(dotNetFwVersion);
            return version.Major + version.Minor / 10.0 >= minimalVersion;
        }
    }

    /// <summary>
    /// Outcome of IsApplicationAlreadyRunningBasicCheck.
    /// </summary>
    public class ApplicationRunningResult
    {
        public bool IsRunning { get; set; }
        public Process RunningProcess { get; set; }
    }
}
