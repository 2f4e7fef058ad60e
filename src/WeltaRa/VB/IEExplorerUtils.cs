using System.IO;
using SHDocVw;

namespace WeltaRa.VB
{
    /// <summary>
    /// Opens, navigates and closes Internet Explorer windows through its COM browser object
    /// (SHDocVw).
    /// </summary>
    public class IEExplorerUtils
    {
        public static void OpenExplorer(string url, int width, int height)
        {
            var explorer = new InternetExplorer();
            explorer.Width = width;
            explorer.Height = height;
            explorer.Navigate(url);
            explorer.Visible = true;
        }

        public static void OpenDefaultSizeExplorer(string url)
        {
            var explorer = new InternetExplorer();
            explorer.Navigate(url);
            explorer.Visible = true;
        }

        public static void NavigateExplorer(ref InternetExplorer explorer, string url)
        {
            explorer.Navigate(url);
        }

        /// <summary>
        /// Closes every Internet Explorer window whose address contains pageId and returns how many
        /// were closed.
        /// </summary>
        public static int CloseExplorer(string pageId)
        {
            int count = 0;
            foreach (InternetExplorer explorer in new ShellWindows())
            {
                if (Path.GetFileNameWithoutExtension(explorer.FullName).ToLower() == "iexplore"
                    && explorer.LocationURL != null && explorer.LocationURL.Contains(pageId))
                {
                    explorer.Quit();
                    count++;
                }
            }
            return count;
        }
    }
}
