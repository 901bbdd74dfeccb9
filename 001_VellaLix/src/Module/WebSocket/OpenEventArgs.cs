using System;

namespace VellaLix.Module.WebSocket
{
    /// <summary>
    /// The websocket is open; LocalIP is this machine's address on the route to the server.
    /// </summary>
    public class OpenEventArgs : EventArgs
    {
        public OpenEventArgs(string localIP)
        {
            LocalIP = localIP;
        }

        public string LocalIP { get; }
    }
}
