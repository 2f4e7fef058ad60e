using System;
using System.IO;
using NLog;
using WeltaRa.Config;

namespace Cyvovel.Player.SapGui
{
    /// <summary>
    /// Reads the log that the ABAP recorder (ZP_RECORD) writes for the run
    /// (PlayerDirectories.AbapRecorderLogFilePath): whether the end mode ($CYVOVEL_END$) started,
    /// and whether the recording moved to another work process.
    /// </summary>
    public class AbapRecorderLogUtils
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private static readonly AbapRecorderLogUtils instance = new AbapRecorderLogUtils();

        /// <summary>
        /// A log line naming a change of work process holds this text (case-insensitive).
        /// </summary>
        private const string WORK_PROCESS_CHANGED = "work process changed";

        public static AbapRecorderLogUtils getInstance()
        {
            return instance;
        }

        /// <summary>
        /// True once the log shows that ZP_RECORD ran with P_TCODE=$CYVOVEL_END$.
        /// </summary>
        public bool ZPEndModeStarted { get; private set; }

        /// <summary>
        /// True once the log shows that the recording moved to another work process.
        /// </summary>
        public bool IsWpChanged { get; private set; }

        /// <summary>
        /// Reads the log again; a missing or unreadable log leaves both flags false.
        /// </summary>
        public void parseAbapLog()
        {
            ZPEndModeStarted = false;
            IsWpChanged = false;
            string logFilePath = PlayerDirectories.getInstance().AbapRecorderLogFilePath;
            try
            {
                if (!File.Exists(logFilePath))
                {
                    return;
                }
                foreach (string line in File.ReadAllLines(logFilePath))
                {
                    ZPEndModeStarted |= line.Contains(SapConsts.END_RECORD_TCODE);
                    IsWpChanged |= line.IndexOf(WORK_PROCESS_CHANGED, StringComparison.OrdinalIgnoreCase) >= 0;
                }
            }
            catch (Exception e)
            {
                logger.ErrorException("error while reading the ABAP recorder log " + logFilePath, e);
            }
        }
    }
}
