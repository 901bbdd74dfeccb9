using VellaLix.Module.RestAPI;
using VellaLix.Module.WebSocket;
using VellaLix.Service.Types;

namespace VellaLix.Service
{
    /// <summary>
    /// What the service reports to the program: the REST results, the access server's events and
    /// the drawing-board (annotation and whiteboard) events.
    /// </summary>
    public interface IGalvelioServiceObserver : IRestAPICallBacks, IAccessMgrCallbacks
    {
        void onAnnotationServerConnChanged(WSConnectionStatus status);
        void onAnnotationOpened(int width, int height);
        void onAnnotationClosed();
        void onAnnotationLineDrawed(DrawLineResponseData data);
        void onAnnotationAllLinesCleared();
        void onAnnotationNotifyLineRecved(NotifyRecvedCommandMetaData data);

        void onWhiteboardServerConnChanged(WSConnectionStatus status);
        void onWhiteboardOpened(int width, int height);
        void onWhiteboardClosed();
        void onWhiteboardLineDrawed(DrawLineResponseData data);
        void onWhiteboardAllLinesCleared();
        void onWhiteboardNotifyRecved(NotifyRecvedCommandMetaData data);
    }
}
