using System;
using System.Collections.Generic;
using VellaLix.Module.RestAPI;
using VellaLix.Service.RestAPI.Rx;

namespace VellaLix.Service
{
    /// <summary>
    /// The library's service: the REST client (every REST job through RestAPI), login and logout,
    /// the access server connection that a login starts, and the drawing-board events.
    /// </summary>
    public interface IGalvelioService
    {
        Module.RestAPI.RestAPI RestAPI { get; }

        AnnotationEventConverter AnnotationEvents { get; }

        WhiteboardEventConverter WhiteboardEvents { get; }

        /// <summary>
        /// The meeting cloud to use, e.g. mServerAddress = "http://127.0.0.1:8080".
        /// </summary>
        void setServerAddress(DBAddressInfo info);

        /// <summary>
        /// Result in IGalvelioServiceObserver.onRestLoginResult; on success the access server is
        /// connected.
        /// </summary>
        void login(string account, string password);

        void logout();

        IObservable<RxHttpResult<List<CloudMeetingRoom>>> getCloudMeetingList();

        void sendSignalMessage(byte[] message, bool isSurv);

        void shutdown();
    }
}
