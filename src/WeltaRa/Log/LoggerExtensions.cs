using System;
using NLog;

namespace WeltaRa.Log
{
    /// <summary>
    /// NLog calls that tag the message with its context, e.g. "[Player] started".
    /// </summary>
    public static class LoggerExtensions
    {
        private static string Format(LogCyvovelContext context, string message)
        {
            return "[" + context + "] " + message;
        }

        public static void Debug(this Logger logger, LogCyvovelContext context, string message)
        {
            logger.Debug(Format(context, message));
        }

        public static void Info(this Logger logger, LogCyvovelContext context, string message)
        {
            logger.Info(Format(context, message));
        }

        public static void Warn(this Logger logger, LogCyvovelContext context, string message)
        {
            logger.Warn(Format(context, message));
        }

        public static void Warn(this Logger logger, Exception exception, LogCyvovelContext context, string message)
        {
            logger.Warn(exception, Format(context, message));
        }

        public static void Error(this Logger logger, LogCyvovelContext context, string message)
        {
            logger.Error(Format(context, message));
        }

        public static void Error(this Logger logger, Exception exception, LogCyvovelContext context, string message)
        {
            logger.Error(exception, Format(context, message));
        }

        public static void Fatal(this Logger logger, Exception exception, LogCyvovelContext context, string message)
        {
            logger.Fatal(exception, Format(context, message));
        }
    }
}
