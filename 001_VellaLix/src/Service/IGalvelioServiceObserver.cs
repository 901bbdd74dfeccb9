using VellaLix.Module.RestAPI;
using VellaLix.Module.WebSocket;

namespace VellaLix.Service
{
    /// <summary>
    /// What the service reports to the program: the REST results, the access server's events and
    /// the drawing-board (annotation and whiteboard) events.
    /// </summary>
    public interface IGalvelioServiceObserver : IRestAPICallBacks, IAccessMgrCallbacks, IAnnotationMgrCallbacks, IWhiteboardMgrCallbacks
    {
    }
}
