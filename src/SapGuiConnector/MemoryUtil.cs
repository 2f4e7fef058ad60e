/*
 * Releases SAP GUI scripting COM objects and forces a garbage collection at a fixed interval of
 * calls. ReleaseChild counts its own calls and runs RunGC periodically. Direct calls to
 * ReleaseComponent are not counted. Errors are logged through NLog instead of being thrown.
 */
using Microsoft.VisualBasic;
using NLog;
using System;
using System.Runtime.InteropServices; 

namespace SapGuiConnector
{
    public class MemoryUtil
    { 
        private static Logger logger = LogManager.GetCurrentClassLogger(); 
        /// <summary>
        /// Counts ReleaseChild calls and is incremented in the finally block, so failed releases
        /// are counted too.
        /// </summary>
        private int releaseCounter;
        private const int GC_INTERVAL = 5;

        public MemoryUtil()
        {
            this.releaseCounter = 0; 
        }

        public void ReleaseChild(ref object child)
        {
            try
            {
                this.ReleaseComponent(ref child);
                // The check runs before the increment, so with an interval of 5 a collection runs
                // on the 6th, 11th, 16th call and so on, and the greater-than-zero test skips the
                // first call.
                if (this.releaseCounter > 0 & this.releaseCounter % GC_INTERVAL == 0)
                {
                    this.RunGC();
                }
            }
            catch (Exception ex)
            {
                logger.ErrorException("Error while releasign child component", ex);
            }
            finally
            {
                this.releaseCounter += 1;
            }

        }

        public void ReleaseComponent(ref object component)
        {
            try
            {
                if (component != null)
                {
                    Marshal.ReleaseComObject(component);
                    // Setting the caller's reference to null keeps that variable from releasing
                    // the same wrapper a second time.
                    component = null;
                }
            }
            catch (Exception ex)
            {
                logger.ErrorException("Error while releasing component", ex);
            }
        }

        public void RunGC()
        {
            if (logger.IsDebugEnabled)
            {
                logger.Debug("Before run GC");
            } 
            try
            {
                GC.Collect();
            }
            catch (Exception ex)
            {
                logger.ErrorException("Error while running Garbage-Collector", ex);
            }
            if (logger.IsDebugEnabled)
            {
                logger.Debug("After run GC");
            }
        }
    }
}
