using System.Net;
using System.Text;
using NLog;
using WeltaRa.Interfaces;

namespace WeltaRa.Utils
{
    /// <summary>
    /// Makes the JavaScript engines that run the script blocks of a test (Jint), and gives the
    /// scripts their HTTP helpers.
    /// </summary>
    public class JSengineFactory
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private static readonly JSengineFactory instance = new JSengineFactory();

        private JSengineFactory()
        {
        }

        public static JSengineFactory Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// A new engine with nothing defined in it.
        /// </summary>
        public IScriptEngine createScriptEngine()
        {
            return new JintScriptEngine();
        }

        /// <summary>
        /// For scripts: GETs the URL and returns the body of the reply as text.
        /// </summary>
        public string httpGet(string url)
        {
            Logger.Info("Script http GET " + url);
            using (WebClient client = new WebClient())
            {
                client.Encoding = Encoding.UTF8;
                return client.DownloadString(url);
            }
        }

        /// <summary>
        /// For scripts: POSTs the text to the URL and returns the body of the reply as text.
        /// </summary>
        public string httpPost(string url, string body)
        {
            Logger.Info("Script http POST " + url);
            using (WebClient client = new WebClient())
            {
                client.Encoding = Encoding.UTF8;
                return client.UploadString(url, body);
            }
        }
    }
}
