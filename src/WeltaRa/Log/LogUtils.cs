/*
 * Edits NLog's global configuration at run time: adds asynchronous file targets, builds rules and
 * filters, and inserts or removes rules. The helpers that change the configuration read
 * LogManager.Configuration, edit it and assign it back, so a configuration must already exist.
 */
using NLog;
using NLog.Config;
using NLog.Filters;
using NLog.Targets;
using System.Collections.Generic;
using NLog.Targets.Wrappers;

namespace WeltaRa.Log
{
	class LogUtils
	{
		public static AsyncTargetWrapper addLoggerTarget(string sideLogName, string filePath, string layout)
		{
			FileTarget fileTarget = new FileTarget{
				FileName = filePath,
				Layout = layout,
				ArchiveEvery = FileArchivePeriod.Day,
				ArchiveNumbering = ArchiveNumberingMode.Sequence,
				MaxArchiveFiles = 10,
				KeepFileOpen = false,
				AutoFlush = true
			};

			// Buffers up to 10000 events; when the queue is full, new events are dropped rather
			// than blocking the logging thread.
			AsyncTargetWrapper asyncTargetWrapper = new AsyncTargetWrapper(fileTarget, 10000, AsyncTargetWrapperOverflowAction.Discard);

			LoggingConfiguration config = LogManager.Configuration;
			config.AddTarget(sideLogName, asyncTargetWrapper);

            LogManager.Configuration = config;
			return asyncTargetWrapper;
		}

		public static void activateRules(List<KeyValuePair<LoggingRule, bool>> loggingRules)
		{
			LoggingConfiguration config = LogManager.Configuration;

			if (loggingRules != null)
			{
                foreach (KeyValuePair<LoggingRule, bool> currentRuleAndDefferToFinalFlag in loggingRules)
				{
                    if (currentRuleAndDefferToFinalFlag.Value)
					{
						// A true flag puts the rule at index 0, so it is checked before existing
						// rules; several true entries end up in reverse list order.
						config.LoggingRules.Insert(0, currentRuleAndDefferToFinalFlag.Key );				
					}
					else
					{
						config.LoggingRules.Add(currentRuleAndDefferToFinalFlag.Key );						
					}
				}
			}
            
            LogManager.Configuration = config;
		}

		public static LoggingRule createRule(string loggerPattern, LogLevel logLevel, List<Filter> filters, bool final)
		{
			LoggingRule loggingRule = new LoggingRule(loggerPattern, logLevel, null);
			// The constructor adds the null target to Targets; removing it leaves a rule with no
			// targets for the caller to fill.
			loggingRule.Targets.Remove(null);
			loggingRule.Final = final;

			if (filters != null)
			{
				foreach(Filter filter in filters)
				{
					loggingRule.Filters.Add(filter);
				}
			}
			return loggingRule;
		}

		public static WhenNotEqualFilter createThreadIgnoreFilter(string threadName)
		{
			// Ignores every event whose thread name differs, case-sensitively, from threadName, so
			// only that thread's events pass the rule.
			return new WhenNotEqualFilter
                {
                    Layout = "${threadname}",
                    Action = FilterResult.Ignore,
                    IgnoreCase = false,
                    CompareTo = threadName
                };
		}

        public static ConditionBasedFilter createStackTraceIgnoreFilter(string ignoreStackOrigin, int stackLevel)
        {
			ConditionBasedFilter filter = new ConditionBasedFilter();
            // Events whose top stackLevel frames contain the fixed text are ignored.
            filter.Condition = "contains('${stacktrace:format=Flat:topFrames=" + stackLevel.ToString() + ":separator=|}','PlayerWebSiteFacade')" ;
            filter.Action = FilterResult.Ignore;
			return filter;
		}

		public static void removeLoggerRule(LoggingRule rule)
		{
			LoggingConfiguration config = LogManager.Configuration;
			config.LoggingRules.Remove(rule);
			LogManager.Configuration = config;
		}
	}
}
