using System;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using VellaLix.Module.DataCenter;
using VellaLix.Module.Log;

namespace VellaLix.Module.WebSocket
{
    /// <summary>
    /// Handles the notifications of the access server, JSON objects with a "subtype". Real-time
    /// notifications also carry a "floor", their sequence number: the highest floor handled is kept
    /// in the database (and acknowledged by AccessMgr), and one at or below it is a repeat and is
    /// not passed on again.
    /// </summary>
    internal class NotificationMgr
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(NotificationMgr));

        private readonly IAccessMgrCallbacks mCallbacks;
        private readonly IDatabaseMgr mDbMgr;

        public NotificationMgr(RestAPI.RestAPI restAPI, IAccessMgrCallbacks callbacks, LogUploader logUploader, IDatabaseMgr dbMgr)
        {
            mCallbacks = callbacks;
            mDbMgr = dbMgr;
        }

        public void handleBusinessNotification(string message)
        {
            JObject notification = Parse(message);
            if (notification == null)
            {
                return;
            }
            mCallbacks.onAccessServerNotification((string)notification["subtype"], message);
        }

        public void handleRealNotificaton(string message)
        {
            JObject notification = Parse(message);
            if (notification == null)
            {
                return;
            }
            long floor = notification.Value<long?>("floor") ?? 0;
            if (floor > 0)
            {
                if (floor <= mDbMgr.getNotificationFloor())
                {
                    log.Info("repeated notification, floor=" + floor);
                    return;
                }
                mDbMgr.updateNotificationFloor(floor);
            }
            mCallbacks.onAccessServerNotification((string)notification["subtype"], message);
        }

        private static JObject Parse(string message)
        {
            try
            {
                return JObject.Parse(message);
            }
            catch (JsonException e)
            {
                log.Info("notification is not a JSON object: " + e.Message);
                return null;
            }
        }
    }
}
