using WeltaRa.Data.Enums;

namespace WeltaRa.Statistics
{
    /// <summary>
    /// What happened to one test step during playback; durations are in milliseconds.
    /// </summary>
    public class TestStepStatistics
    {
        public bool IsStepExecuted { get; set; }
        public bool IsAutoRunMode { get; set; }
        public bool IsManChanged { get; set; }
        public bool IsManRunOperation { get; set; }
        public bool IsOutOfSync { get; set; }
        public OutOfSynchType OutOfSynchType { get; set; }
        public int NumOfFields { get; set; }
        public int NumOfUnfilledFields { get; set; }
        public int NumOfIgnoredFields { get; set; }
        public bool AutoIgnoredFields { get; set; }
        public bool WrongCorrelationValueExist { get; set; }
        public long SapDuration { get; set; }
        public long CyvovelDuration { get; set; }
        public long TotalStepDuration { get; set; }
    }
}
