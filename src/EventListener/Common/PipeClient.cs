using System;
using System.IO;
using System.IO.Pipes;
using NLog;

namespace EventListener.Common
{
    /// <summary>
    /// Client of a named pipe served by the browser extension's native host. One request is
    /// written as a line of JSON and one line is read back as the answer.
    /// </summary>
    public class PipeClient
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private const int ConnectTimeoutMilliseconds = 3000;

        private readonly string pipeName;

        public PipeClient(string pipeName)
        {
            this.pipeName = pipeName;
        }

        /// <summary>
        /// Sends the request and returns the server's answer, or null when the pipe cannot be
        /// reached or the request fails.
        /// </summary>
        public string RequestDataFromServer(string request)
        {
            try
            {
                using (var pipe = new NamedPipeClientStream(".", pipeName, PipeDirection.InOut))
                {
                    pipe.Connect(ConnectTimeoutMilliseconds);
                    var writer = new StreamWriter(pipe) { AutoFlush = true };
                    var reader = new StreamReader(pipe);
                    writer.WriteLine(request);
                    return reader.ReadLine();
                }
            }
            catch (Exception e)
            {
                logger.Warn(e, "Request to pipe " + pipeName + " failed");
                return null;
            }
        }
    }
}
