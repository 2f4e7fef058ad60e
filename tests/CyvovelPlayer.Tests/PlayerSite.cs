using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using WeltaRa.WebSite;
using Cyvovel.Player.WebSite;

namespace CyvovelPlayer.Tests
{
    /// <summary>
    /// The Cyvovel site on 127.0.0.1 as the Player talks to it: GZip XML requests in, and for each
    /// the reply the test gives for its request type or path (a PlayerEmptyResponse otherwise). The
    /// Player's connector and facade are pointed at it.
    /// </summary>
    public sealed class PlayerSite : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly Dictionary<string, string> replies = new Dictionary<string, string>();
        private readonly Dictionary<string, string> plainReplies = new Dictionary<string, string>();
        private readonly List<string> requests = new List<string>();

        public PlayerSite(string uid)
        {
            var portProbe = new TcpListener(IPAddress.Loopback, 0);
            portProbe.Start();
            int port = ((IPEndPoint)portProbe.LocalEndpoint).Port;
            portProbe.Stop();
            string siteUrl = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(siteUrl);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
            WebSiteConnector.GetInstance().InitServerUrl(siteUrl);
            PlayerWebSiteFacade.GetInstance().InitUid(uid, false);
        }

        /// <summary>
        /// Answers requests whose XML root is requestType with replyXml.
        /// </summary>
        public void Reply(string requestType, string replyXml)
        {
            replies["<" + requestType] = replyXml;
        }

        /// <summary>
        /// Answers requests to path (e.g. "/hotSynchServlet/") with the plain, unzipped reply.
        /// </summary>
        public void ReplyPlain(string path, string reply)
        {
            plainReplies[path] = reply;
        }

        /// <summary>
        /// The requests received so far, each "METHOD path?query", a new line and the unzipped body.
        /// </summary>
        public List<string> Received
        {
            get { lock (requests) { return new List<string>(requests); } }
        }

        /// <summary>
        /// The unzipped bodies of the requests received so far.
        /// </summary>
        public List<string> Requests
        {
            get { return Received.ConvertAll(request => request.Substring(request.IndexOf('\n') + 1)); }
        }

        public string RequestOf(string requestType)
        {
            return Requests.Find(body => body.Contains("<" + requestType));
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                string body = "";
                try
                {
                    using (var reader = new StreamReader(new GZipStream(context.Request.InputStream, CompressionMode.Decompress), Encoding.UTF8))
                    {
                        body = reader.ReadToEnd();
                    }
                }
                catch (Exception)
                {
                    // Requests that are not GZip XML (e.g. statistics pings) get the empty reply.
                }
                lock (requests)
                {
                    requests.Add(context.Request.HttpMethod + " " + context.Request.Url.PathAndQuery + "\n" + body);
                }
                string plainReply;
                if (plainReplies.TryGetValue(context.Request.Url.AbsolutePath, out plainReply))
                {
                    context.Response.Close(Encoding.UTF8.GetBytes(plainReply), false);
                    continue;
                }
                string reply = "<PlayerEmptyResponse><serverTime>1</serverTime></PlayerEmptyResponse>";
                foreach (var entry in replies)
                {
                    if (body.Contains(entry.Key))
                    {
                        reply = entry.Value;
                    }
                }
                byte[] replyBytes = Encoding.UTF8.GetBytes(reply);
                var zipped = new MemoryStream();
                using (var gzip = new GZipStream(zipped, CompressionMode.Compress))
                {
                    gzip.Write(replyBytes, 0, replyBytes.Length);
                }
                context.Response.Close(zipped.ToArray(), false);
            }
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
