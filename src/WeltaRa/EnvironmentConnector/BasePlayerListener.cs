/*
 * Runs a loopback TCP server that receives XML event messages and hands each deserialized message
 * to a subclass. The constructor only creates the listener; startListener spawns a thread that
 * starts it and serves one connection at a time: read the whole request as UTF-8, deserialize to
 * TEventData, call HandleBaseEvent, close the client. stopListener sets the shared _stopped flag
 * and stops the listener, which unblocks the pending accept so the loop can exit.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.IO;
using System.Text;
using System.Threading;
using System.Collections.Generic;
using NLog;
using WeltaRa.Utils.xml;
using WeltaRa.Utils;

namespace WeltaRa.EnvironmentConnector
{
    public abstract class BasePlayerListener<TEventData, TEventListener> : IPlayerListener<TEventListener> where TEventData : class
    {
        private TcpListener _tcpListener;
        private Thread _listenerThread;
        /// <summary>
        /// Written by stopListener on the caller's thread and read by the listener loop; volatile
        /// makes the write visible to that loop.
        /// </summary>
        private volatile Boolean _stopped;

        protected static Logger logger = LogManager.GetCurrentClassLogger();

        protected List<TEventListener> EventListeners = new List<TEventListener>();

        public int Port
        {
            get;
            private set;
        }

        public BasePlayerListener(int port)
        {
            Port = port;
            try
            {
                logger.Info("create listener on port " + Port.ToString());
                _tcpListener = new TcpListener(IPAddress.Loopback, Port);
                // The option is set before the socket is bound, which happens later when Start
                // runs on the listener thread.
                _tcpListener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                logger.Info("listener created on port " + Port.ToString());
            }
            catch (Exception)
            {
                logger.Error("failed create listener on port " + Port.ToString());
                // Rethrown after logging, so a failed constructor never yields an instance with a
                // null listener.
                throw;
            }
        }

        public void startListener()
        {
            _listenerThread = new Thread(runListenerThread);
            _listenerThread.Start();
        }

        public void stopListener()
        {
            // The flag must be set before Stop: Stop makes the blocked AcceptTcpClient throw
            // SocketException, and the loop then sees _stopped and exits. Join waits at most 3000
            // ms and its result is ignored.
            _stopped = true;
            _tcpListener.Stop();
            _listenerThread.Join(3000);
        }

        public void addEventListener(TEventListener eventListener)
        {
            EventListeners.Add(eventListener);
        }

        private void runListenerThread()
        {
            if (_tcpListener == null)
            {
                throw new EnvironmentConnectorException("failed run server listener thread, listener was not initialized");
            }

            _tcpListener.Start();

            while (!_stopped)
            {
                try
                {
                    logger.Info("start oracle listener on port " + Port.ToString());
                    TcpClient client = _tcpListener.AcceptTcpClient();
                    logger.Info("recieved request. handling...");

                    NetworkStream clientStream = client.GetStream();

                    TEventData rEvent = XmlUtil.XmlDeserializeFromString<TEventData>(readFromRequest(clientStream));

                    HandleBaseEvent(rEvent);

                    client.Close();
                    clientStream.Close();
                }
                catch (SocketException)
                {
                    // caused by listener stoped working
                    logger.Info("accept tcp client interupted");
                }
                catch (Exception e)
                {
                    // Malformed XML or a failing handler only ends the current request; the loop
                    // goes on to the next connection.
                    logger.Error("failed handling request: " + e);
                }
            }
            try
            {
                _tcpListener.Stop();
            }
            catch (SocketException)
            {
                // caused by trying to stop the listener twice, sometimes it stops itself
                logger.Info("failed stoping tcp listener, probably already stoped");
            }
            logger.Info("finish listener thread");
        }

        private string readFromRequest(NetworkStream clientStream)
        {
            logger.Info("start reading request");

            MemoryStream stream = new MemoryStream();

            // read all bytes
            byte[] buffer = new byte[1024];
            // Reads in 1024-byte chunks until Read returns 0 because the client closed its side,
            // or until StreamUtils.isEOF reports true for the data gathered so far.
            int bytesRead = clientStream.Read(buffer, 0, buffer.Length);

            while (bytesRead > 0)
            {
                // write them to our stream
                stream.Write(buffer, 0, bytesRead);
                stream.Flush();
                if (!StreamUtils.isEOF(stream))
                {
                    bytesRead = clientStream.Read(buffer, 0, buffer.Length);
                }
                else
                {
                    bytesRead = 0;
                }
            }
            // GetBuffer returns the internal array, which can be longer than the data written, so
            // decoding is limited to stream.Length.
            string s = Encoding.UTF8.GetString(stream.GetBuffer(), 0, (int)stream.Length);
            logger.Info("finish reading request");
            return s;
        }

        protected abstract void HandleBaseEvent(TEventData oracleEvent);
    }
}
