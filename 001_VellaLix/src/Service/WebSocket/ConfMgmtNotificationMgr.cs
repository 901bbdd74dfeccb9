/*
 * Dispatches conference-control messages by their "key" field to handlers registered at
 * construction. Each handler's parameter type is read by reflection, the "value" field is
 * converted to that type, and the handler is invoked dynamically.
 */
using System;
using System.Collections.Generic;
using log4net;
using Newtonsoft.Json.Linq;
using VellaLix.Module.WebSocket;
using VellaLix.Utils.Common;
using VellaLix.Utils;

namespace VellaLix.Service.WebSocket
{
    internal class ConfMgmtNotificationMgr
    {
        private static readonly ILog Log = LogManager.GetLogger("ConfMgmtNotificationMgr");

        /// <summary>
        /// Maps a message key to a one-argument handler; the parameter type of each handler decides
        /// how its value is converted.
        /// </summary>
        private readonly Dictionary<String, Delegate> mNotificationActions;
        private readonly IAccessMgrCallbacks mAccessMgrCallbacks;
        public ConfMgmtNotificationMgr(IAccessMgrCallbacks accessMgrCallbacks)
        {
            mAccessMgrCallbacks = accessMgrCallbacks;
            mNotificationActions = new Dictionary<String, Delegate>(8);
            RegisterAction();
        }

        private void Add<T>(string key, Action<T> action)
        {
            // Dictionary.Add throws on a duplicate key, so each key can be registered only once.
            mNotificationActions.Add(key, action);
        }

        private void RegisterAction()
        {
            // Only unmuteQuery is registered, routing to the access manager callback with an
            // UnmuteQuery object.
            Add<UnmuteQuery>(ConfMgmtNotification.KeyUnmuteQuery, mAccessMgrCallbacks.onAccessServerUnmuteQuery);
        }

        public void HandleNotification(String message)
        {
            Log.Info("onConfCtrlMessage, msg: " + LogUtil.Base64Log(message));

            var notify = JObject.Parse(message);
            // A present key whose value is an empty string is logged and dropped.
            var key = notify.GetValue("key")!.ToString();
            if (string.IsNullOrEmpty(key))
            {
                Log.Warn("receive message is null or key is empty");
                return;
            }
            if (mNotificationActions.ContainsKey(key))
            {
                var action = mNotificationActions[key];
                // Reads the first parameter type of the stored delegate, which is UnmuteQuery for
                // the unmuteQuery handler, so the value JSON is converted to that class.
                var type = action.Method.GetParameters()[0].ParameterType;
                var data = JsonUtil.toObject(notify.GetValue("value")!.ToString(), type);
                if (data == null)
                {
                    Log.Info("json convert object error");
                }
                action.DynamicInvoke(data);
                return;
            }
            // Keys that are not registered are only logged.
            Log.Info($"not handle key: {key}");
        }
    }


    public class ConfMgmtNotification
    {
        public const string FOCUS_VENUE = "focusVenue";

        public const string KeyUnmuteQuery = "unmuteQuery";

        public string key = null!;
        public ConfMgmContent value = null!;
    }

    public class ConfMgmContent
    {
    }

    public class UnmuteQuery
    {
        public string meetingId = null!;

        public string confUri = null!;

        public string uri = null!;

        public string encryption = null!;
    }
}
