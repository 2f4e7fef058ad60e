namespace WeltaRa.Statistics
{
    /// <summary>
    /// Holds the statistics of the current player run; they are uploaded to the site at the end of
    /// the run.
    /// </summary>
    public class StatisticsMgr
    {
        private static readonly StatisticsMgr instance = new StatisticsMgr();

        public static StatisticsMgr getInstance()
        {
            return instance;
        }

        private StatisticsMgr()
        {
            Stats = new PlayerStatistics();
        }

        public PlayerStatistics Stats { get; private set; }
    }
}
