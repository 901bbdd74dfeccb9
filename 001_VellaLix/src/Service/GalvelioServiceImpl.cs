/*
 * Builds the library's parts in its constructor and sits between them and the program's observer.
 * The REST client and AccessMgr both get this object as their callback, and the callbacks are
 * handed on unchanged to the observer. The login result alone adds a step: when the login
 * succeeded and the service is not shut down, connectAccessServer is posted to HttpConnector's
 * worker. The annotation and whiteboard converters are given the observer itself, so their events
 * bypass this object. logout and shutdown undo a login by disconnecting the access server and then
 * sending the REST logout that fits the device type.
 */
using System;
using System.Collections.Generic;
using log4net;
using VellaLix.Module.DataCenter;
using VellaLix.Module.Log;
using VellaLix.Module.RestAPI;
using VellaLix.Module.WebSocket;
using VellaLix.Service.RestAPI.Rx;
using VellaLix.Service.Types;
using VellaLix.Service.WebSocket;
using VellaLix.Utils.Common;

namespace VellaLix.Service
{
    /// <summary>
    /// Joins the library's parts: the REST client and the access server connection report to this
    /// object, which hands every report on to the program's observer. A successful login connects
    /// the access server at the address of the server config the login fetched.
    /// </summary>
    public class GalvelioServiceImpl : IGalvelioService, IRestAPICallBacks, IAccessMgrCallbacks
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(GalvelioServiceImpl));

        private readonly IGalvelioServiceObserver mObserver;
        /// <summary>
        /// Chooses which REST logout logout sends.
        /// </summary>
        private readonly WinDeviceType mDeviceType;
        /// <summary>
        /// One database manager is shared by the REST client and AccessMgr.
        /// </summary>
        private readonly IDatabaseMgr mDbMgr;
        private readonly AccessMgr mAccessMgr;

        public GalvelioServiceImpl(IGalvelioServiceObserver observer, string appDataPath, bool bDevEnv, WinDeviceType deviceType,
            int maxRecvVideoStreams, bool useHwCodec, bool forceBaseRender)
        {
            log.Info(string.Format("create service: devEnv={0}, deviceType={1}, maxRecvVideoStreams={2}, useHwCodec={3}, forceBaseRender={4}",
                bDevEnv, deviceType, maxRecvVideoStreams, useHwCodec, forceBaseRender));
            mObserver = observer;
            mDeviceType = deviceType;
            // Set before any part is built, so the requests they make name this device type
            // through HttpConnector.GetGatewayClientType.
            HttpConnector.ClientDeviceType = deviceType;
            mDbMgr = new DatabaseMgr(appDataPath);
            RestAPI = new Module.RestAPI.RestAPI(this, mDbMgr, deviceType, new WinXYSDK.WinXYSDK());
            // Needs RestAPI, so it is created after it; it reports back to this object through
            // IAccessMgrCallbacks.
            mAccessMgr = new AccessMgr(RestAPI, new LogUploader(), mDbMgr, this, deviceType);
            AnnotationEvents = new AnnotationEventConverter(observer);
            WhiteboardEvents = new WhiteboardEventConverter(observer);
        }

        /// <summary>
        /// Set by shutdown and never cleared; a login result arriving after it no longer connects
        /// the access server.
        /// </summary>
        public bool IsShutdown { get; private set; }

        public Module.RestAPI.RestAPI RestAPI { get; }

        public AnnotationEventConverter AnnotationEvents { get; }

        public WhiteboardEventConverter WhiteboardEvents { get; }

        public void setServerAddress(DBAddressInfo info)
        {
            RestAPI.setServerAddress(info);
        }

        public void login(string account, string password)
        {
            // Nothing comes back here; the REST client calls onRestLoginResult below, which queues
            // the access server connect and then tells the observer.
            RestAPI.Login(account, password, null);
        }

        public void logout()
        {
            mAccessMgr.disconnect();
            // APPSDK devices end the session with sdkLogout; every other device type uses
            // anonymousLogout.
            if (mDeviceType == WinDeviceType.APPSDK)
            {
                RestAPI.sdkLogout();
            }
            else
            {
                RestAPI.anonymousLogout();
            }
        }

        public IObservable<RxHttpResult<List<CloudMeetingRoom>>> getCloudMeetingList()
        {
            return RestAPI.AccountAPI.GetCloudMeetingList();
        }

        public void sendSignalMessage(byte[] message, bool isSurv)
        {
            mAccessMgr.sendSignalMessage(message, isSurv);
        }

        public void shutdown()
        {
            // logout runs before the flag is set; from then on a late login success does not
            // connect the access server.
            logout();
            IsShutdown = true;
        }

        /// <summary>
        /// Runs on the REST worker after the requests the login queued, so the server config is in
        /// place by then.
        /// </summary>
        private void connectAccessServer()
        {
            Uri uri = RestAPI.mUris.getPushServerUri();
            if (uri == null)
            {
                // A null address only logs; nothing retries here, so the access server stays down
                // until the next successful login.
                log.Info("no server config, access server not connected");
                return;
            }
            // AbsoluteUri turns the Uri back into text for AccessMgr.connect.
            mAccessMgr.connect(uri.AbsoluteUri);
        }

        #region IRestAPICallBacks
        void IRestAPICallBacks.onRestLoginResult(object data, RestAPIResults result)
        {
            // A failed login, or one finishing after shutdown, goes to the observer without
            // connecting.
            if (result == RestAPIResults.NoError && !IsShutdown)
            {
                // The connect waits behind the requests already queued on that worker, and the
                // observer is told right after the post without waiting for it.
                HttpConnector.postRunAction(connectAccessServer);
            }
            mObserver.onRestLoginResult(data, result);
        }

        /// <summary>
        /// The remaining REST callbacks hold no logic of their own: each passes its arguments to
        /// the observer method of the same name.
        /// </summary>
        void IRestAPICallBacks.onRestResponseWith401Error()
        {
            mObserver.onRestResponseWith401Error();
        }

        void IRestAPICallBacks.onRestUserProfileChanged(UserProfile userProfile, object userInEnterprise, UserDevice userDevice, string securityKey, bool admin, bool isUpdate)
        {
            mObserver.onRestUserProfileChanged(userProfile, userInEnterprise, userDevice, securityKey, admin, isUpdate);
        }

        void IRestAPICallBacks.onRestCallUrlInfo(CallInfoType type, CallUrlInfoResponse info, RestAPIResults result)
        {
            mObserver.onRestCallUrlInfo(type, info, result);
        }

        void IRestAPICallBacks.onRestSDKUserResponse(SDKUserResponse response, RestAPIResults result)
        {
            mObserver.onRestSDKUserResponse(response, result);
        }

        void IRestAPICallBacks.onRestSDKConferenceResponse(SDKConferenceResponse response, RestAPIResults result)
        {
            mObserver.onRestSDKConferenceResponse(response, result);
        }

        void IRestAPICallBacks.onRestGetDefaultSite(AutonetTestServer server, RestAPIResults result)
        {
            mObserver.onRestGetDefaultSite(server, result);
        }

        void IRestAPICallBacks.onRestGetMeetingNum(CloudMeetingNum meetingNum, RestAPIResults result)
        {
            mObserver.onRestGetMeetingNum(meetingNum, result);
        }

        void IRestAPICallBacks.onRestGetZoneDomain(string domain, RestAPIResults result)
        {
            mObserver.onRestGetZoneDomain(domain, result);
        }

        void IRestAPICallBacks.onRestEndMeeting(EndMeetingResponse response, RestAPIResults result)
        {
            mObserver.onRestEndMeeting(response, result);
        }

        void IRestAPICallBacks.onRestMultiConfig(MultiConfig config, RestAPIResults result)
        {
            mObserver.onRestMultiConfig(config, result);
        }

        void IRestAPICallBacks.onRestEnhancePasswordConfig(bool enhancePassword)
        {
            mObserver.onRestEnhancePasswordConfig(enhancePassword);
        }

        void IRestAPICallBacks.onRestDeviceStateResponse(RestAPIResults result)
        {
            mObserver.onRestDeviceStateResponse(result);
        }

        void IRestAPICallBacks.onRestBaseInfo(bool virtualCellPhone)
        {
            mObserver.onRestBaseInfo(virtualCellPhone);
        }

        void IRestAPICallBacks.onRestMakeCallBaseInfo(MakeCallBaseInfo baseInfo, RestAPIResults result)
        {
            mObserver.onRestMakeCallBaseInfo(baseInfo, result);
        }

        void IRestAPICallBacks.onRefreshTokenResult(object token, RestAPIResults result)
        {
            mObserver.onRefreshTokenResult(token, result);
        }
        #endregion

        #region IAccessMgrCallbacks
        void IAccessMgrCallbacks.onAccessServerConnChanged(WSConnectionStatus status)
        {
            // Access server events are forwarded unchanged, on whatever thread AccessMgr raises
            // them.
            mObserver.onAccessServerConnChanged(status);
        }

        void IAccessMgrCallbacks.onAccessServerCallMsgReceived(byte[] data, bool isSurv)
        {
            mObserver.onAccessServerCallMsgReceived(data, isSurv);
        }

        void IAccessMgrCallbacks.onAccessServerUnmuteQuery(UnmuteQuery query)
        {
            mObserver.onAccessServerUnmuteQuery(query);
        }

        void IAccessMgrCallbacks.onAccessServerNotification(string subtype, string content)
        {
            mObserver.onAccessServerNotification(subtype, content);
        }

        void IAccessMgrCallbacks.onNetWorkisAvailable()
        {
            // A pass-through only; no reconnect is started from here.
            mObserver.onNetWorkisAvailable();
        }
        #endregion
    }
}
