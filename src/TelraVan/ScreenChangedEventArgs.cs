/*
 * Event data carrying a screen description string, fixed at construction and exposed read-only;
 * null is kept as given.
 */
using System;

namespace TelraVan
{
    public class ScreenChangedEventArgs : EventArgs
    {
        readonly string screenDesc;

        public string ScreenDesc
        {
            get { return screenDesc; }
        }

        public ScreenChangedEventArgs(string screenDesc)
        {
            this.screenDesc = screenDesc;
        }

    }
}
