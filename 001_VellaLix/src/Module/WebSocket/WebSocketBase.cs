/*
 * Keeps one websocket-sharp connection to the address that getConnectUri returns and restores it
 * after a drop. Every change to the socket fields runs as an action on CurHandler. Connect,
 * disconnect, the library's open, message and close events, the reconnect timer and the network-up
 * event all post there, so the fields are touched on that one thread and the subclass hooks run in
 * event order. Each event handler compares its own socket with mWebSocket and drops events from a
 * socket that has since been closed or replaced. A close raised from the server side schedules one
 * reconnect after ReconnectDelayMs unless the client was stopped or refused.
 */
using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using log4net;
using VellaLix.Service.Types;
using VellaLix.Utils.Common;
using WebSocketSharp;

namespace VellaLix.Module.WebSocket
{
    /// <summary>
    /// A websocket client (websocket-sharp) that connects to getConnectUri(), reconnects after a
    /// lost connection, and hands its events to the subclass one after another on CurHandler.
    /// Binary frames go to onWebSocketDataReceived, text frames to onWebSocketMessageReceived.
    /// </summary>
    public abstract class WebSocketBase
    {
        /// <summary>
        /// Named by the constructor argument, which also names the CurHandler thread.
        /// </summary>
        protected readonly ILog logger;

        /// <summary>
        /// Milliseconds to wait before reconnecting after a lost connection.
        /// </summary>
        public int ReconnectDelayMs = 5000;

        private string mConnectUri = null;
        private WebSocketSharp.WebSocket mWebSocket = null;
        /// <summary>
        /// True until connect runs and again after disconnect; while true, neither a drop nor a
        /// network-up event opens a socket.
        /// </summary>
        private bool mStopped = true;
        /// <summary>
        /// One-shot timer for the pending reconnect, replaced on each schedule and disposed by
        /// disconnect.
        /// </summary>
        private Timer mReconnectTimer = null;

        protected WebSocketBase(string name)
        {
            logger = LogManager.GetLogger(name);
            CurHandler = new Handler(name);
            try
            {
                // Not every platform reports network availability; when subscribing throws, the
                // socket still works, but only the timer reconnects it.
                NetworkChange.NetworkAvailabilityChanged += OnNetworkAvailabilityChanged;
            }
            catch (Exception e)
            {
                logger.Info("network changes are not reported here: " + e.Message);
            }
        }

        /// <summary>
        /// Runs the actions of this socket in order on its own thread.
        /// </summary>
        protected Handler CurHandler { get; }

        public virtual string getConnectUri()
        {
            // Null until connect runs; open calls this again on every attempt, so an override
            // decides the address of each reconnect.
            return mConnectUri;
        }

        /// <summary>
        /// Connects to the given address (read back through getConnectUri on every connect) and
        /// keeps the connection up until disconnect. A connection to another address (a new login)
        /// is replaced.
        /// </summary>
        public void connect(string uri)
        {
            CurHandler.postAction(() =>
            {
                // A new address closes the current socket first, which reports a normal disconnect
                // to the subclass; the same address with a socket present keeps that socket.
                if (uri != mConnectUri)
                {
                    closeSocket();
                }
                mConnectUri = uri;
                mStopped = false;
                // A socket that exists, open or still connecting, is left alone; only a missing
                // one is opened.
                if (mWebSocket == null)
                {
                    open();
                }
            });
        }

        public void disconnect()
        {
            CurHandler.postAction(() =>
            {
                // Set before the close, so a reconnect already queued by the timer finds the
                // client stopped and does nothing.
                mStopped = true;
                mReconnectTimer?.Dispose();
                mReconnectTimer = null;
                closeSocket();
            });
        }

        private void closeSocket()
        {
            WebSocketSharp.WebSocket ws = mWebSocket;
            // Clearing the field first makes this socket's OnClose fail its ws == mWebSocket
            // check, so a close asked for here raises no second disconnect and schedules no
            // reconnect.
            mWebSocket = null;
            if (ws != null)
            {
                // Close runs on the task pool so the handler thread is not held during the closing
                // handshake.
                Task.Run(() => ws.Close(CloseStatusCode.Normal));
                // The subclass hears of the close at once, with E_NOERROR and an empty reason.
                onWSDisconnectedHandle(WSError.E_NOERROR, string.Empty);
            }
        }

        protected void Send(byte[] data, int offset, int count)
        {
            // Read once so the check and the send use the same socket; a frame sent while not open
            // is dropped, not queued.
            WebSocketSharp.WebSocket ws = mWebSocket;
            if (ws == null || ws.ReadyState != WebSocketState.Open)
            {
                logger.Info("send dropped, websocket is not open");
                return;
            }
            // websocket-sharp sends a whole array, so the slice is copied out: offset 4 and count
            // 10 send bytes 4 to 13 of data.
            byte[] frame = new byte[count];
            Array.Copy(data, offset, frame, 0, count);
            ws.Send(frame);
        }

        protected virtual void onWebSocketOpenedHandle(object sender, OpenEventArgs args)
        {
        }

        protected virtual void onWSDisconnectedHandle(WSError code, string reason)
        {
        }

        protected virtual void onWebSocketDataReceived(object sender, MessageEventArgs args)
        {
        }

        protected virtual void onWebSocketMessageReceived(object sender, MessageEventArgs args)
        {
        }

        /// <summary>
        /// Called on CurHandler when the system reports the network up, just before a reconnect is
        /// tried.
        /// </summary>
        protected virtual void onNetWorkisAvailable()
        {
        }

        private void open()
        {
            string uri = getConnectUri();
            // With no address mWebSocket stays null, so a later connect or reconnect tries again.
            if (string.IsNullOrEmpty(uri))
            {
                logger.Info("no connect uri, not connecting");
                return;
            }
            logger.Info("connect " + LogUtil.Base64Log(uri));

            WebSocketSharp.WebSocket ws = new WebSocketSharp.WebSocket(uri);
            // The library raises its events on its own threads; each is posted to CurHandler and
            // checked against mWebSocket there.
            ws.OnOpen += (s, e) => CurHandler.postAction(() =>
            {
                if (ws == mWebSocket)
                {
                    // The local address is worked out from the same address this socket was opened
                    // with.
                    onWebSocketOpenedHandle(this, new OpenEventArgs(GetLocalIP(new Uri(uri))));
                }
            });
            ws.OnMessage += (s, e) => CurHandler.postAction(() =>
            {
                if (ws != mWebSocket)
                {
                    return;
                }
                if (e.IsBinary)
                {
                    onWebSocketDataReceived(this, e);
                }
                else
                {
                    onWebSocketMessageReceived(this, e);
                }
            });
            ws.OnClose += (s, e) => CurHandler.postAction(() =>
            {
                if (ws != mWebSocket)
                {
                    return;
                }
                // Cleared before the hook runs so reconnect, which needs mWebSocket to be null,
                // can open a new socket.
                mWebSocket = null;
                WSError error = ToWSError(e.Code);
                logger.Info(string.Format("closed, code={0}, reason={1}", e.Code, e.Reason));
                onWSDisconnectedHandle(error, e.Reason);
                scheduleReconnect(error);
            });
            // Errors are only logged; any reconnect follows from the close event, not from here.
            ws.OnError += (s, e) => logger.Error("websocket error: " + e.Message, e.Exception);

            // Stored before Connect starts, so events this socket posts pass the check when they
            // run.
            mWebSocket = ws;
            // Connect blocks until the handshake ends, so it runs off the handler thread; a
            // failure there is only logged.
            Task.Run(() =>
            {
                try
                {
                    ws.Connect();
                }
                catch (Exception e)
                {
                    logger.Error("connect failed", e);
                }
            });
        }

        /// <summary>
        /// No reconnect after a close asked for, nor when the server refuses this client (bad
        /// security key, login from another device, locked device).
        /// </summary>
        private void scheduleReconnect(WSError error)
        {
            // A stop or one of the listed refusals ends the retries; every other error, E_NOERROR
            // and E_UNKOWN included, reconnects.
            if (mStopped || error == WSError.E_INVALIDATE_SECURITY_KEY || error == WSError.E_LOGIN_FROM_OTHER_DEVICE
                || error == WSError.E_LOCKED_DEVICE)
            {
                return;
            }
            mReconnectTimer?.Dispose();
            // Due time ReconnectDelayMs and period Timeout.Infinite make the timer fire once; the
            // reconnect itself runs on CurHandler.
            mReconnectTimer = new Timer(_ => CurHandler.postAction(reconnect), null, ReconnectDelayMs, Timeout.Infinite);
        }

        private void reconnect()
        {
            // A timer and a network event that both fire are serialized on CurHandler; the first
            // opens a socket and the second then finds mWebSocket set and does nothing.
            if (!mStopped && mWebSocket == null)
            {
                open();
            }
        }

        private void OnNetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
        {
            // Only the network coming back is acted on; a loss is left to the socket's own close
            // event.
            if (e.IsAvailable)
            {
                CurHandler.postAction(() =>
                {
                    onNetWorkisAvailable();
                    reconnect();
                });
            }
        }

        /// <summary>
        /// Close code (WSStateCode) to WSError.
        /// </summary>
        private static WSError ToWSError(ushort code)
        {
            // The close code is cast straight to WSStateCode; a value with no case below gives
            // E_UNKOWN.
            switch ((WSStateCode)code)
            {
                case WSStateCode.NORMAL_CLOSE:
                    return WSError.E_NOERROR;
                case WSStateCode.CONNECT_EXCEPTION_CLOSE:
                    return WSError.E_NO_NEWTWORK;
                case WSStateCode.SIGNAL_MSG_TIMEOUT:
                    return WSError.E_KEEPALIVE_TIMEOUT;
                case WSStateCode.INVALID_SECURITY_KEY:
                    return WSError.E_INVALIDATE_SECURITY_KEY;
                case WSStateCode.NEW_CONNECTION_FROM_ANOTHER_DEVICE:
                    return WSError.E_LOGIN_FROM_OTHER_DEVICE;
                case WSStateCode.LOCKED_DEVICE:
                    return WSError.E_LOCKED_DEVICE;
                case WSStateCode.REINVITE:
                    return WSError.E_REINVITE;
                default:
                    return WSError.E_UNKOWN;
            }
        }

        /// <summary>
        /// This machine's address on the route to the server (no packet is sent).
        /// </summary>
        private string GetLocalIP(Uri uri)
        {
            try
            {
                // A UDP connect fixes the local endpoint the system would use for this host and
                // port.
                using (Socket socket = new Socket(SocketType.Dgram, ProtocolType.Udp))
                {
                    socket.Connect(uri.Host, uri.Port);
                    IPAddress address = ((IPEndPoint)socket.LocalEndPoint).Address;
                    return (address.IsIPv4MappedToIPv6 ? address.MapToIPv4() : address).ToString();
                }
            }
            catch (Exception e)
            {
                logger.Info("local address unknown: " + e.Message);
                // A host that cannot be resolved or reached gives an empty string, which becomes
                // the address passed to onWebSocketOpenedHandle.
                return string.Empty;
            }
        }
    }
}
