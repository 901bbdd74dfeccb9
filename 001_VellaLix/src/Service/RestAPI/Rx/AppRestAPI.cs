/*
 * Fetches the network tool server and the custom configuration, each as a GET that returns a typed
 * observable result.
 */
using System;
using System.Reactive.Linq;
using Newtonsoft.Json.Linq;
using VellaLix.Module.RestAPI;
using VellaLix.Utils;
using VellaLix.Utils.Common;
using VellaLix.Utils.http;

namespace VellaLix.Service.RestAPI.Rx
{
    public class AppRestAPI : RxRestAPI
    {
        /// <summary>
        /// Captured once from restApi in the constructor. If restApi later points to a different
        /// Provision object, this field still holds the one seen at construction, and
        /// GetCustomConfig reads deviceId from it.
        /// </summary>
        private Module.RestAPI.Provision mProvision = null;
        public AppRestAPI(Module.RestAPI.RestAPI restApi) : base(restApi)
        {
            mProvision = restApi.mProvision;
        }

        public IObservable<RxHttpResult<NetToolServerResponse>> GetNetToolServer()
        {
            Log.Info("GetNetToolServer");
            var uri = uris.getNetToolServerUrl();
            HttpRequest request = new HttpGet(uri);
            return GetObjectResultObservable<NetToolServerResponse>(request);
        }

        public IObservable<RxHttpResult<CustomConfigs>> GetCustomConfig()
        {
            Log.Info("<--get custom config -->");
            var uri = uris.getCustomConfigUri(mProvision.deviceId);
            HttpRequest request = new HttpGet(uri);
            return GetObjectResultObservable<CustomConfigs>(request);
        }
    }
}
