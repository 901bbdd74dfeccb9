using System;
using System.Device.Location;
using System.Text;
using VellaLix.Service.RestAPI.Rx;
using VellaLix.Utils.Common;
using VellaLix.Utils.http;

namespace VellaLix.Module.RestAPI
{
    public partial class RestAPI
    {
        #region post-login fetches
        /// <summary>
        /// 获取服务器配置: the access, log and other hosts and the web-page addresses, kept in
        /// mUris.mServerCofig for the URLs built from them.
        /// </summary>
        public void getServerConfig()
        {
            Uri uri = mUris.getCommonConfig();
            HttpRequest httpRequest = new HttpGet(uri);
            HttpConnector.postExecute(httpRequest, handleServerConfigResponse, 3, null, true);
        }

        private void handleServerConfigResponse(HttpResponse httpResponse)
        {
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            log.Info("handleServerConfigResponse result: " + result.ToString());
            if (result == RestAPIResults.NoError && httpResponse.hasData())
            {
                ServerConfigResponse config = JsonUtil.toObject<ServerConfigResponse>(Encoding.UTF8.GetString(httpResponse.Data));
                if (config != null)
                {
                    mUris.mServerCofig = config;
                }
            }
        }

        public void getDeviceConfig()
        {
            // The device of this login, so that device-scoped requests (combined ability) name it.
            mUris.deviceId = mProvision.deviceId;
            getAndLogResult("getDeviceConfig", mUris.getDeviceConfigUri(mProvision.deviceId));
        }

        public void getDeviceList()
        {
            getAndLogResult("getDeviceList", mUris.getDevicesList());
        }

        public void checkContactVersion()
        {
            getAndLogResult("checkContactVersion", mUris.GetContactZipUrl(string.Empty, mUris.enterpriseId));
        }

        public void getEnterpriseInfo()
        {
            getAndLogResult("getEnterpriseInfo", mUris.getInqEnterpriseUrl());
        }

        public void GetServerSignatureInfo()
        {
            getAndLogResult("GetServerSignatureInfo", mUris.getServerSignatureInfoUrl());
        }

        public void getCloudMeetingList(int uid)
        {
            AccountAPI.GetCloudMeetingList(uid).XySubscribe(res =>
            {
                log.Info(string.Format("getCloudMeetingList result: {0}, rooms: {1}", res.Code, res.Data != null ? res.Data.Count : 0));
            });
        }

        public void getCustomConfig()
        {
            AppAPI.GetCustomConfig().XySubscribe(res =>
            {
                log.Info("getCustomConfig result: " + res.Code.ToString());
            });
        }

        private void getAndLogResult(string name, Uri uri)
        {
            HttpRequest httpRequest = new HttpGet(uri);
            HttpConnector.postExecute(httpRequest, (HttpResponse httpResponse) =>
            {
                RestAPIResults result = GetRestResponseStatusCode(httpResponse);
                log.Info(name + " result: " + result.ToString());
            }, 3, null, true);
        }
        #endregion

        #region logout and licence
        private void handleLogoutResponse(HttpResponse httpResponse)
        {
            // As for the anonymous logout, the local identity and token are dropped whatever the
            // server answered; the SDK login's data goes too.
            loginData = null;
            handleAnonLogoutResponse(httpResponse);
        }

        /// <summary>
        /// A licence login the server accepts is a login; a refusal goes to onRestLoginResult with
        /// the server's error.
        /// </summary>
        private void handleGalvelioRoomLoginResponse(HttpResponse httpResponse)
        {
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            log.Info("handleGalvelioRoomLoginResponse res: " + result.ToString());
            if (result == RestAPIResults.NoError && httpResponse.hasData())
            {
                LoginResponse login = JsonUtil.toObject<LoginResponse>(Encoding.UTF8.GetString(httpResponse.Data));
                if (login != null)
                {
                    HttpRequest.TOKEN = login.token;
                    handleLoginSuccessResponse(login, result);
                    return;
                }
                result = RestAPIResults.ServerError;
            }
            mCallbacks.onRestLoginResult(ParseErrorResponse(httpResponse), result);
        }

        /// <summary>
        /// The activation result goes to onRestLoginResult: null data when accepted, the server's
        /// error when refused.
        /// </summary>
        private void handleGalvelioRoomTouchLicenseActiveResponse(HttpResponse httpResponse)
        {
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            log.Info("handleGalvelioRoomTouchLicenseActiveResponse res: " + result.ToString());
            mCallbacks.onRestLoginResult(result == RestAPIResults.NoError ? null : ParseErrorResponse(httpResponse), result);
        }

        private ErrorResponse ParseErrorResponse(HttpResponse httpResponse)
        {
            return httpResponse.hasData()
                ? JsonUtil.toObject<ErrorResponse>(Encoding.UTF8.GetString(httpResponse.Data))
                : null;
        }
        #endregion

        /// <summary>
        /// After the access server connects, a login that asked for network detection
        /// (SetLoginPath with detect) reports the connection with its sequence number.
        /// </summary>
        public void connectTestRun()
        {
            if (!mUris.isRalvozoNetTest)
            {
                return;
            }
            mConnectTestSeq++;
            HttpRequest httpRequest = new HttpPost(mUris.getConnectTestReportUrl());
            httpRequest.setData("{\"seq\":" + mConnectTestSeq + "}");
            HttpConnector.postExecute(httpRequest, (HttpResponse httpResponse) =>
            {
                log.Info("connectTestRun result: " + GetRestResponseStatusCode(httpResponse).ToString());
            });
        }

        /// <summary>
        /// The last known position; the watcher is started on first use.
        /// </summary>
        public GeoCoordinate GetGeoCoordinate()
        {
            if (mGeoCoordinateWatcher == null)
            {
                mGeoCoordinateWatcher = new GeoCoordinateWatcher();
                mGeoCoordinateWatcher.Start();
            }
            return mGeoCoordinateWatcher.Position.Location;
        }
    }
}
