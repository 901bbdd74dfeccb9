/*
 * Runs the access-server WebSocket link. It registers the client after each open, frames outgoing
 * JSON text, and routes incoming binary frames either to call callbacks or to notification
 * handlers. Each text frame is one component byte, one extension byte, then UTF-8 text, while
 * signaling frames pass through as they are in both directions. Sends are posted onto CurHandler,
 * and open, disconnect and data events arrive through the WebSocketBase overrides. The disconnect
 * code and message are stored and sent with the next registration, and a first-connect flag adds a
 * start marker to the URI until the first successful open.
 */
using log4net;
using VellaLix.Module.DataCenter;
using VellaLix.Module.Log;
using VellaLix.Module.RestAPI;
using VellaLix.Module.WebSocket;
using VellaLix.Service.Types;
using VellaLix.Service.WebSocket;
using VellaLix.Utils;
using VellaLix.Utils.Common;
using System;
using System.Device.Location;
using System.Management;
using WebSocketSharp;

namespace VellaLix.Module.WebSocket
{
    class AccessMgr : WebSocketBase
    {
        /// <summary>
        /// Component codes carried in the first byte of each frame; onMessage dispatches on them
        /// and wsSendMessage writes them.
        /// </summary>
        public const int WS_MESSAGE_ECHO = 0;
        public const int WS_MESSAGE_SIGNALING = 1;
        public const int WS_MESSAGE_BUSINESS = 2;
        public const int WS_MESSAGE_REAL_NOTIFICATION = 3;
        public const int WS_MESSAGE_SURV = 4;
        public const int WS_MESSAGE_CONFERENCR_CONTROL = 9;
        public const int WS_MESSAGE_BIND = 20;

        public const int WS_MESSAGE_DEBUG = 200; // 调试
        public const int WS_MESSAGE_AUTOTEST = 201; // 自动化测试

        /// <summary>
        /// Second-byte value meaning the payload has no extension; inbound non-call frames with any
        /// other value here are dropped.
        /// </summary>
        private const byte NO_EXT = 0;

        private IAccessMgrCallbacks mCallbacks = null;
        private NotificationMgr mNotificationMgr = null;
        private ConfMgmtNotificationMgr mConfMgmtNotificationMgr = null;
        private IDatabaseMgr mDbMgr = null;
        private WinDeviceType mDevType;
        private RestAPI.RestAPI mRestAPI = null;

        // last disconnect code of websocket 
        private WSError mLastDisconnectCode = WSError.E_INIT;
        // last disconnect message of websocket
        private string mLastDisconnectMessage = string.Empty;
        /// <summary>
        /// Cleared in onWebSocketOpenedHandle, so only connections made before the first successful
        /// open get the start marker from getConnectUri.
        /// </summary>
        private bool mIsFirstConnect = true;

        /// <summary>
        /// Both notification managers are built here and share the callbacks object with this
        /// class; NotificationMgr also receives the REST client, the log uploader and the database.
        /// </summary>
        public AccessMgr(RestAPI.RestAPI restAPI, LogUploader mLogMgr, IDatabaseMgr dbMgr, IAccessMgrCallbacks callbacks, WinDeviceType devType) : base("AccessMgr")
        {
            mCallbacks = callbacks;
            mDbMgr = dbMgr;
            mDevType = devType;
            mRestAPI = restAPI;
            mNotificationMgr = new NotificationMgr(restAPI, callbacks, mLogMgr, mDbMgr);
            mConfMgmtNotificationMgr = new ConfMgmtNotificationMgr(callbacks);
        }

        ~AccessMgr()
        {
        }

        /// <summary>
        /// 发送注册请求
        /// </summary>
        public void register(RegisterVersionInfo registerVerionInfo)
        {
            // Runs on the handler, so the device fields, location and disconnect details are read
            // and sent in order with other queued sends. The caller must already have set innerIp,
            // since the MAC lookup matches on it.
            CurHandler.postAction(() =>
            {
                registerVerionInfo.floor = mDbMgr.getNotificationFloor();
                registerVerionInfo.hwVersion = SysInfoUtil.getManufacturer();
                registerVerionInfo.sysType = "Windows";
                registerVerionInfo.appType = GetDevType(mDevType);
                registerVerionInfo.osVersion = SysInfoUtil.GetOsVersion();
                registerVerionInfo.version = VersionUtil.getSoftwareVersion();
                // These carry the code and reason stored by the previous disconnect; before any
                // disconnect they hold E_INIT and an empty string.
                registerVerionInfo.lastDisconnectCode = (int)mLastDisconnectCode;
                registerVerionInfo.lastDisconnectMessage = mLastDisconnectMessage;

                // Coordinates are set only when the REST client returns a known position;
                // otherwise latitude and longitude keep their defaults.
                GeoCoordinate point = mRestAPI.GetGeoCoordinate();
                registerVerionInfo.macAddress = GetMacAddress(registerVerionInfo.innerIp);
                if (point != null && !point.IsUnknown)
                {
                    registerVerionInfo.latitude = point.Latitude;
                    registerVerionInfo.longitude = point.Longitude;
                }

                if (registerVerionInfo.hwVersion.Length <= 0)
                {
                    registerVerionInfo.hwVersion = SysInfoUtil.getModelName();
                }

                //客户化
                registerVerionInfo.cutsomKey = (mDevType == WinDeviceType.PC_CLIENT)?
                    VersionUtil.CustomerizedKey:string.Empty;

                // The registration is serialized twice: once Base64-wrapped for the log, and once
                // for the frame sent with the real-notification component.
                logger.Info("handle BS_WS_REGISTER, versionInfos = " + LogUtil.Base64Log(JsonUtil.toJson(registerVerionInfo)));
                wsSendMessage(WS_MESSAGE_REAL_NOTIFICATION, JsonUtil.toJson(registerVerionInfo));
            });
        }

        public void sendSignalMessage(byte[] message, bool isSurv)
        {
            // Signal frames are sent exactly as given, without the component and extension header
            // that the string overload adds.
            CurHandler.postAction(() =>
            {
                wsSendMessage(message);
            });
        }

        public void sendNotificationAck(string ack)
        {
            CurHandler.postAction(() =>
            {
                // The ack is wrapped in a real-notification frame, the same component onMessage
                // received the notification on.
                wsSendMessage(WS_MESSAGE_REAL_NOTIFICATION, ack);
            });
        }

        /// <summary>
        /// 获取连接URI
        /// </summary>
        /// <returns></returns>
        public override string getConnectUri()
        {
            // Example: a base URI ending in ?id=7 becomes ?id=7&start=true on the first connect. A
            // null base URI is returned unchanged.
            string connectUri = base.getConnectUri();
            if (connectUri != null && mIsFirstConnect == true)
            {
                connectUri = connectUri + "&start=true";
            }
            return connectUri;
        }


        /// <summary>
        /// Receives the decoded text of non-call frames from onWebSocketDataReceived. Echo, debug,
        /// autotest and bind frames are accepted and dropped, and unknown codes are only logged.
        /// </summary>
        public void onMessage(int component, string message)
        {
            logger.Info("onWSMessage, category(" + component + "), msg:" + LogUtil.Base64Log(message));

            switch (component)
            {
                case WS_MESSAGE_BUSINESS:
                    //这个用于notification.refresh，与POST和PUT对应，回复requestId
                    mNotificationMgr.handleBusinessNotification(message);
                    break;
                case WS_MESSAGE_REAL_NOTIFICATION:
                    mNotificationMgr.handleRealNotificaton(message);
                    // The floor is read after the notification has been handled, so the ack
                    // reports whatever floor the database holds at that point; with floor 42 the
                    // ack is {"subtype":"ACK", "floor": 42 }.
                    string ack = "{\"subtype\":\"ACK\", \"floor\": " + mDbMgr.getNotificationFloor() + " }";
                    sendNotificationAck(ack);
                    break;

                case WS_MESSAGE_CONFERENCR_CONTROL:
                    mConfMgmtNotificationMgr.HandleNotification(message);
                    break;
                case WS_MESSAGE_ECHO:
                    break;
                case WS_MESSAGE_DEBUG:
                    break;
                case WS_MESSAGE_AUTOTEST:
                    break;
                case WS_MESSAGE_BIND:
                    break;
                default:
                    logger.Info("ignore message because no message to support code=" + component);
                    break;
            }
        }

        /// <summary>
        /// Builds the frame as component, NO_EXT, then the UTF-8 bytes. For component 3 and text
        /// "ok" that is 3, 0, 'o', 'k', four bytes in all. Null or empty text sends nothing.
        /// </summary>
        private void wsSendMessage(int component, string s)
        {
            if (s == null)
                return;

            int searchResult = -1;
            // 不打印含加密信息的消息
            searchResult = s.IndexOf("crypto");
            if (searchResult < 0)
            {
                logger.Info(string.Format("send message component={0}, content={1}", component, LogUtil.Base64Log(s)));
            }

            byte[] messageBody = System.Text.Encoding.UTF8.GetBytes(s);
            if (messageBody == null || messageBody.Length == 0)
                return;

            byte[] content = new byte[messageBody.Length + 2];
            content[0] = (byte)component;
            content[1] = NO_EXT;
            
            Array.Copy(messageBody, 0, content, 2, messageBody.Length);
            Send(content, 0, content.Length);
        }

        /// <summary>
        /// Sends a pre-built frame as it is; an empty array is skipped.
        /// </summary>
        private void wsSendMessage(byte[] byteArray)
        {
            logger.Info(string.Format("====> send signal ByteArray length : {0}", byteArray.Length));

            if (byteArray != null && byteArray.Length == 0)
                return;
            Send(byteArray, 0, byteArray.Length);
        }

        /// <summary>
        /// Queries WMI adapter configurations and returns the MAC of the first IP-enabled adapter
        /// whose address list holds a string exactly equal to ip, or an empty string when none
        /// match. Each adapter object is disposed after it is checked.
        /// </summary>
        private string GetMacAddress(string ip)
        {
            using ManagementClass mac = new ManagementClass("Win32_NetworkAdapterConfiguration");
            using ManagementObjectCollection moc = mac.GetInstances();
            foreach (ManagementObject mo in moc)
            {
                using (mo)
                {
                    if ((bool)mo["IPEnabled"] == true)
                    {
                        string[] adds = mo["IPAddress"] as string[];
                        if(adds!= null)
                        {
                            foreach(string add in adds)
                            {
                                if (add == ip)
                                {
                                    return mo["MacAddress"].ToString();
                                }
                            }
                        }
                    }
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// websocket 连接成功事件处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        protected override void onWebSocketOpenedHandle(object sender, OpenEventArgs args)
        {
            string ipAddress = args.LocalIP;
            // Only these four device types register. Other types still report the connection and
            // start the connect test.
            if(mDevType == WinDeviceType.PC_CLIENT ||
                mDevType == WinDeviceType.APPSDK ||
                mDevType == WinDeviceType.PC_ASSISTANT ||
                mDevType == WinDeviceType.DISPATCHER_CLIENT)
            {
                RegisterVersionInfo info = new RegisterVersionInfo();
                info.innerIp = ipAddress;
                info.address = ipAddress;
                register(info);
            }

            // Reports the open, with the local IP, to the callbacks, then asks the REST client to
            // run its connect test.
            WSConnectionStatus status = new WSConnectionStatus(true, WSError.E_NOERROR, ipAddress);
            mCallbacks.onAccessServerConnChanged(status);

            mRestAPI.connectTestRun();

            // Set last, so getConnectUri for this connection already carried the start marker and
            // later reconnects do not.
            mIsFirstConnect = false;
        }

        /// <summary>
        /// Maps the device type to the appType string sent at registration. PC_ASSISTANT and
        /// DISPATCHER_CLIENT, which also register, fall into the default.
        /// </summary>
        private string GetDevType(WinDeviceType devType)
        {
            string str = string.Empty;
            switch (devType)
            {
                case WinDeviceType.PC_CLIENT:
                    str = "csharp_app";
                    break;
                case WinDeviceType.APPSDK:
                    str = "csharp_sdk";
                    break;
                default:
                    str = "csharp_unkonwn";
                    break;
            }
            return str;
        }

        /// <summary>
        /// Reports the loss with an empty IP, and keeps its code and message for the next register.
        /// </summary>
        protected override void onWSDisconnectedHandle(WSError code, string reason)
        {
            mLastDisconnectCode = code;
            mLastDisconnectMessage = reason;
            WSConnectionStatus status = new WSConnectionStatus(false,code, string.Empty);
            mCallbacks.onAccessServerConnChanged(status);
        }

        protected override void onWebSocketDataReceived(object sender, MessageEventArgs args)
        {
            byte[] data = args.RawData;
            // The first byte selects the route. Signaling frames and frames starting with 0xE1 go
            // to the call callback with the surveillance flag false, and surveillance frames go
            // with it true; each passes the whole array, header included.
            int component = (data[0] & 0xFF);
            if ( component == 0xE1 || component == WS_MESSAGE_SIGNALING) //extend flag, audio, video
            {
                // 音视频传输比较敏感
                mCallbacks.onAccessServerCallMsgReceived(data, false);
            }
            else if (component == WS_MESSAGE_SURV)
            {
                mCallbacks.onAccessServerCallMsgReceived(data, true);
            }
            else
            {
                // Other frames are decoded as text only when the second byte is NO_EXT, and frames
                // with any other extension byte are dropped without logging. The text starts at
                // offset 2, after the header.
                int ext = (data[1] & 0xFF);
                if (ext == NO_EXT)
                {
                    try
                    {
                        string messageStr = System.Text.Encoding.UTF8.GetString(data, 2, data.Length - 2);
                        onMessage(component, messageStr);
                    }
                    catch (System.Text.DecoderFallbackException e)
                    {
                        logger.Error("ignore message because unsupported UTF8:", e);
                    }
                }
            }  
        }

        /// <summary>
        /// Does nothing; all inbound routing happens in onWebSocketDataReceived.
        /// </summary>
        protected override void onWebSocketMessageReceived(object sender, MessageEventArgs args)
        {
        }

        protected override void onNetWorkisAvailable()
        {
            // Forwards the base class's network-available event straight to the callbacks.
            mCallbacks.onNetWorkisAvailable();
        }
    }
}
