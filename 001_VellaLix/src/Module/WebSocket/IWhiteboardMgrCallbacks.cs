/*
 * Whiteboard events with the same shape as IAnnotationMgrCallbacks: connection status, open with
 * width and height, close, the answer to this client's line, clearing of all lines, and a command
 * from another participant.
 */
using VellaLix.Service.Types;

namespace VellaLix.Module.WebSocket
{
    /// <summary>
    /// Events of the whiteboard drawing board.
    /// </summary>
    public interface IWhiteboardMgrCallbacks
    {
        void onWhiteboardServerConnChanged(WSConnectionStatus status);

        void onWhiteboardOpened(int width, int height);

        void onWhiteboardClosed();

        void onWhiteboardLineDrawed(DrawLineResponseData data);

        void onWhiteboardAllLinesCleared();

        void onWhiteboardNotifyRecved(NotifyRecvedCommandMetaData data);
    }
}
