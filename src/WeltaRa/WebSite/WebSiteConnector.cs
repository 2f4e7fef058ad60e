/*
 * Talks to one remote server over HTTP(S) for a single shared instance. InitServerUrl must run
 * first, because every site request is built by appending a servlet name, context path or query
 * string to the stored base URL. CreateWebRequest resolves a proxy for each request through
 * GetProxyForSiteUri. It picks between the system proxy, a user-defined proxy that
 * SetProxyConfiguration installs process-wide, and a proxy snapshot reused when the system proxy
 * points at the configured local proxy. Plain GET replies carry a one-byte status marker before
 * the payload. Player requests are gzip-compressed XML posted synchronously, or through delegate
 * BeginInvoke with an optional callback. File uploads and icon or file downloads check that local
 * targets stay inside their directory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using NLog;
using WeltaRa.Config;
using WeltaRa.Data.Enums;
using WeltaRa.Statistics;
using WeltaRa.Utils;
using WeltaRa.Utils.xml;
using WeltaRa.WebSite.RequestXml;
using WeltaRa.WebSite.ResponseXml;
using System.Configuration;


namespace WeltaRa.WebSite
{
    /// <summary>
    /// Shared connector used through GetInstance. It keeps the base URL, the proxy mode and cached
    /// proxy results as instance state across all requests.
    /// </summary>
    public class WebSiteConnector
    {
        #region members

        /// <summary>
        /// Created on the first GetInstance call and returned unchanged afterwards.
        /// </summary>
        private static WebSiteConnector _instance;
        private static Logger           _logger                     = LogManager.GetCurrentClassLogger();
        private string                  _siteUrl;
        /// <summary>
        /// Parsed form of _siteUrl, used for proxy lookups and bypass checks rather than for
        /// building request URLs.
        /// </summary>
        private Uri                     _siteUri;
        /// <summary>
        /// Set to true by SetProxyConfiguration and back to false by ClearProxyConfiguration.
        /// GetProxyForSiteUri switches between the system proxy and WebRequest.DefaultWebProxy on
        /// this flag.
        /// </summary>
        private bool                    _useCustomProxy;              // indicates whether user defined proxy configuration
        private IWebProxy               _originalDefaultWebProxy;     // the original default web proxy of .net - used in proxy configuration
        /// <summary>
        /// Starts at NOT_CHECKED and is set to YES or NO after the first bypass check. Nothing here
        /// resets it, so later requests reuse that first answer.
        /// </summary>
        private ProxyBypassed           _isSystemProxyBypassed;       // whether the uri of synchronizer server is bypassed in system proxy configuration
        /// <summary>
        /// Host of a locally configured proxy, read from app settings. IsWebConnectorProxy compares
        /// the system proxy's host for the site against it.
        /// </summary>
        private readonly string         _webConnectorProxyHost      = ConfigurationManager.AppSettings["Cyvovel.Player.WebRecorder.Proxy.Host"];
        /// <summary>
        /// Filled in the constructor by int.TryParse, so a missing or non-numeric setting leaves it
        /// at 0.
        /// </summary>
        private readonly int            _webConnectorProxyPort;
        /// <summary>
        /// WebProxy snapshot built by GetProxyForSiteUri whenever a proxy is used. It is returned
        /// as is while the system proxy resolves to the configured local proxy, and is null until
        /// one has been built.
        /// </summary>
        private IWebProxy               _lastWebProxy;                // keep last proxy from getProxyForSiteUri
        /// <summary>
        /// File name suffixes that ShouldReload forces to download again even when the file exists.
        /// The match is a plain EndsWith, so "style.css" and also "a.scss" match.
        /// </summary>
        private static string[]         _nonCacheableExtensions     = new [] { "css" };

        // proxy constants
        private const string PingServlet           = "PingServlet";
        /// <summary>
        /// Ends in a slash, unlike PingServlet and PlayerBI. Player requests go to the servlet path
        /// itself, while BI query strings are appended straight after PlayerBI.
        /// </summary>
        private const string PlayerServlet         = "playerServlet/";
        private const string PlayerBI              = "PlayerBiServlet";
        /// <summary>
        /// Timeout for DownloadData and for player requests whose IsUploadRequest is false.
        /// </summary>
        private const int    DownloadTimeout       = 300000;                         // 5 minutes
        /// <summary>
        /// Timeout for uploads, upload player requests and BI requests.
        /// </summary>
        private const int    UploadTimeout         = 900000;                         // 15 minutes

        // http handler server response constants
        private static byte   _responseSuccess = global::System.Text.Encoding.UTF8.GetBytes("S")[0];
        /// <summary>
        /// Each marker is the single UTF-8 byte of a one-letter ASCII string. IsSuccessResponse
        /// compares byte 0 of a plain response against these three values.
        /// </summary>
        private static byte   _responseFailure = global::System.Text.Encoding.UTF8.GetBytes("F")[0];
        private static byte   _responseNull    = global::System.Text.Encoding.UTF8.GetBytes("N")[0];

        #endregion

        /// <summary>
        /// Creates the connector on the first call and hands back that same object on every later
        /// call.
        /// </summary>
        public static WebSiteConnector GetInstance()
        {
            return _instance ?? (_instance = new WebSiteConnector());
        }

        private WebSiteConnector()
        {
            // A failed parse writes 0 into the port, which IsWebConnectorProxy then requires the
            // system proxy port to equal.
            int.TryParse(ConfigurationManager.AppSettings["Cyvovel.Player.WebRecorder.Proxy.Port"], out _webConnectorProxyPort);
        }

        /// <summary>
        /// Set the server URL.
        /// If the serverUrl parameter is not empty - takes the value from serverUrl parameter,
        /// otherwise the current server URL is kept
        /// </summary>
        /// <param name="serverUrl"></param>
        public void InitServerUrl(string serverUrl)
        {
            // A null or empty argument keeps the previous URL. A malformed one makes the Uri
            // constructor throw to the caller.
            if (!string.IsNullOrEmpty(serverUrl))
            {
                _siteUrl = serverUrl;
                _logger.Info("init web connector, set site url to: " + _siteUrl);
                _siteUri = new Uri(_siteUrl);
            }
        }

        public string GetSiteUrl()
        {
            return _siteUrl;
        }

        /// <summary>
        /// Get the IWebProxy   
        /// </summary>
        /// <returns>returns the proxy or null if not exist</returns> 
        private IWebProxy GetProxyForSiteUri(Uri uri, out bool defaultCredentials)
        {
            // Returns the proxy for the request and reports through defaultCredentials whether the
            // caller should set UseDefaultCredentials. It has three paths: reuse _lastWebProxy,
            // use the system proxy with a cached bypass answer, or use the user-defined default
            // proxy.
            defaultCredentials = false;
            IWebProxy proxy = null;
            _logger.Info("start getProxyForUri...");
            try
            {
                bool proxyByPassed = false;

                // When the system proxy for the site resolves to the configured local proxy, the
                // snapshot from an earlier call is reused. That snapshot is null if none was built
                // yet, and then CreateWebRequest sets no proxy.
                if (IsWebConnectorProxy(WebRequest.GetSystemWebProxy()))
                {
                    proxy = _lastWebProxy;
                }
                else
                {

                    if (!_useCustomProxy)
                    {

                        // The system proxy object is still returned when the site is bypassed. No
                        // credentials are attached in that case, and defaultCredentials stays
                        // false.
                        proxy = WebRequest.GetSystemWebProxy();
                        _logger.Info("got system proxy " + proxy);

                        // IsBypassed is only run on the first call and its answer is cached in
                        // _isSystemProxyBypassed. Changes to the system bypass list later in the
                        // process are therefore not seen here.
                        if (_isSystemProxyBypassed == ProxyBypassed.NOT_CHECKED)
                        {
                            _logger.Info("ProxyBypassed.NOT_CHECKED: check is IsBypassed");
                            proxyByPassed = proxy.IsBypassed(_siteUri);
                            _logger.Info("done check IsBypassed. proxyByPassed=" + proxyByPassed);
                            _isSystemProxyBypassed = proxyByPassed ? ProxyBypassed.YES : ProxyBypassed.NO;
                        }
                        else
                        {
                            _logger.Info("skip IsBypassed, use isSystemProxyBypassed=" + _isSystemProxyBypassed);
                            proxyByPassed = _isSystemProxyBypassed == ProxyBypassed.YES;
                        }

                        if (!proxyByPassed)
                        {
                            _logger.Info("before defualt credentials");
                            // Default credentials are attached only when the site actually goes
                            // through the system proxy, and CreateWebRequest then copies
                            // defaultCredentials into UseDefaultCredentials.
                            proxy.Credentials = CredentialCache.DefaultCredentials;
                            defaultCredentials = true;
                            _logger.Info("got defualt credentials");
                        }
                    }
                    else
                    {
                        // In custom mode this is the CustomWebProxy that SetProxyConfiguration
                        // installed, and its own credentials are kept.
                        proxy = WebRequest.DefaultWebProxy;
                        _logger.Info("got default proxy " + proxy);
                    }

                    // Runs whenever a proxy is really in use. It logs the proxy for _siteUri and
                    // rebuilds _lastWebProxy for the requested uri, which may differ from _siteUri
                    // for uploads to another URL. The credentials are copied across.
                    if (_useCustomProxy || !proxyByPassed)
                    {
                        _logger.Info("after second IsBypassed");
                        Uri proxyUri = proxy.GetProxy(_siteUri);

                        string proxyHost = proxyUri.Host;
                        string proxyAbsoluteUri = proxyUri.AbsoluteUri;
                        string defaultCredentialsType = proxy.Credentials != null ? proxy.Credentials.GetType().Name : "null";
                        _logger.Info("using proxy: host=" + proxyHost + ", absoluteUri=" + proxyAbsoluteUri + ", defaultCredentialsType=" + defaultCredentialsType + ". requested uri is " + (_siteUri != null ? _siteUri.ToString() : null));
                        _lastWebProxy = new WebProxy(proxy.GetProxy(uri));
                        _lastWebProxy.Credentials = proxy.Credentials;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged and the method still returns whatever proxy had been
                // assigned before the failure, which may be null.
                _logger.ErrorException("error while obtaining proxy for uri " + (_siteUri != null ? _siteUri.ToString() : null), ex);
            }

            return proxy;
        }

        private bool IsWebConnectorProxy(IWebProxy proxy)
        {
            bool result = false;

            try
            {
                // Throws when _siteUrl is null or malformed. That case is caught below and yields
                // false.
                Uri proxyUri = proxy.GetProxy(new Uri(_siteUrl));
                result = (proxyUri.Host == _webConnectorProxyHost || (IsLocalHost(proxyUri.Host) && IsLocalHost(_webConnectorProxyHost))) && proxyUri.Port == _webConnectorProxyPort;
            }
            catch (Exception ex)
            {
                _logger.ErrorException("Error in IsWebConnectorProxy", ex);
            }

            return result;
        }

        private static bool IsLocalHost(string host)
        {
            return (!string.IsNullOrEmpty(host) && (host == "127.0.0.1" || host.Equals("localhost", StringComparison.OrdinalIgnoreCase)));
        }

        /// <summary>
        /// Return true if we configured to use custom proxy configuration
        /// </summary>
        /// <returns></returns>
        public bool IsConfiguredWithCustomProxy()
        {
            return _useCustomProxy;
        }

        /// <summary>
        /// Set proxy configuration in settings dialog.
        /// Any request for SiteUri will use the set proxy configuration
        /// </summary>
        /// <param name="proxyAddress"></param>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <param name="domain"></param>
        public void SetProxyConfiguration(string proxyAddress, string username, string password, string domain)
        {
            // Only address, user name and domain are logged. The password is left out.
            _logger.Info("setting proxy configuration: address=" + proxyAddress + ", username=" + username + ", domain=" + domain);
            var proxy = CreateUserDefinedProxy(proxyAddress, username, password, domain);
            // The original default proxy is saved only when switching from system to custom mode.
            // A second SetProxyConfiguration call therefore does not overwrite the saved original
            // with the previous custom proxy.
            if (!_useCustomProxy)
                _originalDefaultWebProxy = WebRequest.DefaultWebProxy;
            // Process-wide: this affects every WebRequest that falls back to the default proxy,
            // not just requests made here.
            WebRequest.DefaultWebProxy = proxy;
            _useCustomProxy = true;
            // Keeps the host, port and credentials in CurrentProxySettings so callers can read the
            // active configuration back.
            SaveCurrentProxySettings(proxy.Address.Host, proxy.Address.Port, username, password, domain);
        }

        private void SaveCurrentProxySettings(string proxyHost, int proxyPort, string username, string password, string domain)
        {
            this.CurrentProxySettings = new ProxySettings(proxyHost, proxyPort, username, password, domain);
        }

        /// <summary>
        /// Null before any SetProxyConfiguration call and again after ClearProxyConfiguration.
        /// </summary>
        public ProxySettings CurrentProxySettings
        {
            get;
            set;
        }


        /// <summary>
        /// Clear the set proxy configuration.
        /// Set the default WebProxy (before setting user-defined proxy) back
        /// </summary>
        public void ClearProxyConfiguration()
        {
            // If no custom proxy was ever set, the saved original is null and the default proxy is
            // left as it is.
            if (_originalDefaultWebProxy != null)
            {
                WebRequest.DefaultWebProxy = _originalDefaultWebProxy;
            }
            _useCustomProxy = false;
            this.CurrentProxySettings = null;
        }

        /// <summary>
        /// create user defined proxy for testConnection or setProxyConfiguration 
        /// </summary>
        /// <param name="proxyAddress"></param>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <param name="domain"></param>
        /// <returns></returns>
        private CustomWebProxy CreateUserDefinedProxy(string proxyAddress, string username, string password, string domain)
        {
            // A malformed address makes the Uri constructor throw. SetProxyConfiguration lets that
            // reach its caller, while TestProxyConnection catches it and returns false. A null or
            // empty domain gives a credential with user name and password only.
            var proxy = new CustomWebProxy(new Uri(proxyAddress));
            proxy.SetCredentials(string.IsNullOrEmpty(domain) ? new NetworkCredential(username, password) : new NetworkCredential(username, password, domain));
            return proxy;
        }

        /// <summary>
        /// Test proxy configuration - try to connect to Synchronizer server using passed proxy configuration
        /// </summary>
        /// <param name="proxyAddress"></param>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <param name="domain"></param>
        /// <returns></returns>
        public bool TestProxyConnection(string proxyAddress, string username, string password, string domain)
        {
            bool connected = false;
            try
            {
                // This sets the allowed TLS versions for the whole process, not just this request.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                _logger.Info("testing proxy configuration: address=" + proxyAddress + ", username=" + username + ", domain=" + domain);
                Uri requestUri = new Uri(_siteUrl + PingServlet);
                // The test request gets this proxy directly, so a configuration can be checked
                // before SetProxyConfiguration makes it global. No certificate callback is
                // installed on this path.
                IWebProxy proxy = CreateUserDefinedProxy(proxyAddress, username, password, domain);

                WebRequest request = WebRequest.Create(requestUri);
                request.Proxy = proxy;

                _logger.Info("testProxyConnection . before test request...");
                StatisticsMgr.getInstance().Stats.RecorderPerformanceStatistics.updateTestConnectionRequestStart();
                connected = TestRequest(request);
                StatisticsMgr.getInstance().Stats.RecorderPerformanceStatistics.updateTestConnectionRequestEnd();
                _logger.Info("testProxyConnection . after test request...");
            }
            catch (Exception ex)
            {
                _logger.ErrorException("error while checking proxy connection", ex);
            }

            _logger.Info("testing proxy configuration result = " + connected);
            return connected;
        }

        /// <summary>
        /// Test connection to Synchronizer server
        /// </summary>
        /// <returns></returns>
        public bool TestConnection()
        {
            // Goes through CreateWebRequest, so the test uses the same proxy resolution as real
            // requests.
            bool connected = false;
            try
            {
                _logger.Info("testing connection...");

                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                //Shut down the player when the server certificate cannot be validated
                ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) => ValidateServerCertificate(sslPolicyErrors, chain);

                // Fails inside the try, and returns false, when InitServerUrl has not set a base
                // URL.
                var requestUri = new Uri(_siteUrl + PingServlet);
                WebRequest request = CreateWebRequest(requestUri);

                _logger.Debug("Web request for test connection was created. Going to test the request.");
                StatisticsMgr.getInstance().Stats.RecorderPerformanceStatistics.updateTestConnectionRequestStart();
                connected = TestRequest(request);
                StatisticsMgr.getInstance().Stats.RecorderPerformanceStatistics.updateTestConnectionRequestEnd();
            }
            catch (Exception ex)
            {
                _logger.ErrorException("error while checking connection", ex);
            }

            _logger.Info("testing connection result = " + connected);
            return connected;
        }


        /// <summary>
        /// This is installed process-wide as the certificate callback, so it runs for every TLS
        /// connection from this process, on whichever thread performs the handshake. Any policy
        /// error shows a blocking message box, then shuts down WinForms and exits with code 0. The
        /// method returns true only when there are no errors.
        /// </summary>
        private bool ValidateServerCertificate(SslPolicyErrors sslPolicyErrors, X509Chain chain)
        {
            // Installed from TestConnection, SendServerRequest and SendServerPlayerBIRequest, so
            // it is in effect only after one of those has run.
            if (sslPolicyErrors != SslPolicyErrors.None)
            {
                global::System.Windows.Forms.MessageBox.Show("Server certificate could not be authenticated, player will shutdown", "Certificate error", global::System.Windows.Forms.MessageBoxButtons.OK, global::System.Windows.Forms.MessageBoxIcon.Error);
                _logger.Error(string.Format("Server certificate could not be authenticated, player will shutdown. error: {0}. Chain status: {1}", sslPolicyErrors, chain.ChainStatus));

                global::System.Windows.Forms.Application.Exit();
                global::System.Environment.Exit(0);
            }
            return true;
        }

        private bool TestRequest(WebRequest request)
        {
            // Overrides any earlier timeout with 45 seconds for connection tests.
            request.Timeout = 45000; // 45 seconds

            // HttpWebRequest throws a WebException for error statuses such as 404 or 500, and the
            // callers catch it and report false. So only non-error statuses reach the check below.
            var response = (HttpWebResponse)request.GetResponse();

            var respCode = response.StatusCode;
            // Only 200 counts. A 204 No Content reply, for example, returns false and is logged.
            bool connected = HttpStatusCode.OK.Equals(respCode);
            response.Close();

            if (!connected)
            {
                _logger.Error("testing connection failed - respCode = " + respCode);
            }

            return connected;
        }

        /// <summary>
        /// send http request to server with data
        /// </summary>
        /// <param name="paramsData"></param>
        /// <returns></returns>
        private byte[] DownloadData(string contextPath, string paramsData)
        {

            // Fetches the whole response body as bytes from the base URL plus contextPath plus
            // paramsData. Any exception, including a timeout or an error status, yields null.
            byte[] result;

            try
            {

                var requestUri = new Uri(_siteUrl + contextPath + paramsData);
                WebRequest webRequest = CreateWebRequest(requestUri);
                webRequest.Timeout = DownloadTimeout;
                result = IOUtil.readAllBytes(((HttpWebResponse)webRequest.GetResponse()).GetResponseStream());

            }
            catch (Exception ex)
            {
                _logger.ErrorException("error while downloading data, params are: " + contextPath + paramsData, ex);
                result = null;
            }

            return result;

        }

        /// <summary>
        /// Sends an HTTP request to the server in the given context-path (pass with no context-path if you want deafult page)
        /// asks for response in GZip compression or not
        /// </summary>
        /// <param name="contextPath"></param>
        /// <param name="paramsData"></param>
        /// <param name="useGzip">indicates whether response is being unzzipped after response is returned</param>
        /// <returns></returns>
        public string SendHttpRequest(string contextPath, string paramsData, bool useGzip)
        {
            // Returns the text payload only when the first byte is the success marker. It returns
            // null for an empty or null download, a failure or null marker, an unknown marker, or
            // any exception.
            string result = null;
            try
            {
                if (_logger.IsDebugEnabled)
                    _logger.Debug("send http-request to " + CorporateFinals.CORPORATE_NAME + ". paramsData=" + paramsData);

                byte[] data = DownloadData(contextPath, paramsData);
                if (data != null && data.Length > 0)
                {
                    byte header = data[0];
                    if (IsSuccessResponse(header, paramsData))
                    {
                        // Offset 1 skips the status byte, so the payload is decoded from the
                        // second byte on, either as gzip or as plain bytes depending on useGzip.
                        result = useGzip ? IOUtil.decodeGzipBytes(data, 1) : IOUtil.decodeBytes(data, 1);
                    }
                }

            }
            catch (Exception ex)
            {
                _logger.ErrorException("error while sending http-request, params are: " + contextPath + paramsData, ex);
            }

            return result;
        }


        /// <summary>
        /// Same marker check as SendHttpRequest, but the payload after the status byte is always
        /// gzip-decompressed and returned as bytes. Null means no success.
        /// </summary>
        public byte[] SendSyncAccHttpRequest(string contextPath, string paramsData)
        {
            byte[] result = null;
            try
            {
                if (_logger.IsDebugEnabled)
                    _logger.Debug("send http-request to " + CorporateFinals.CORPORATE_NAME + ". paramsData=" + paramsData);

                byte[] data = DownloadData(contextPath, paramsData);
                if (data != null && data.Length > 0)
                {
                    byte header = data[0];
                    if (IsSuccessResponse(header, paramsData))
                    {                        
                            result = IOUtil.decompressGzipBytes(data, 1); // decompress response
                  }
                }

            }
            catch (Exception ex)
            {
                _logger.ErrorException("error while sending http-request, params are: " + contextPath + paramsData, ex);
            }

            return result;
        }

        #region send server request

        /// <summary>
        /// Send asynchronous request to Player Servlet.
        /// Send the request to Player Servlet in a writer thread, and receive the response in a reader thread
        /// The requested is writen using GZIP compressed stream -> GZipStream
        /// The Response is read using GZipStream
        /// 
        /// If the webSiteCallback param is not null - the response will be sent to onServerResponseReady method of webSiteCalback -
        /// on a reader thread
        /// </summary>
        /// <param name="appReq"></param>
        /// <param name="webSiteCallback"></param>
        /// <returns></returns>
        /// <exception cref="WebSiteProtocolException"></exception>
        /// <exception cref="WebSiteConnectorGeneralException"></exception>
        public IWebSiteAsyncResult SendServerRequestAsync(AppBaseRequest appReq, IWebSiteCallback webSiteCallback)
        {
            // The delegate's BeginInvoke runs SendServerRequest on a thread-pool thread. The
            // returned AsyncResult is what EndServerRequest and the callback later cast back.
            SendServerRequestAsyncDelegate sendRequestAsyncDelegate = SendServerRequest;

            // The callback is wrapped before being passed as async state, and
            // SendServerRequestAsyncCallback reads that state back as IWebSiteCallback.
            var safeWebSiteCallback = webSiteCallback != null ? new SafeWebSiteCallbackInvoker(webSiteCallback) : null;

            IWebSiteAsyncResult webSiteAsyncResult;
            if (safeWebSiteCallback != null)
            {
                // With a callback, the completion handler calls EndInvoke itself and passes the
                // response on.
                IAsyncResult asyncResult = sendRequestAsyncDelegate.BeginInvoke(appReq, SendServerRequestAsyncCallback, safeWebSiteCallback);

                // IsWithCallback is true here, so EndServerRequest will refuse this result, since
                // EndInvoke is already called in the completion handler.
                webSiteAsyncResult = new WebSiteAsyncResult(asyncResult, appReq, true);
            }
            else
            {
                // Without a callback, the caller must call EndServerRequest to get the response or
                // the exception.
                IAsyncResult asyncResult = sendRequestAsyncDelegate.BeginInvoke(appReq, null, null);
                webSiteAsyncResult = new WebSiteAsyncResult(asyncResult, appReq, false);
            }


            return webSiteAsyncResult;
        }

        private void SendServerRequestAsyncCallback(IAsyncResult asyncResult)
        {
            // The cast holds because delegate BeginInvoke returns a remoting AsyncResult, which
            // exposes the original delegate and the state object.
            var realResult = (global::System.Runtime.Remoting.Messaging.AsyncResult)asyncResult;
            var realAsyncDelegate = (SendServerRequestAsyncDelegate)realResult.AsyncDelegate;
            var webSiteCallback = (IWebSiteCallback)realResult.AsyncState;

            AppBaseResponse appResponse;
            try
            {
                // Any exception from SendServerRequest, including those it raises for failure
                // responses, is swallowed, and the callback receives null instead.
                appResponse = realAsyncDelegate.EndInvoke(asyncResult);
            }
            catch (Exception)
            {
                appResponse = null;
            }

            webSiteCallback.onServerResponseReady(appResponse);
        }

        public AppBaseResponse EndServerRequest(IWebSiteAsyncResult webSiteAsyncResult)
        {
            // A delegate's EndInvoke may be called only once per call. Results that have a
            // callback already get that call in SendServerRequestAsyncCallback.
            if (webSiteAsyncResult.IsWithCallback)
            {
                throw new InvalidOperationException("end server request can be called only on async request with no callback");
            }

            var sendServerRequestAsyncDelegate = ((SendServerRequestAsyncDelegate)(((global::System.Runtime.Remoting.Messaging.AsyncResult)webSiteAsyncResult.AsyncResult).AsyncDelegate));
            // Blocks until SendServerRequest finishes, then returns its response or rethrows its
            // exception.
            return sendServerRequestAsyncDelegate.EndInvoke(webSiteAsyncResult.AsyncResult);
        }

        /// <summary>
        /// Posts the request as gzip-compressed serialized XML to the player servlet, reads the
        /// whole gzip reply, and deserializes it into appReq.ResponseType. Failures are converted
        /// into the connector's exception types.
        /// </summary>
        public AppBaseResponse SendServerRequest(AppBaseRequest appReq)
        {
            AppBaseResponse appResponse = null;
            try
            {
                _logger.Info("Before sending request " + appReq.GetType() + ": " + appReq);

                //Opens synchronizer player servlet
                var requestUri = new Uri(_siteUrl + PlayerServlet);
                WebRequest webRequest = CreateWebRequest(requestUri);

                #region Generate and send request
                //Serialize, compress, and send request to server
                webRequest.Method = "POST";
                // Upload requests get the longer timeout, and all other player requests use
                // DownloadTimeout.
                webRequest.Timeout = appReq.IsUploadRequest ? UploadTimeout : DownloadTimeout;

                _logger.Debug("sendServerRequest-GetRequestStream....");
                //Obtain request stream
                Stream requestStream = webRequest.GetRequestStream();
                _logger.Debug("sendServerRequest-GZipStream....");
                //encapsulate request stream in GZIP stream
                var gzipStream = new GZipStream(requestStream, CompressionMode.Compress, true);

                //Serialize request
                _logger.Debug("sendServerRequest-serializeRequest....");
                // Serialization happens after the request stream is open, so the connection is
                // already started when the XML is built.
                string reqString = XmlUtil.serielizeRequest(appReq);

                _logger.Debug("Request string was built. Going to send it..");
                // An empty serialization is logged but the request still goes out, carrying a gzip
                // stream with no content.
                if (!string.IsNullOrEmpty(reqString))
                {
                    //Write request stream
                    byte[] reqBytes = IOUtil.encodeString(reqString);
                    gzipStream.Write(reqBytes, 0, reqBytes.Length);
                }
                else
                {
                    _logger.Error("no bytes to send in request " + appReq.GetType());
                }

                //flush and close gzip output request stream
                gzipStream.Flush();
                requestStream.Flush();
                // The gzip stream was opened with leaveOpen true, so closing it writes the
                // compressed trailer but leaves the request stream open. The request stream must
                // be closed after it, or the trailer would be lost.
                gzipStream.Close();
                requestStream.Close();
                #endregion

                // Allows the use of TLS 1.1 and TLS 1.2 protocols, which are disabled by default in .NET
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                //Shut down the player when the server certificate cannot be validated
                ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) => ValidateServerCertificate(sslPolicyErrors, chain);

                // GetResponse blocks for up to the timeout chosen above.
                _logger.Info("Request was sent. waiting for response...");
                //get response from server
                WebResponse webResponse = webRequest.GetResponse();
                _logger.Debug("sendServerRequest-after GetResponse....");
                //obtain response stream
                Stream resStream = webResponse.GetResponseStream();
                _logger.Debug("get resp stre. read ...");
                //read entire response stream
                byte[] resBytes = IOUtil.readAllBytes(resStream);
                resStream.Close();
                webResponse.Close();
                _logger.Debug("get resp close resp ...");

                _logger.Debug("Received response.");
                //decompress, and deserialize response
                appResponse = ResponseXmlSerielizer.deserielizeResponse((new GZipStream(new MemoryStream(resBytes), CompressionMode.Decompress)), appReq.ResponseType);
                _logger.Debug("Response was parsed.");

                //log
                _logger.Info("Response returned from " + CorporateFinals.CORPORATE_NAME + " server " + appResponse.GetType().Name + ": " + appResponse);
            }
            catch (global::System.Runtime.Serialization.SerializationException ex)
            {
                // Bad response content maps to WebSiteProtocolException. These catch clauses must
                // stay in this order, from the most specific type to Exception.
                _logger.ErrorException("Error deserializing response.", ex);
                throw new WebSiteProtocolException("The server returned a response in a bad format.", ex, appReq, appResponse);
            }
            catch (WebException ex)
            {
                // WebException covers connection failures, timeouts and HTTP error statuses, and
                // all of them map to WebSiteConnectionException.
                _logger.ErrorException("There was a problem with the connection to the site. URL = " + _siteUrl + PlayerServlet, ex);
                throw new WebSiteConnectionException("Error sending " + appReq + ". Could not connect to " + _siteUrl + PlayerServlet, ex, appReq, appResponse);
            }
            catch (Exception ex)
            {
                // Anything else maps to WebSiteConnectorGeneralException, after extra logging of
                // the inner and base exceptions.
                _logger.ErrorException("An unexpected error occurred during sending request to server", ex);
                try
                {
                    global::System.Exception innerEx = ex.InnerException;
                    global::System.Exception BaseException = ex.GetBaseException();
                    if (innerEx != null)
                    {
                        _logger.ErrorException("InnerException:" + innerEx.Message, innerEx);
                        _logger.Error("InnerException stacktrace: \n" + innerEx.StackTrace);
                        // The base exception is logged only when it differs from both the outer
                        // and inner exceptions. For a chain of outer, inner and base, all three
                        // are logged. With only two levels the base equals the inner exception and
                        // is skipped.
                        if (!ReferenceEquals(BaseException, ex) && !ReferenceEquals(BaseException,innerEx))
                        {
                            _logger.ErrorException("BaseException:" + BaseException.Message, BaseException);
                            _logger.Error("BaseException stacktrace: \n" + BaseException.StackTrace);
                        }
                    }
                }
                catch (Exception ex3)
                {

                    // A failure while logging does not stop the wrapped exception from being
                    // thrown below.
                    _logger.ErrorException("Error while logging exception", ex3);
                }
                

                throw new WebSiteConnectorGeneralException("An Unexpected error occurred during sending request to server.", ex, appReq, appResponse);
            }

            //log and create appropriate exceptions for failure response
            if (appResponse is PlayerFailureResponse)
            {
                // These checks sit after the try block, so the exceptions they throw are not
                // rewrapped by the catch clauses above. INVALID_REQ means the server could not
                // parse the request, and any other reason is treated as a general failure.
                if (((PlayerFailureResponse)appResponse).reason == PlayerFailureResponseReason.INVALID_REQ)
                {
                    _logger.Error("The server failed to parse the request.");
                    throw new WebSiteProtocolException("Server could not parse the request.", appReq, appResponse);
                }
                else
                {
                    _logger.Error("The server returned a failure response.");
                    throw new WebSiteConnectorGeneralException("Server returned a failure response.", appReq, appResponse);
                }
            }

            return appResponse;
        }


        /// <summary>
        /// Its signature matches SendServerRequest so that the method can be invoked through
        /// BeginInvoke and EndInvoke.
        /// </summary>
        public delegate AppBaseResponse SendServerRequestAsyncDelegate(AppBaseRequest playerReq);
        #endregion send server request

        #region send BI request
        public delegate void SendServerPlayerBIRequestDelegate(string queryString);

        public void SendServerPlayerBIRequestAsync(string queryString)
        {
            SendServerPlayerBIRequestDelegate sendRequestAsyncDelegate = SendServerPlayerBIRequest;
            // Fire and forget: nothing waits for the result, and SendServerPlayerBIRequest catches
            // and logs its own errors.
            sendRequestAsyncDelegate.BeginInvoke(queryString, null, null);
        }

        /// <summary>
        /// Sends the query string to the BI servlet and discards the response body. Any failure is
        /// only logged.
        /// </summary>
        public void SendServerPlayerBIRequest(string queryString)
        {
            try
            {

                _logger.Info("Before sending request PlayerBIRequest. queryString=" + queryString);

                //Opens synchronizer player servlet
                var requestUri = new Uri(_siteUrl + PlayerBI + queryString);
                WebRequest webRequest = CreateWebRequest(requestUri);

                #region Generate and send request
                webRequest.Method = "Get";
                webRequest.Timeout = UploadTimeout;

                _logger.Debug("sendServerRequest-GetRequestStream....");

                // Allows the use of TLS 1.1 and TLS 1.2 protocols, which are disabled by default in .NET
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                //Shut down the player when the server certificate cannot be validated
                ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) => ValidateServerCertificate(sslPolicyErrors, chain);
                #endregion

                _logger.Info("Request was sent.");

                // The response is only closed. Its body is never read.
                webRequest.GetResponse().Close();
                
            }
            catch (Exception ex)
            {
                _logger.ErrorException("An unexpected error occurred during sending request to server", ex);
            }
        }
        #endregion send BI request

        #region uploadZipFile Post

        /// <summary>
        /// Posts a local file gzip-compressed to an absolute URL that does not depend on _siteUrl,
        /// and returns the raw response bytes. Null means any failure.
        /// </summary>
        public byte[] UploadZipFilePost(string filePath, string url)
        {
            try
            {
                var requestUri = new Uri(url);
                WebRequest webRequest = CreateWebRequest(requestUri);

                #region Generate and send request
                //Compress and send file to server
                webRequest.Method = "POST";
                // Uploads use the 15-minute timeout.
                webRequest.Timeout = UploadTimeout;

                //Obtain request stream
                Stream requestStream = webRequest.GetRequestStream();
                //encapsulate request stream in GZIP stream
                var gzipStream = new GZipStream(requestStream, CompressionMode.Compress, true);

                // The file is written through the gzip stream, which is closed before the request
                // stream so that the compressed trailer is sent.
                IOUtil.writeFileToStream(filePath, gzipStream);

                //flush and close gzip output request stream
                gzipStream.Flush();
                requestStream.Flush();
                gzipStream.Close();
                requestStream.Close();
                #endregion

                _logger.Info("waiting for upload synchronizer ZIP data to complete ...");
                var resBytes = IOUtil.readAllBytes(webRequest.GetResponse().GetResponseStream());
                webRequest.GetResponse().Close();

                return resBytes;
            }
            catch (Exception ex)
            {
                _logger.ErrorException("error while uploading synchronizer ZIP data", ex);
            }
            return null;
        }

        #endregion

        #region uploadFile Post


        /// <summary>
        /// Same as UploadZipFilePost, but the file bytes are sent without compression.
        /// </summary>
        public byte[] UploadFilePost(string filePath, string url)
        {
            try
            {
                var requestUri = new Uri(url);
                WebRequest webRequest = CreateWebRequest(requestUri);

                #region Generate and send request
                //Send file to server
                webRequest.Method = "POST";
                webRequest.Timeout = UploadTimeout;

                //Obtain request stream
                Stream requestStream = webRequest.GetRequestStream();

                IOUtil.writeFileToStream(filePath, requestStream);

                requestStream.Flush();
                requestStream.Close();
                #endregion

                _logger.Info("waiting for upload synchronizer data to complete ...");
                var resBytes = IOUtil.readAllBytes(webRequest.GetResponse().GetResponseStream());
                webRequest.GetResponse().Close();

                return resBytes;
            }
            catch (Exception ex)
            {
                _logger.ErrorException("error while uploading synchronizer data", ex);
            }
            return null;
        }

        #endregion

        /// <summary>
        /// Download icons from server
        /// </summary>
        /// <param name="localIconsDir"></param>
        /// <param name="iconsRemoteDir"></param>
        /// <param name="iconPaths"></param>
        public void DownloadIconsFromSite(string localIconsDir, string iconsRemoteDir, List<string> iconPaths)
        {
            // Downloads each icon from the base URL plus remote dir plus relative path into the
            // local dir plus the same relative path. Each icon is handled on its own, so one
            // failure does not stop the rest.
            try
            {
                _logger.Info("Starting to download icons from site. remoteUrl = " + _siteUrl + iconsRemoteDir + ". local icons dir = " + localIconsDir);

                //initiation of web client file downloader
                WebClient webClient = new WebClient();

                // Paths are joined by plain concatenation on both sides, so the directory
                // arguments must end with their separators.
                foreach (string iconRelativePath in iconPaths)
                {
                    try
                    {
                        //holds uri of icon file
                        string remoteFileUrl = _siteUrl + iconsRemoteDir + iconRelativePath;

                        //download file from uri and  create directory if not exist in local icons dir
                        string localFilePath = localIconsDir + iconRelativePath;
                        // Example: a local dir of "C:/icons/" and a relative path of "../x.png"
                        // resolve to C:\x.png, which is outside, so that icon is skipped.
                        if (!IsInsideDirectory(localIconsDir, localFilePath))
                        {
                            _logger.Warn("skipping icon outside of local icons dir: iconRelativePath = " + iconRelativePath);
                            continue;
                        }
                        // An existing file is kept unless ShouldReload matches its extension.
                        if (!File.Exists(localFilePath) || ShouldReload(localFilePath))
                        {
                            // The parent directory is cut at the last '/'. A path without '/'
                            // makes Substring throw, and that icon's failure is logged by the
                            // catch below.
                            Directory.CreateDirectory(localFilePath.Substring(0, localFilePath.LastIndexOf("/")));
                            _logger.Debug("downloading file from " + remoteFileUrl + " to " + localFilePath);

                            // WebClient does not go through CreateWebRequest, so this download
                            // does not use the proxy resolution in GetProxyForSiteUri.
                            webClient.DownloadFile(remoteFileUrl, localFilePath);
                        }
                        else
                        {
                            _logger.Debug("skipping of downloading file " + localFilePath + ". file already exist in local directory.");
                        }

                    }
                    catch (Exception ex)
                    {
                        _logger.ErrorException("error while downloading icon from site: iconRelativePath = " + iconRelativePath, ex);
                        // A fresh WebClient is used for the remaining icons after any failure.
                        webClient = new WebClient();
                    }
                }

                _logger.Info("Finished to download icons from site");
            }
            catch (Exception ex)
            {
                _logger.ErrorException("error while downloading icons from site", ex);
            }
        }

        /// <summary>
        /// Both paths are made absolute, and the base gets a trailing separator before the prefix
        /// test. Without that separator, C:\icons would also accept C:\icons2\a.png. An empty base
        /// means the current directory, and the comparison ignores case.
        /// </summary>
        private static bool IsInsideDirectory(string baseDirectory, string filePath)
        {
            string baseFullPath = Path.GetFullPath(string.IsNullOrEmpty(baseDirectory) ? "." : baseDirectory);
            if (!baseFullPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                baseFullPath += Path.DirectorySeparatorChar;
            }
            string fullPath = Path.GetFullPath(filePath);
            return fullPath.StartsWith(baseFullPath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The suffix test is case-sensitive, so "STYLE.CSS" is not forced to download again.
        /// </summary>
        private bool ShouldReload(string filePath)
        {
            foreach (string extension in _nonCacheableExtensions)
	        {
		        if (filePath != null && filePath.EndsWith(extension))
			    {
			        return true;
			    }
	        }
            return false;
        }

        /// <summary>
        /// Create web request to the given URI using the proxy resolved for it
        /// </summary>
        /// <param name="uri"></param>
        /// <returns></returns>
        private WebRequest CreateWebRequest(Uri uri)
        {
            // When GetProxyForSiteUri returns null, the request keeps its own default proxy
            // setting.
            WebRequest webRequest = WebRequest.Create(uri);
            bool defaultCredentials = false;
            IWebProxy proxy = GetProxyForSiteUri(uri, out defaultCredentials);
            if (proxy != null)
            {
                webRequest.Proxy = proxy;
                _logger.Info("CreateWebRequest, proxy exists without user configuration, setting UseDefaultCredentials to true");
                // UseDefaultCredentials is true only when the system-proxy path attached default
                // credentials. The custom and reused proxies keep their own credentials.
                webRequest.UseDefaultCredentials = defaultCredentials;
            }
            else
            {
                _logger.Info("no proxy is set");
            }

            return webRequest;
        }

        /// <summary>
        /// returns true if header is success response
        /// otherwise returns false and send a log message
        /// </summary>
        /// <param name="header"></param> 
        /// <returns></returns>
        public bool IsSuccessResponse(byte header, string paramsData)
        {
            // Only the success marker returns true. The failure and null markers and any other
            // byte return false, each with its own warning.
            bool result =false;

            if (header == _responseSuccess)
            {
                result=true;
            }
            else if (header == _responseFailure)
            {
                _logger.Warn("recieve response failure from " + CorporateFinals.CORPORATE_NAME + ", params=" + paramsData);
            }
            else if (header == _responseNull)
            {
            _logger.Warn("recieve null response from " + CorporateFinals.CORPORATE_NAME + ", params=" + paramsData);
            }
            else
            {
                _logger.Warn("recieve unknown response type from " + CorporateFinals.CORPORATE_NAME + ", params=" + paramsData);
            }

            return result;
        }

        /// <summary>
        /// downloadFile - downloading file from given source directory into the destination directory.
        /// If the flag updateFile is false and the file already exists in the destination directory, the download is skipped
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="updateFile"></param> 
        public bool DownloadFile(string srcDirectory, string destDirectory, string fileName, WebClient webClient, bool updateFile)
        {
            // The source is joined by concatenation, while the destination gets a backslash
            // between the directory and the file name.
            string srcFile = srcDirectory + fileName;
            string dstFile = destDirectory + @"\" + fileName;
            // A fileName that escapes destDirectory throws ArgumentException before anything is
            // downloaded.
            if (!IsInsideDirectory(destDirectory, dstFile))
            {
                throw new ArgumentException("file name points outside of the destination directory: " + fileName, "fileName");
            }
            // Returns false without downloading when updateFile is false and the file exists.
            // Otherwise it downloads and returns true, and WebClient errors propagate to the
            // caller.
            if (!updateFile && File.Exists(dstFile))
            {
                _logger.Debug("file " + fileName + " exists therefore no installed");
                return false;
            }
            else
            {
                _logger.Debug("downloading file from " + srcFile + " to " + destDirectory);

                webClient.DownloadFile(srcFile, dstFile);
                return true;
            }
         
        }

        /// <summary>
        /// returns true if the system proxy is used for the site url
        /// </summary>
        public bool IsProxyUsed()
        {
            // Asks the system proxy directly, ignoring the custom proxy and the cached bypass
            // answer. Any error, including a missing base URL, gives false.
            bool isProxyUsed = false;
            try
            {
                _logger.Info("checking if proxy used...");
                var siteUri = new Uri(this._siteUrl);

                isProxyUsed = !WebRequest.GetSystemWebProxy().IsBypassed(siteUri);
            }
            catch (Exception ex)
            {
                _logger.ErrorException("error while checking if proxy is used", ex);
            }

            _logger.Info("checking if proxy used result=" + isProxyUsed); 
            return isProxyUsed;
        }

        /// <summary>
        /// get absolute uri of proxy server
        /// </summary>
        public string GetProxyAbsoluteUri()
        {
            // Returns the system proxy URI for the site, or null when the site is bypassed or an
            // error occurs.
            string proxyUri = null;
            try
            {
                _logger.Debug("get proxy absolute uri...");
                var siteUri = new Uri(this._siteUrl);

                var currProxy = WebRequest.GetSystemWebProxy();
                _logger.Debug("getProxyAbsoluteUri-IsBypassed...");
                if (!currProxy.IsBypassed(siteUri))
                {
                    _logger.Debug("getProxyAbsoluteUri-after IsBypassed...");

                    proxyUri = currProxy.GetProxy(siteUri).AbsoluteUri;
                 }
            }
            catch (Exception ex)
            {
                _logger.ErrorException("error while getting proxy absolute uri", ex);
            }
            _logger.Info("get proxy absolute uri result="+proxyUri);
            return proxyUri;
        }

        /// <summary>
        /// Value holder filled by SaveCurrentProxySettings and exposed through
        /// CurrentProxySettings.
        /// </summary>
        public class ProxySettings
        {
            public string Host { get; set; }
            public int Port { get; set; }
            public string Username { get; set; }
            public string Password { get; set; }
            public string Domain { get; set; }

            /// <summary>
            /// The post parameter is stored in Port.
            /// </summary>
            public ProxySettings(string host, int post, string username, string password, string domain)
            {
                this.Host = host;
                this.Port = post;
                this.Username = username;
                this.Password = password;
                this.Domain = domain;
            }

        }
    }
}
