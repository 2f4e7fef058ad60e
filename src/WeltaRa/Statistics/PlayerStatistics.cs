namespace WeltaRa.Statistics
{
    /// <summary>
    /// Facts about one player run: the SAP GUI and system, the recorder's reported settings and
    /// checks, and what the user did. Strings stay null until they are reported.
    /// </summary>
    public class PlayerStatistics
    {
        public PlayerStatistics()
        {
            RecorderPerformanceStatistics = new RecorderPerformanceStatistics();
        }

        public RecorderPerformanceStatistics RecorderPerformanceStatistics { get; private set; }

        public bool CancelPressed { get; set; }
        public bool StoppedAbnormally { get; set; }
        public bool ZoomMessageDisplayed { get; set; }
        public bool AutoIgnore { get; set; }

        public int SapGuiVersion { get; set; }
        public int SapGuiMinorVersion { get; set; }
        public int SapGuiPatchLevel { get; set; }
        public string SapSystemName { get; set; }
        public long SapResponseTimeMs { get; set; }

        public string DotNetFwVersion { get; set; }
        public string WindowsVersion { get; set; }

        // values reported by the ABAP recorder
        public string RecorderVersion { get; set; }
        public string RecorderMinimalVersion { get; set; }
        public string CodeSapVersion { get; set; }
        public string ServerSapVersion { get; set; }
        public string CurrentSystemSapAppl { get; set; }
        public string SapGuiUserScript { get; set; }
        public string SapGuiDisableRecord { get; set; }
        public string SapGuiSetReadonly { get; set; }
        public string TraceLogging { get; set; }
        public string AuthFailed1 { get; set; }
        public string AuthFailed2 { get; set; }
        public string AuthFailed3 { get; set; }
        public string AuthFailed7 { get; set; }
        public string AuthFailed8 { get; set; }
        public string AuthFailed9 { get; set; }
        public string AuthFailed10 { get; set; }
        public string AuthFailed11 { get; set; }
        public string ServerFileFailed1 { get; set; }
        public string ServerFileFailed2 { get; set; }
        public string ServerFileFailed3 { get; set; }
        public string ServerFileFailed4 { get; set; }
        public string ServerFileFailed5 { get; set; }
    }
}
