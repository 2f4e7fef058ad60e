/*
 * Event data carrying one SapMessage, set once in the constructor and exposed only through a
 * read-only property.
 */
using System;
using WeltaRa.PlayerData;

namespace TelraVan
{
    public class SapMessageEventArgs : EventArgs
    {
        readonly SapMessage sapMessage;

        public SapMessage SapMessage
        {
            get { return sapMessage; }
        }

        public SapMessageEventArgs(SapMessage sapMessage)
        {
            this.sapMessage = sapMessage;
        }
    }
}
