/*
 * Builds the application's NLog setup from scratch: one daily-archived file for every logger and a
 * second file for PlayerLogic loggers, both at Debug level. A single eagerly created instance is
 * reached through getInstance. configPlayerLog asks PlayerDirectories for the file paths before
 * building targets, and assigning the finished configuration replaces whatever was there before.
 */
using NLog;
using NLog.Config;
using NLog.Targets;
using NLog.Targets.Wrappers;
using WeltaRa.Config;

namespace WeltaRa.Log
{
	public class LoggerMgr
	{
		/// <summary>
		/// Each line holds a sequence counter, timestamp, level, thread id and name, logger and
		/// message, then the exception type, message, stack trace and Data, following up to 3 inner
		/// exceptions.
		/// </summary>
		private static string LOG_LAYOUT = "${counter} ${longdate} ${level} ${threadid} ${threadname} ${logger} ${message} | ${exception:format=type,message,stacktrace:separator=\n,Data:maxInnerExceptionLevel=3:innerFormat=shortType,message,stacktrace,Data:separator=\n}";
        
		public static string MAIN_THREAD_NAME = "MainThread";
		/// <summary>
		/// Both are true, matching the flags that make LogUtils.activateRules insert at the front
		/// and createRule stop further rule matching.
		/// </summary>
		public static bool APPEND_TO_BEGINNING = true;
		public static bool FINAL = true;
	
		private static readonly LoggerMgr instance = new LoggerMgr();
		
        public static LoggerMgr getInstance()
		{
			return instance;
		}

		private FileTarget createFileTarget(string targetName, string filePath) 
		{
			FileTarget fileTarget = new FileTarget();
			fileTarget.Name = targetName;
			fileTarget.FileName = filePath;
			fileTarget.Layout = LOG_LAYOUT;
			fileTarget.ArchiveEvery = FileArchivePeriod.Day;
			fileTarget.ArchiveNumbering = ArchiveNumberingMode.Sequence;
			// Keeps at most ten archives, numbered in sequence and rolled once a day.
			fileTarget.MaxArchiveFiles = 10;		
			fileTarget.AutoFlush = true;	
			fileTarget.KeepFileOpen = false;
			fileTarget.CreateDirs = true;
    		return fileTarget;
		}
        
		public void configPlayerLog()
		{
            PlayerDirectories.getInstance().initPlayerLogFile();
            string defaultLogFile = PlayerDirectories.getInstance().LogFilePath;
            string playerLogicLogFile = PlayerDirectories.getInstance().PlayerLogicLogFilePath;
            LoggingConfiguration config = new LoggingConfiguration();
			// Default
			createDefaultLog(defaultLogFile, config);
			// PlayerLogic
			createPlayerLogicLog(playerLogicLogFile, config);
			// Configuration
			LogManager.Configuration = config;
        }

        private void createPlayerLogicLog(string playerLogicLogFile, LoggingConfiguration config)
		{
			FileTarget playerLogicLogTarget = createFileTarget("playerLogicLog", playerLogicLogFile);
			AsyncTargetWrapper playerLogicLogAsyncTargetWrapper = new AsyncTargetWrapper(playerLogicLogTarget, 10000, AsyncTargetWrapperOverflowAction.Discard);
			config.AddTarget(playerLogicLogTarget.Name, playerLogicLogAsyncTargetWrapper);
			// The default "*" rule is not final, so PlayerLogic.* events are written to both the
			// default file and the PlayerLogic file.
			LoggingRule playerLogicLogRule = new LoggingRule("PlayerLogic.*", LogLevel.Debug, playerLogicLogTarget);
			config.LoggingRules.Add(playerLogicLogRule);
		}

		private void createDefaultLog(string defaultLogFile, LoggingConfiguration config)
		{
			FileTarget defaultLogTarget = createFileTarget("defaultLog", defaultLogFile);
			AsyncTargetWrapper defaultLogAsyncTargetWrapper = new AsyncTargetWrapper(defaultLogTarget, 10000, AsyncTargetWrapperOverflowAction.Discard);
			config.AddTarget(defaultLogTarget.Name, defaultLogAsyncTargetWrapper);
            LoggingRule defaultRule = new LoggingRule("*", LogLevel.Debug, defaultLogTarget);
			config.LoggingRules.Add(defaultRule);
		}

		public void turnOnDebugLevel()
		{
			// Enables Debug on every rule in the current configuration, including rules added
			// later through LogUtils.
			foreach (LoggingRule rule in LogManager.Configuration.LoggingRules )
			{
				rule.EnableLoggingForLevel(LogLevel.Debug);
			}
		}

		private LoggerMgr()
		{	
		}
	}
}
