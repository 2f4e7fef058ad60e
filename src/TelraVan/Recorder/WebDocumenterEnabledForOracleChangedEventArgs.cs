/*
 * Event arguments carrying one boolean, set at construction, for whether the web documenter is
 * enabled for Oracle.
 */
using System;

namespace TelraVan.Recorder
{
    public class WebDocumenterEnabledForOracleChangedEventArgs : EventArgs
    {
        public WebDocumenterEnabledForOracleChangedEventArgs(bool isWebDocumenterEnabledForOracle)
        {
            IsWebDocumenterEnabledForOracle = isWebDocumenterEnabledForOracle;
        }
        public bool IsWebDocumenterEnabledForOracle { get; set; }
    }
}
