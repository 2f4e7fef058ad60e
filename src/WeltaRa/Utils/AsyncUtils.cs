using System;
using System.Collections.Generic;
using NLog;

namespace WeltaRa.Utils
{
    /// <summary>
    /// Waiting for asynchronous calls (IAsyncResult) to finish.
    /// </summary>
    public static class AsyncUtils
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Blocks until every call has completed; the description names the callers in the log.
        /// </summary>
        public static void waitAsyncMethodsToComplete(List<IAsyncResult> asyncResults, string description)
        {
            logger.Info("waiting for " + asyncResults.Count + " asynchronous calls to complete: " + description);
            foreach (IAsyncResult asyncResult in asyncResults)
            {
                if (!asyncResult.IsCompleted)
                {
                    asyncResult.AsyncWaitHandle.WaitOne();
                }
            }
            logger.Info("asynchronous calls completed: " + description);
        }
    }
}
