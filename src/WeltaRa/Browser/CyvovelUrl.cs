/*
 * Pairs a URL string with a flag saying whether it is relative; the constructor sets both and only
 * subclasses can change them.
 */
using System.Windows.Controls;

namespace WeltaRa.Browser
{
    public class CyvovelUrl
    {
        public string Url 
        { 
            get;
            protected set;
        }

        public bool IsRelative
        {
            get;
            protected set;
        }

        public CyvovelUrl(string url, bool isRelative)
        {
            Url = url;
            IsRelative = isRelative;
        }
    }
}
