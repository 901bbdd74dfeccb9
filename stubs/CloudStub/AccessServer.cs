// Stand-in for the meeting cloud's access server: the WebSocket at /websocket/message whose binary
// frames are [component byte][extension byte][UTF-8 body]. It records what clients send and lets a
// test push frames to the connected clients.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

namespace CloudStub
{
    public class AccessServer
    {
        public const int InvalidSecurityKey = 4003;
        public const int REAL_NOTIFICATION = 3;

        private class Connection
        {
            public WebSocket Socket;
            public long UserId;
            public readonly SemaphoreSlim SendLock = new SemaphoreSlim(1, 1);
        }

        private readonly CloudStore mStore;
        private readonly ConcurrentDictionary<Connection, bool> mConnections = new ConcurrentDictionary<Connection, bool>();

        public AccessServer(CloudStore store)
        {
            mStore = store;
        }

        public async Task Handle(HttpContext context)
        {
            if (!context.WebSockets.IsWebSocketRequest)
            {
                context.Response.StatusCode = 400;
                return;
            }
            mStore.ConnectQueries.Enqueue(context.Request.QueryString.Value);
            WebSocket socket = await context.WebSockets.AcceptWebSocketAsync();
            Session session = mStore.FindSession(context.Request.Query["securityKey"]);
            if (session == null)
            {
                try
                {
                    await socket.CloseAsync((WebSocketCloseStatus)InvalidSecurityKey, "invalid security key", CancellationToken.None);
                }
                catch (WebSocketException)
                {
                }
                return;
            }
            var conn = new Connection { Socket = socket, UserId = session.Account.Id };
            mConnections[conn] = true;
            try
            {
                var buffer = new byte[8192];
                while (socket.State == WebSocketState.Open)
                {
                    using var frame = new MemoryStream();
                    WebSocketReceiveResult r;
                    do
                    {
                        r = await socket.ReceiveAsync(buffer, CancellationToken.None);
                        frame.Write(buffer, 0, r.Count);
                    } while (!r.EndOfMessage);
                    if (r.MessageType == WebSocketMessageType.Close)
                    {
                        if (socket.State == WebSocketState.CloseReceived)
                            await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
                        break;
                    }
                    var received = new ReceivedFrame { UserId = conn.UserId, Data = frame.ToArray() };
                    mStore.Frames.Enqueue(received);
                    if (received.Component == REAL_NOTIFICATION)
                        RecordAck(received.Body);
                }
            }
            catch (WebSocketException)
            {
            }
            finally
            {
                bool ignored;
                mConnections.TryRemove(conn, out ignored);
            }
        }

        /// <summary>
        /// An ACK frame {"subtype":"ACK","floor":N} tells up to which floor the client has the
        /// real-time notifications.
        /// </summary>
        private void RecordAck(string body)
        {
            try
            {
                var json = JsonNode.Parse(body);
                if ((string)json?["subtype"] == "ACK")
                    mStore.AckedFloor = (long)json["floor"];
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Sends a real-time notification: it gets the next floor of the store.
        /// </summary>
        public Task<int> PushNotification(string subtype, JsonNode content)
        {
            long floor = Interlocked.Increment(ref mStore.Floor);
            var message = new JsonObject { ["subtype"] = subtype, ["floor"] = floor, ["content"] = content?.DeepClone() };
            return Push(REAL_NOTIFICATION, message.ToJsonString());
        }

        /// <summary>
        /// Sends one binary frame to every open connection; returns how many got it.
        /// </summary>
        public async Task<int> PushRaw(byte[] frame)
        {
            int sent = 0;
            foreach (var conn in mConnections.Keys.ToList())
            {
                await conn.SendLock.WaitAsync();
                try
                {
                    if (conn.Socket.State != WebSocketState.Open)
                        continue;
                    await conn.Socket.SendAsync(frame, WebSocketMessageType.Binary, true, CancellationToken.None);
                    sent++;
                }
                catch (WebSocketException)
                {
                }
                finally
                {
                    conn.SendLock.Release();
                }
            }
            return sent;
        }

        public Task<int> Push(int component, string body)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            byte[] frame = new byte[bytes.Length + 2];
            frame[0] = (byte)component;
            frame[1] = 0;
            Array.Copy(bytes, 0, frame, 2, bytes.Length);
            return PushRaw(frame);
        }

        /// <summary>
        /// Closes every connection with the given close code, as the cloud does when it drops a client.
        /// </summary>
        public async Task Drop(int code, string reason)
        {
            foreach (var conn in mConnections.Keys.ToList())
            {
                await conn.SendLock.WaitAsync();
                try
                {
                    if (conn.Socket.State == WebSocketState.Open)
                        await conn.Socket.CloseOutputAsync((WebSocketCloseStatus)code, reason, CancellationToken.None);
                }
                catch (WebSocketException)
                {
                }
                finally
                {
                    conn.SendLock.Release();
                }
            }
        }
    }
}
