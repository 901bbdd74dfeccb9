/*
 * Wraps the client's REST back end. The constructor builds the URI builder (RestUris), the
 * Provision settings object and four Rx sub-APIs around the caller's IRestAPICallBacks, and the
 * setters write configuration into RestUris, Provision and the static HttpRequest fields. Login,
 * logout and lookup methods send requests through HttpConnector.postExecute or the Rx APIs. Each
 * response handler maps the status with GetRestResponseStatusCode, which also raises the 401
 * callback, then parses JSON and reports to the callbacks. Successful logins fill state that later
 * requests rely on: loginData, the secure key and user id in RestUris, the Provision identity and
 * HttpRequest.TOKEN. One lazily created LoginRequest is reused by the anonymous, SDK and normal
 * login paths.
 */
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using VellaLix.Module.DataCenter;
using VellaLix.Service.RestAPI.Rx;
using VellaLix.Service.Types;
using VellaLix.Utils;
using VellaLix.Utils.Common;
using VellaLix.Utils.http;
using System;
using System.Device.Location;
using System.Linq;
using System.Management;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using WinXYSDK;
using log4net;
using System.Reactive.Linq;
using VellaLix.Service.RestAPI;

namespace VellaLix.Module.RestAPI
{
    /// <summary>
    /// GalvelioSDK RestAPI 类
    /// </summary>
    public partial class RestAPI
    {
        #region members

        /**
         * RestAPI接口地址初始化
         */
        public RestUris mUris { get; private set; }

        /// <summary>
        /// Built in the constructor from the device type and CPU spec. The setters below write
        /// media, proxy and video options into it, and the login handlers fill its id, uri,
        /// deviceId and displayName.
        /// </summary>
        public Provision mProvision { get; private set; }

        /// <summary>
        /// 登录数据
        /// </summary>
        public LoginResponse loginData;

        /// <summary>
        /// 修改密码时候使用该字符串保存了临时密码
        /// </summary>
        private string mChangedPassword = string.Empty;


        /// <summary>
        /// 当前用户的信息
        /// </summary>
        private UserProfile mUserProfile = new UserProfile();

        /// <summary>
        /// Receives the results of the requests below; GetRestResponseStatusCode also calls
        /// onRestResponseWith401Error on it for the four 401 results.
        /// </summary>
        private IRestAPICallBacks mCallbacks;
        private IDatabaseMgr mDbMgr;
        private WinXYSDK.WinXYSDK mWinXysdk;

        /// <summary>
        /// Created in the constructor, with only deviceSn filled in from the system serial.
        /// </summary>
        public LoginAssistantRequest loginAssistantRequest;

        private PhoneRegisterAndLoginRequest anonymousRegisterAndLoginRequest;

        /// <summary>
        /// GPS坐标
        /// </summary>
        private GeoCoordinateWatcher mGeoCoordinateWatcher = null;

        /// <summary>
        /// Token刷新
        /// </summary>
        private System.Timers.Timer refreshtokenTimer;

        private String mGalvelioRoomSn = "";

        #endregion

        #region public methods
        /// <summary>
        /// Order matters in one place: mCpuSpec is created before Provision, which takes it as an
        /// argument. The four Rx sub-APIs are built last, and each receives this instance.
        /// </summary>
        public RestAPI(IRestAPICallBacks callbacks, IDatabaseMgr dbMgr, WinDeviceType deviceType, WinXYSDK.WinXYSDK winXysdk)
        {
            mCallbacks = callbacks;
            mDbMgr = dbMgr;
            mWinXysdk = winXysdk;
            mUris = new RestUris(deviceType);

            loginAssistantRequest = new LoginAssistantRequest();
            loginAssistantRequest.deviceSn = SysInfoUtil.getSystemSerial();

            mCpuSpec = new CPUSpec();
            mProvision = new Provision(deviceType, mCpuSpec);
            
            InitAPI = new VellaLix.Service.RestAPI.Rx.InitRestAPI(this);
            AccountAPI = new VellaLix.Service.RestAPI.Rx.AccountRestAPI(this);
            MeetingAPI = new VellaLix.Service.RestAPI.Rx.MeetingRestAPI(this);
            AppAPI = new VellaLix.Service.RestAPI.Rx.AppRestAPI(this);
        }

        /// <summary>
        /// ResetData and UpdateCallInfo only forward to RestUris; no field of this class changes.
        /// </summary>
        public void ResetData()
        {
            mUris.ResetData();
        }

        public void UpdateCallInfo(CallStateChangedInfoManaged callInfo)
        {
            mUris.UpdateCallInfo(callInfo);
        }

        /// <summary>
        /// ClientID and ClientSecret are static on HttpRequest, so they apply to every HttpRequest
        /// in the process, not just this instance. setServerAddress reads ClientID when its ability
        /// response is handled and keeps the gateway off while ClientID is empty. Setting these
        /// values after that response leaves the gateway off until setServerAddress runs again.
        /// </summary>
        public void SetAuthInfo(string clientId, string clientSecret)
        {
            HttpRequest.ClientID = clientId;
            HttpRequest.ClientSecret = clientSecret;
        }

        /// <summary>
        /// Any exception stops the remaining log lines, and only its stack trace is logged, not its
        /// message.
        /// </summary>
        public void LogSystemInfo()
        {
            try
            {
                log.Info("SysInfo: Manufactuer = " + SysInfoUtil.getManufacturer());
                log.Info("SysInfo: Model       = " + SysInfoUtil.getModel());
                log.Info("SysInfo: OS Caption  = " + SysInfoUtil.GetOsCaption());
                log.Info("SysInfo: OS Version  = " + SysInfoUtil.GetOsVersion());

                log.Info("SysInfo: CPU Name                      = " + mCpuSpec.CPU_Name);
                log.Info("SysInfo: CPU MaxClockSpeed             = " + mCpuSpec.CPU_MaxClockSpeed.ToString());
                log.Info("SysInfo: CPU NumberOfCores             = " + mCpuSpec.CPU_NumberOfCores.ToString());
                log.Info("SysInfo: CPU NumberOfLogicalProcessors = " + mCpuSpec.CPU_NumberOfLogicalProcessors.ToString());

                log.Info("SysInfo: Memory Info  = \n\r" + SysInfoUtil.GetMemoryInfo());
            }
            catch (Exception ex)
            {
                log.Error(ex.StackTrace);
            }
        }

        /// <summary>
        /// The request is created once; later calls return early. Fields set by one login path,
        /// such as deviceDisplayName or model, stay on the object until another path overwrites
        /// them. account, password and model start empty, and deviceSn comes from the system
        /// serial.
        /// </summary>
        private void PrepareLoginRequest()
        {
            if (loginRequest != null)
                return;

            lock (this)
            {
                loginRequest = new LoginRequest();
                loginRequest.account = "";
                loginRequest.deviceSn = SysInfoUtil.getSystemSerial();
                loginRequest.deviceType = 5;
                loginRequest.model = "";
                loginRequest.password = "";
            }
        }
        /// <summary>
        /// 获取统一reast接口返回错误信息
        /// </summary>
        /// <param name="httpResponse"></param>
        /// <returns></returns>
        public RestAPIResults GetRestResponseStatusCode(HttpResponse httpResponse)
        {
            // RxRestAPI does the status mapping itself; this wrapper adds one side effect. For
            // E_401_InvalidConfPassword, E_401_TOKEN_OVERDUE, E_401_NOT_AUTHENTICATED and
            // E_401_REFRESH_TOKEN_OVERDUE it calls onRestResponseWith401Error before returning. So
            // every handler that maps its status here raises that callback, even if it otherwise
            // ignores the failure.
            RestAPIResults result = RxRestAPI.GetRestResponseStatusCode(httpResponse);
            if (result == RestAPIResults.E_401_InvalidConfPassword ||
                result == RestAPIResults.E_401_TOKEN_OVERDUE ||
                result == RestAPIResults.E_401_NOT_AUTHENTICATED ||
                result == RestAPIResults.E_401_REFRESH_TOKEN_OVERDUE)
            {
                mCallbacks.onRestResponseWith401Error();
            }
            return result;
        }

        /// <summary>
        /// isUseSecApi and isHvv240329 are reset before the address changes.
        /// HttpRequest.api_gateway is not reset here and keeps its earlier value until the ability
        /// response below is handled.
        /// </summary>
        public void setServerAddress(DBAddressInfo info)
        {
            isUseSecApi = false;
            isHvv240329 = false;
            mUris.SetServerAddress(info);
            var oriUrl = mUris.GetServerUri();
            JObject param = new JObject();
            param["host"] = string.Format("{0}:{1}", oriUrl.Host, oriUrl.Port);
            
            // Data holds ability words whose bits are read with
            // TypeConvert.GetBitValueFromAbility. The gateway needs bit 2 of Data[0] and a
            // non-empty ClientID. The security API needs bit 30 of Data[0] and the gateway.
            // isHvv240329 needs a second word with bit 3 set. Example: a length-1 Data with bits 2
            // and 30 set and ClientID set gives gateway true, sec true, hvv false.
            InitAPI.GetUnsafeAbility().XySubscribe(res =>
            {
                if (res.IsNoError() && res.Data != null && res.Data.Length > 0)
                {
                    HttpRequest.api_gateway = res.Data.Length >= 1 && TypeConvert.GetBitValueFromAbility(res.Data[0], 2) == 1;
                    HttpRequest.api_gateway = HttpRequest.api_gateway && !string.IsNullOrEmpty(HttpRequest.ClientID);
                    isUseSecApi = res.Data.Length >= 1 && TypeConvert.GetBitValueFromAbility(res.Data[0], 30) == 1;
                    isUseSecApi = isUseSecApi && HttpRequest.api_gateway; // 暂时依赖api_gateway
                    isHvv240329 = res.Data.Length >= 2 && TypeConvert.GetBitValueFromAbility(res.Data[1], 3) == 1;
                    if (HttpRequest.api_gateway)
                    {
                        // Signature info is requested only while the gateway is on. After this, a
                        // system clock change requests it again through SystemEvents_TimeChanged.
                        GetServerSignatureInfo();
                        // The handler is removed before it is added, so calling setServerAddress
                        // repeatedly keeps one handler and a clock change fetches once.
                        SystemEvents.TimeChanged -= SystemEvents_TimeChanged;
                        SystemEvents.TimeChanged += SystemEvents_TimeChanged;
                    }
                }
                else
                {
                    // A failed response, or a null or empty Data, turns all three flags off,
                    // including a gateway flag left on from an earlier server.
                    HttpRequest.api_gateway = false;
                    isUseSecApi = false;
                    isHvv240329 = false;
                }
                log.Info(string.Format("ability: gateway={0}, sec={1},hvv={2}", HttpRequest.api_gateway, isUseSecApi, isHvv240329));
            });
        }

        /// <summary>
        /// Subscribed only on the gateway path of setServerAddress; it calls GetServerSignatureInfo
        /// each time the system clock changes.
        /// </summary>
        private void SystemEvents_TimeChanged(object sender, EventArgs e)
        {
            GetServerSignatureInfo();
        }

        /// <summary>
        /// 访问服务器地址
        /// </summary>
        /// <param name="addr"></param>
        public void setDomainServerAddress(string addr)
        {
            mUris.SetDomainServerAddress(addr);
        }

        /// <summary>
        /// 获取访问服务器地址
        /// </summary>
        /// <returns></returns>
        public DBAddressInfo ServerAddress()
        {
            // LoginAction reads this with ?., passing null to GetLoginType when no address object
            // is present.
            return mUris.ServerAddress;
        }

        public void setCustomerKey(string customerKey)
        {
            mUris.SetCustomerKey(customerKey);
        }

        /// <summary>
        /// 获取匿名登录参数
        /// </summary>
        public LoginRequest getLoginRequest()
        {
            // Returns the shared instance, not a copy, so any change a caller makes to it is sent
            // with the next anonymous, SDK or normal login.
            PrepareLoginRequest();
            return loginRequest;
        }

        public void setProvisionMediaConfig(string config)
        {
            // These setters write straight into the shared Provision; nothing is sent to the
            // server here, and the values take effect wherever Provision is read later.
            mProvision.mediaConfig = config;
        }

        public void setProvisionRemoteSDKConfig(string config)
        {
            mProvision.RemoteSDKConfig = config;
        }

        public void setProvisionAudioConfig(string config)
        {
            mProvision.audioConfig = config;
        }

        public void setDisplayName(string displayName)
        {
            mProvision.displayName = displayName;
        }


        public void setLanguageType(string type)
        {
            mProvision.LanguageType = type; 
        }

        public bool setEnableIce(bool enable)
        {
            // Returns true only when the value actually changes, so the caller can act only then.
            // Calling it with the current value writes nothing and returns false.
            // setFaceDetectEnable below follows the same rule.
            if (enable != mProvision.enableIce)
            {
                mProvision.enableIce = enable;
                return true;
            }

            return false;
        }

        public bool setFaceDetectEnable(bool enable)
        {
            if (mProvision.enableFaceDetect != enable)
            {
                mProvision.enableFaceDetect = enable;
                return true;
            }

            return false;
        }

        public void setFeccOri(int ori = 22)
        {
            mProvision.feccOri = ori;
        }

        /// <summary>
        /// 设置代理服务器
        /// </summary>
        /// <param name="hostAddr"></param>
        /// <param name="port"></param>
        public void setMediaProxy(string hostAddr, int port)
        {
            // An empty host or a port of -1 clears the proxy. Otherwise the value is host and port
            // joined by a colon, so ("proxy", 8000) gives "proxy:8000". Only string.Empty counts
            // as empty: a null host with port 8000 yields ":8000".
            mProvision.KEY_FORCE_MEDIA_REMOTE_ADDR = (hostAddr == string.Empty) || port == -1 ? string.Empty : (hostAddr + ":" + port.ToString());
        }

        public void setAppVideoParam(AppVideoParam param)
        {
            // Rx and Tx frame rates and resolutions come from the matching AppVideoParam fields.
            // The single MaxBandwidth value sets both the downlink and uplink limits below.
            mProvision.maxFrameRateRx = param.MaxRxFrameRate;
            mProvision.maxFrameRateTx = param.MaxTxFrameRate;
            mProvision.maxResolutionRx = param.MaxRxResolution;
            mProvision.maxResolutionTx = param.MaxTxResolution;
            mProvision.enableThumb360p = param.EnableThumb360p;
            mProvision.layoutMode = param.layoutMode;
            mProvision.encoderGroups = param.EncoderGroupsPVTX;

            mProvision.KEY_DBA_DOWN_LINK_LIMIT = param.MaxBandwidth;
            mProvision.KEY_DBA_UP_LINK_LIMIT = param.MaxBandwidth;

        }

        public void setSOCKSProxyParam(string ip, int port, string username, string pwd)
        {
            // Stored as given; ip, port and credentials are not checked here.
            mProvision.SocksProxyIp = ip;
            mProvision.SocksProxyPort = port;
            mProvision.SocksProxyUserName = username;
            mProvision.SocksProxyPassword = pwd;
        }

        /********************************** 匿名 呼叫登录登出相关 ***************************/

        /// <summary>
        /// 匿名登录
        /// </summary>
        /// <param name="displayName"></param>
        public void anonymousLogin(string displayName)
        {
            // Sends the shared loginRequest as a PUT to the anonymous login URL; the reply arrives
            // later in handlAnonymouseLoginResponse. The display name set here stays on the shared
            // request until another path overwrites it.
            PrepareLoginRequest();

            log.Info("<--anonymousLogin--> displayName :" + displayName);
            loginRequest.deviceDisplayName = displayName;
            // An earlier login's account and password are not sent with an anonymous one.
            loginRequest.account = "";
            loginRequest.password = "";

            string body = JsonUtil.toJson(loginRequest);
            Uri uri = mUris.getAnonymousLoginUrl();

            HttpRequest httpRequest = new HttpPut(uri);
            httpRequest.setData(body);

            HttpConnector.postExecute(httpRequest, handlAnonymouseLoginResponse);
        }

        /// <summary>
        /// 处理匿名登录返回的数据
        /// </summary>
        /// <param name="httpResponse"></param>
        private void handlAnonymouseLoginResponse(HttpResponse httpResponse)
        {
            // On NoError it parses the body and stores loginData, the security key, device id,
            // user id, call uri and display name. Then it starts the follow-up fetches and raises
            // onRestUserProfileChanged. Unlike the normal login handlers, it sets no
            // HttpRequest.TOKEN and starts no token refresh. Any exception in the block, including
            // a missing userDevice, turns the result into ServerError; login may already be
            // non-null then, and it is still passed on.
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            log.Info(string.Format("handlAnonymouseLoginResponse,result:{0}", result));
            LoginResponse login = null;
            if (result == RestAPIResults.NoError)
            {
                string buf = Encoding.UTF8.GetString(httpResponse.Data);
                log.Info("handlAnonymouseLoginResponse:" + LogUtil.Base64Log(" " + buf));
                try
                {
                    login = (LoginResponse)JsonUtil.toObject(buf, typeof(LoginResponse));
                    // The identity comes from the shared login request, which is blank for
                    // anonymous sign-in.
                    login.indentity = loginRequest.account;
                    loginData = login;
                    // 保存登录时候的基本信息
                    mUris.mSecureKey = login.securityKey;

                    mProvision.deviceId = login.userDevice.id;

                    var userProfile = login.userProfile;
                    if (null != userProfile)
                    {
                        mUris.userid = userProfile.id;
                        mProvision.id = userProfile.id.ToString();
                        // The server's callUri wins. When it is empty, the uri is built as
                        // userId@deviceType, so id 1234 with device type "T" gives "1234@T".
                        mProvision.uri = string.IsNullOrEmpty(login.callUri) ? startCallUri(userProfile.id.ToString(), mProvision.deviceType) : login.callUri;

                        mProvision.displayName = userProfile.displayName;
                    }

                    mProvision.softwareVersion = VersionUtil.getSoftwareVersion();


                    // These fetches start only after the ids and security key above are stored,
                    // and before the profile callback below.
                    GetBaseInfo();
                    GetMakeCallBaseInfo();

                    checkContactVersion();
                    getServerConfig();
                    GetMultiConfig(login.indentity, login.enterpriseSecurityConfigTimeMillis);

                    getDeviceConfig();
                    getDeviceList();

                    getCloudMeetingList(-1);

                    mCallbacks.onRestUserProfileChanged(login.userProfile,
                                                 login.userInEnterprise,
                                                 login.userDevice,
                                                 login.securityKey, false,false);
                }
                catch (Exception e)
                {
                    log.Info("handlAnonymouseLoginResponse, JsonUtil.toObject exception:" + e.StackTrace);
                    result = RestAPIResults.ServerError;
                }
            }

            // Reached on every path, so one login result is reported per response: a null login
            // with the mapped code on failure, or the parsed login with NoError or ServerError.
            mCallbacks.onRestLoginResult(login, result);
        }

        /**
         * 解析匿名callid信息
         */
        public void anonymousCallInfo(string shareCode)
        {
            // GETs call details for a share code; handleAnonymousCallInfo reports them with
            // CallInfoType.ANONYMOUS.
            log.Info("<--getSDKCallUriInfo--> shareCode :" + shareCode);

            Uri uri = mUris.getAnonymousCallUriInfo(shareCode);

            HttpRequest httpRequest = new HttpGet(uri);

            HttpConnector.postExecute(httpRequest, handleAnonymousCallInfo);
        }

        private void handleAnonymousCallInfo(HttpResponse httpResponse)
        {
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            CallUrlInfoResponse responseInfo = null;
            // responseInfo stays null unless the status is NoError and the response has data. The
            // callback fires in both cases, so a NoError result can arrive with null info.
            if (result == RestAPIResults.NoError && httpResponse.hasData())
            {
                string buf = Encoding.UTF8.GetString(httpResponse.Data);

                log.Info("handleAnonymousCallInfo <--get call url info --> buf :" + LogUtil.Base64Log(buf));
                responseInfo = (CallUrlInfoResponse)JsonUtil.toObject(buf, typeof(CallUrlInfoResponse));
            }

            mCallbacks.onRestCallUrlInfo(CallInfoType.ANONYMOUS, responseInfo, result);
        }

        public void anonymousLogout()
        {
            // The logout PUT carries no body; local session state is cleared only in
            // handleAnonLogoutResponse.
            Uri uri = mUris.getLogout();

            HttpRequest httpRequest = new HttpPut(uri);

            HttpConnector.postExecute(httpRequest, handleAnonLogoutResponse);
        }

        private void handleAnonLogoutResponse(HttpResponse httpResponse)
        {
            // Local state is cleared whatever the server answered. _stopRefreshToken is called and
            // the static token is dropped. Provision goes back to uri "@DESK" with an empty
            // display name, and RestUris loses the secure key and gets user id -1. No callback is
            // raised, only a log line.
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);

            _stopRefreshToken();
            HttpRequest.TOKEN = null;
            mProvision.uri = "@DESK";
            mProvision.displayName = "";

            mUris.mSecureKey = "";
            mUris.userid = -1;

            log.Info("handleAnonLogoutResponse res: " + result.ToString());
        }

        /********************************** SDK相关 ***************************/

        public void sdkLogin(String extId, String username, String password)
        {
            // Fills the shared loginRequest with the credentials, clears deviceDisplayName and
            // sets the model to the user name plus "Win", so "user1" gives "user1Win".
            // enhancePassword and pubKey are not touched, so values left by an earlier LoginAction
            // are sent too. The reply is handled by handleLoginResponse.
            PrepareLoginRequest();

            loginRequest.deviceDisplayName = string.Empty;
            loginRequest.account = username;
            loginRequest.password = password;
            loginRequest.model = username + "Win";

            string body = JsonUtil.toJson(loginRequest);

            Uri uri = mUris.getLogin(false);

            HttpRequest httpRequest = new HttpPut(uri);
            httpRequest.setData(body);

            log.Info("sdk login loginRequest:" + LogUtil.Base64Log(loginRequest.ToString()));

            HttpConnector.postExecute(httpRequest, handleLoginResponse);
        }

        public void sdkLogout()
        {
            // The reply goes to handleLogoutResponse; nothing local is cleared before it arrives.
            Uri uri = mUris.getSDKLogout();
            HttpRequest httpRequest = new HttpPut(uri);

            HttpConnector.postExecute(httpRequest, handleLogoutResponse);
        }

        public void sdkGetUser(String extId, String displayName, String extUserId)
        {
            // The reply reaches onRestSDKUserResponse through handleSDKUserResponse.
            Uri uri = mUris.getSDKUser(extId, displayName, extUserId);
            HttpRequest httpRequest = new HttpGet(uri);

            HttpConnector.postExecute(httpRequest, handleSDKUserResponse);
        }

        public void sdkLoginSN(String extId, String sn)
        {
            Uri uri = mUris.getSDKLoginSN(extId);

            HttpRequest httpRequest = new HttpPut(uri);
            // The body is built by string concatenation with a fixed model of "winsdk";
            // handleGalvelioRoomLoginResponse handles the reply.
            httpRequest.setData("{ \"sn\": \"" + sn + "\", \"model\": \"winsdk\" }");

            HttpConnector.postExecute(httpRequest, handleGalvelioRoomLoginResponse);
        }

        /// <summary>
        /// 激活接口
        /// </summary>
        /// <param name="activateCode"></param>
        /// <param name="sn"></param>
        public void sdkActivateSN(string activateCode, string sn)
        {
            Uri uri = mUris.getSDKActivateSN();

            HttpRequest httpRequest = new HttpPost(uri);
            // POSTs the activation code and serial with the same fixed model;
            // handleGalvelioRoomTouchLicenseActiveResponse handles the reply.
            httpRequest.setData("{  \"activationCode\": \"" + activateCode + "\",  \"sn\": \"" + sn + "\",  \"model\":\"winsdk\" }");

            HttpConnector.postExecute(httpRequest, handleGalvelioRoomTouchLicenseActiveResponse);
        }

        private void handleSDKUserResponse(HttpResponse httpResponse)
        {
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            // Success needs NoError and response data. A NoError reply without data is reported as
            // null with NoError, and any other status as null with that status.
            // handleSDKConferenceResponse below follows the same rule.
            if (result == RestAPIResults.NoError && httpResponse.hasData())
            {
                string buf = Encoding.UTF8.GetString(httpResponse.Data);
                SDKUserResponse response = (SDKUserResponse)JsonUtil.toObject(buf, typeof(SDKUserResponse));

                mCallbacks.onRestSDKUserResponse(response, RestAPIResults.NoError);
            }
            else
            {
                mCallbacks.onRestSDKUserResponse(null, result);
            }
        }

        public void sdkGetConference(String extId, SDKConferenceRequest request)
        {
            Uri uri = mUris.getSDKConference(extId);

            // The request object is serialized to JSON and POSTed to the conference URL built for
            // extId.
            string body = JsonUtil.toJson(request);
            HttpRequest httpRequest = new HttpPost(uri);
            httpRequest.setData(body);

            HttpConnector.postExecute(httpRequest, handleSDKConferenceResponse);
        }

        private void handleSDKConferenceResponse(HttpResponse httpResponse)
        {
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            if (result == RestAPIResults.NoError && httpResponse.hasData())
            {
                string buf = Encoding.UTF8.GetString(httpResponse.Data);
                SDKConferenceResponse response = (SDKConferenceResponse)JsonUtil.toObject(buf, typeof(SDKConferenceResponse));

                mCallbacks.onRestSDKConferenceResponse(response, RestAPIResults.NoError);
            }
            else
            {
                mCallbacks.onRestSDKConferenceResponse(null, result);
            }
        }

        /***************************** 登录相关 ***********************************/
        /// <summary>
        /// NORMAL登录
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        public void Login(string username, string password, LoginResponse loginRep)
        {
            // There are three paths. A cached loginRep skips the network and only runs
            // handleLoginSuccessResponse through HttpConnector.postRunAction, without setting the
            // token or calling HandleRefreshTokenResult. When RestUris needs the zone domain, it
            // is queried first and LoginAction runs only if that succeeds. Otherwise LoginAction
            // runs at once.
            if (loginRep != null) {
                HttpConnector.postRunAction(() => {
                    handleLoginSuccessResponse(loginRep, RestAPIResults.NoError);
                });
                return;
            }

            if (mUris.IsNeedQueryZoneDomain()) {
                // A failed zone query reports its own code, and an exception in the stream reports
                // ServerError, both with a null login.
                GetZoneDomainObs(CreateZoneDomainParam(WinDeviceType.PC_CLIENT, username)).SubscribeOnTaskPool().XySubscribe(
                    (RxHttpResult<string> result) =>
                    {
                        if (result.IsNoError())
                        {
                            LoginAction(username, password);
                        }
                        else
                        {
                            mCallbacks.onRestLoginResult(null, result.Code);
                        }
                    },
                    (exception) =>
                    {
                        mCallbacks.onRestLoginResult(null, RestAPIResults.ServerError);
                    }
                    );
            }
            else
            {
                LoginAction(username, password);
            }
        }

        private void LoginAction(string username, string password) {
            PrepareLoginRequest();
            // tempLoginRequest is the same object as loginRequest, so the writes below change the
            // shared request at once. The model is also copied into RestUris.
            var tempLoginRequest = loginRequest;
            tempLoginRequest.deviceDisplayName = string.Empty;
            tempLoginRequest.account = username;
            tempLoginRequest.password = password;
            tempLoginRequest.model = username + "Win";
            tempLoginRequest.enhancePassword = PasswordProtection.IsEnhancePassword(password);
            mUris.model = tempLoginRequest.model;

            log.Info("normal login loginRequest:" + LogUtil.Base64Log(tempLoginRequest.ToString()));

            // Runs in two steps: the public key is fetched into pubKey, then the login type is
            // requested for this account and server address. A failed key fetch throws
            // RxHttpException, which stops the chain, and the error handler below reports that
            // exception's code. A failed login-type reply reports ServerError.
            InitAPI.GetPublicKey().SelectMany(pubKeyRes =>
            {
                if (pubKeyRes.IsNoError())
                {
                    tempLoginRequest.pubKey = pubKeyRes.Data.pubKey;
                    return InitAPI.GetLoginType(tempLoginRequest.account, mUris.ServerAddress?.mServerAddress);
                }
                else
                {
                    throw new RxHttpException(pubKeyRes.Code);
                }
            }).XySubscribe(authRes =>
            {
                // Stored back before the result is checked, so a retry in HandleLoginResponse
                // reads this same request.
                loginRequest = tempLoginRequest;
                if (authRes.IsNoError())
                {
                    // IsEncryptLogin chooses the mode of the first attempt; HandleLoginResponse
                    // may fall back to a plain attempt.
                    LoginWithRequest(authRes.Data.IsEncryptLogin(), tempLoginRequest);
                }
                else
                {
                    mCallbacks.onRestLoginResult(null, RestAPIResults.ServerError);
                }
            }, exception =>
            {
                log.Info("login error:" + exception);
                if (exception is RxHttpException)
                {
                    var rxException = (RxHttpException)exception;
                    mCallbacks.onRestLoginResult(null, rxException.Code);
                }
                else
                {
                    mCallbacks.onRestLoginResult(null, RestAPIResults.ServerError);
                }
            });
        }

        private void LoginWithRequest(bool encryptLogin, LoginRequest mloginRequest)
        {
            // The encrypt flag is passed through so HandleLoginResponse can tell whether a
            // fallback is allowed.
            InitAPI.Login(mloginRequest, encryptLogin).SubscribeOnTaskPool().XySubscribe(result => {
                HandleLoginResponse(result, encryptLogin);
            });
        }

        private string startCallUri(string value, string type)
        {
            // Joins value and type with "@"; used when the server sends no callUri.
            return value + "@" + type;
        }

        private void handleTokenLoginResponse(HttpResponse httpResponse)
        {
            // Here the login sits inside the data field of TokenLoginResponse. The identity is
            // blank when RestUris.isRalvozoLogin is set; otherwise it is the shared request's
            // account. This handler sets no HttpRequest.TOKEN. If the body parses to null, no
            // callback fires. A non-success status passes the raw httpResponse to
            // onRestLoginResult.
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            TokenLoginResponse tokenRep = null;
            LoginResponse login = null;
            if (result == RestAPIResults.NoError)
            {
                string buf = Encoding.UTF8.GetString(httpResponse.Data);

                try
                {
                    log.Info("---login--- handleTokenLoginResponse:" + LogUtil.Base64Log(buf));
                    tokenRep = (TokenLoginResponse)JsonUtil.toObject(buf, typeof(TokenLoginResponse));
                    if (null != tokenRep)
                    {
                        login = tokenRep?.data;
                        login.indentity = mUris.isRalvozoLogin ? "" : loginRequest.account;
                        handleLoginSuccessResponse(login, result);
                    }
                }
                catch (Exception e)
                {
                    log.Info("handleLoginResponse, JsonUtil.toObject exception:" + e.StackTrace);
                    result = RestAPIResults.ServerError;
                    mCallbacks.onRestLoginResult(login, result);
                }
            }
            else
                mCallbacks.onRestLoginResult(httpResponse, result);
        }

        private void HandleLoginResponse(RxHttpResult<LoginResponse> result, bool encryptLogin = false) {
            // The success path runs in this order: identity, then the static token, then
            // handleLoginSuccessResponse, then HandleRefreshTokenResult with the new token. So the
            // success handling already runs with HttpRequest.TOKEN set.
            if (result.IsNoError()) {
                LoginResponse login = result.Data;
                log.Info("---login--- response:" + LogUtil.Base64Log(JsonUtil.toJson(login)));
                login.indentity = mUris.isRalvozoLogin ? "" : loginRequest?.account;
                HttpRequest.TOKEN = login != null ? login.token : null;
                handleLoginSuccessResponse(login, result.Code);
                HandleRefreshTokenResult(HttpRequest.TOKEN, RestAPIResults.NoError);
            }
            else {
                log.Info("---login--- errorMsg:" + result.ErrorDataBuf);
                // An encrypted attempt answered with E_1000005_NeedNormalLoginAgain is retried
                // once in plain mode with the same shared request. The retry passes false, so the
                // same code a second time goes to the error callback instead of looping. Other
                // failures parse ErrorDataBuf into ErrorResponse for the callback.
                if (encryptLogin && result.Code == RestAPIResults.E_1000005_NeedNormalLoginAgain) {
                    LoginWithRequest(false, loginRequest);
                }
                else {
                    ErrorResponse errorRsultRep = JsonUtil.toObject<ErrorResponse>(result.ErrorDataBuf);
                    mCallbacks.onRestLoginResult(errorRsultRep, result.Code);
                }
            }
        }

        private void handleLoginResponse(HttpResponse httpResponse)
        {
            // HttpResponse variant used by sdkLogin: the same success steps as
            // HandleLoginResponse, with no encrypted fallback. A parse failure on success reports
            // ServerError. On failure the error body is parsed if possible; if that throws, the
            // callback still fires with a null ErrorResponse and the mapped code.
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            LoginResponse login = null;
            ErrorResponse errorRsultRep = null;
            if (result == RestAPIResults.NoError)
            {
                try
                {
                    string buf = Encoding.UTF8.GetString(httpResponse.Data);
                    log.Info("---login--- response:" + LogUtil.Base64Log(buf));
                    login = (LoginResponse)JsonUtil.toObject(buf, typeof(LoginResponse));
                    login.indentity = mUris.isRalvozoLogin ? "" : loginRequest?.account;
                    HttpRequest.TOKEN = login.token;
                    handleLoginSuccessResponse(login, result);
                    HandleRefreshTokenResult(HttpRequest.TOKEN, RestAPIResults.NoError);
                }
                catch (Exception e)
                {
                    log.Info("handleLoginResponse, JsonUtil.toObject exception:" + e.StackTrace);
                    result = RestAPIResults.ServerError;
                    mCallbacks.onRestLoginResult(login, result);
                }
            }
            else
            {
                try
                {
                    string buf = Encoding.UTF8.GetString(httpResponse.Data);
                    log.Info("---loginerror --- response:" + LogUtil.Base64Log(buf));
                    errorRsultRep = (ErrorResponse)JsonUtil.toObject(buf, typeof(ErrorResponse));
                }
                catch (Exception e)
                {
                    log.Info("handleLoginErrorResponse, JsonUtil.toObject exception:" + e.StackTrace);
                }
                mCallbacks.onRestLoginResult(errorRsultRep, result);
            }
        }

        private int mConnectTestSeq = 0;
        /// <summary>
        /// isUseSecApi and isHvv240329 are cleared by setServerAddress and set only from its
        /// ability response. isUseSecApi is true only while the gateway is on too.
        /// </summary>
        public bool isUseSecApi = false;
        public bool isHvv240329 = false;

        public void GetDefaultSite(string callUrl)
        {
            // onRestGetDefaultSite is called only on NoError with response data. Any other status,
            // and any parse exception, is only logged, and the caller gets no callback.
            Uri uri = mUris.getDefaultSite(callUrl);

            HttpRequest httpRequest = new HttpGet(uri);

            HttpConnector.postExecute(httpRequest, (HttpResponse httpResponse) =>
            {
                RestAPIResults result = GetRestResponseStatusCode(httpResponse);

                log.Info("handleGetDefaultSite res: " + result.ToString());

                if (result == RestAPIResults.NoError && httpResponse.hasData())
                {
                    try
                    {
                        string buf = Encoding.UTF8.GetString(httpResponse.Data);

                        log.Info("<--handleGetDefaultSite resp info --> buf :" + buf);
                        AutonetTestServer defaultSiteInfo = (AutonetTestServer)JsonUtil.toObject(buf, typeof(AutonetTestServer));

                        mCallbacks.onRestGetDefaultSite(defaultSiteInfo, result);
                    }
                    catch(Exception e)
                    {
                        log.Error(e.ToString());
                    }
                }
            });
        }

        public void GetcloudMeetingNum(string meetingNum)
        {
            // Same pattern as GetDefaultSite: only the CloudMeetingData part reaches
            // onRestGetMeetingNum, only on NoError with data, and failures are only logged.
            Uri uri = mUris.getCloudMeetingResource(meetingNum);

            HttpRequest httpRequest = new HttpGet(uri);

            HttpConnector.postExecute(httpRequest, (HttpResponse httpResponse) =>
            {
                RestAPIResults result = GetRestResponseStatusCode(httpResponse);

                log.Info("handleGetcloudMeetingNum res: " + result.ToString());

                if (result == RestAPIResults.NoError && httpResponse.hasData())
                {
                    try
                    {
                        string buf = Encoding.UTF8.GetString(httpResponse.Data);

                        log.Info("<--handleGetcloudMeetingNum resp info --> buf :" + LogUtil.Base64Log(buf));
                        CloudMeetingResponseData cloudMeeting = (CloudMeetingResponseData)JsonUtil.toObject(buf, typeof(CloudMeetingResponseData));

                        mCallbacks.onRestGetMeetingNum(cloudMeeting.CloudMeetingData, result);
                    }
                    catch (Exception e)
                    {
                        log.Error(e.ToString());
                    }
                }
            });
        }

        /// <summary>
        /// The four Rx sub-APIs are assigned once in the constructor. The login chain here uses
        /// InitAPI for the public key, login type, login and ability calls.
        /// </summary>
        public VellaLix.Service.RestAPI.Rx.MeetingRestAPI MeetingAPI { get; }
        public AppRestAPI AppAPI { get; }
        public VellaLix.Service.RestAPI.Rx.InitRestAPI InitAPI { get; }
        public VellaLix.Service.RestAPI.Rx.AccountRestAPI AccountAPI { get; }
        #endregion

        #region private member methods
        /// <summary>
        /// Static, so every instance shares one logger.
        /// </summary>
        private static ILog log = LogManager.GetLogger(typeof(RestAPI));


        /// <summary>
        /// Created in the constructor before Provision, which takes it; LogSystemInfo reads its CPU
        /// fields.
        /// </summary>
        private CPUSpec mCpuSpec = null;
        #endregion

        #region private methods

        private ThirdLoginRequest ThirdRequest = null;
        /// <summary>
        /// Created by PrepareLoginRequest. Anonymous, SDK and normal logins all write into it, and
        /// the handlers read its account for login.indentity.
        /// </summary>
        private LoginRequest loginRequest = null;
        private QrCodeLoginRequest qrLoginRequest = null;
        private LXLoginRequest lxLoginRequest = null;
        private ScanLoginTickets tickets = null;
        /// <summary>
        /// 要呼叫的号码类型：普通、匿名
        /// </summary>
        private CallInfoType GalvelioCallType = CallInfoType.NORMAL;

        private string sitePathId = null;

        PhoneLoginRequest phoneRequest = new PhoneLoginRequest();
        #endregion
    }
}
