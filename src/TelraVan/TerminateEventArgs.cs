/*
 * Event data carrying the reason text for a termination, stored once by the constructor and
 * readable only through TerminateReason.
 */
using System;

namespace TelraVan
{
    public class TerminateEventArgs : EventArgs
    {
        readonly string terminateReason;

        public string TerminateReason
        {
            get { return terminateReason; }
        }

        public TerminateEventArgs(string terminateReason)
        {
            this.terminateReason = terminateReason;
        }

    }
}
