using VellaLix.Service.Types;
using VellaLix.Service.WebSocket;

namespace VellaLix.Module.WebSocket
{
    /// <summary>
    /// What the access server connection reports to the program.
    /// </summary>
    public interface IAccessMgrCallbacks
    {
        void onAccessServerConnChanged(WSConnectionStatus status);

        /// <summary>
        /// A call-signalling frame (isSurv: a surveillance frame), with its header bytes.
        /// </summary>
        void onAccessServerCallMsgReceived(byte[] data, bool isSurv);

        void onAccessServerUnmuteQuery(UnmuteQuery query);

        /// <summary>
        /// A business or real-time notification: its subtype and the whole JSON text.
        /// </summary>
        void onAccessServerNotification(string subtype, string content);

        void onNetWorkisAvailable();
    }
}
