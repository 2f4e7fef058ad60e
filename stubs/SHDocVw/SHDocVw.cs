// Stand-in for SHDocVw (Microsoft Internet Controls), the COM library of Internet Explorer's
// browser object and of the shell's list of open browser windows. Plain stand-in: only the members
// the player calls; a browser object holds the values set on it and starts no browser.
using System.Collections;
using System.Collections.Generic;

namespace SHDocVw
{
    public interface IWebBrowser2
    {
        object Document { get; }
        string LocationURL { get; }
        string FullName { get; }
        int Width { get; set; }
        int Height { get; set; }
        bool Visible { get; set; }
        void Navigate(string URL);
        void Quit();
    }

    /// <summary>
    /// One Internet Explorer window. While it is open it is listed by ShellWindows.
    /// </summary>
    public class InternetExplorer : IWebBrowser2
    {
        internal static readonly List<InternetExplorer> OpenWindows = new List<InternetExplorer>();

        public InternetExplorer()
        {
            FullName = "iexplore.exe";
            lock (OpenWindows)
            {
                OpenWindows.Add(this);
            }
        }

        public object Document { get; private set; }
        public string LocationURL { get; private set; }
        public string FullName { get; private set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public bool Visible { get; set; }

        public void Navigate(string URL)
        {
            LocationURL = URL;
        }

        public void Quit()
        {
            lock (OpenWindows)
            {
                OpenWindows.Remove(this);
            }
        }
    }

    /// <summary>
    /// The open browser windows.
    /// </summary>
    public class ShellWindows : IEnumerable
    {
        public IEnumerator GetEnumerator()
        {
            lock (InternetExplorer.OpenWindows)
            {
                return new List<InternetExplorer>(InternetExplorer.OpenWindows).GetEnumerator();
            }
        }
    }
}
