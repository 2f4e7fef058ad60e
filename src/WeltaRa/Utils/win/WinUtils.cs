namespace WeltaRa.Utils.win
{
    public class WinUtils
    {
        /// <summary>
        /// Stands for the Internet Explorer windows, which the web documenter records.
        /// </summary>
        public static readonly WindowInfo IeWindowInfo = new WindowInfo { WindowProcessName = "iexplore", WindowProcessDescription = "Internet Explorer" };
    }
}
