/*
 * Runs the client's REST sign-in flows: phone verification-code login, anonymous
 * register-and-login, SDK auto-registration and SDK authorization logins, plus the zone-domain
 * lookup and the follow-up requests and token refresh that a login sets off. Each public entry
 * point builds a request and passes it to HttpConnector with a handler; the handler turns the HTTP
 * status into a RestAPIResults value and reports it through mCallbacks. A verification-code login
 * leaves its request in phoneRequest, which AnonymousRegisterAndLogin reuses and a successful
 * registration clears, so those two calls must come in that order. A parsed login response fills
 * shared state in loginData, mUris, mProvision and mUserProfile, then queues configuration,
 * contact, device and meeting requests. SDK logins keep their token in HttpRequest.TOKEN, and on
 * the auto-registration path HandleRefreshTokenResult arms a timer that refreshes it shortly
 * before expiry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using VellaLix.Utils.Common;
using VellaLix.Utils.http;
using System.Web;
using System.Reflection;
using log4net;
using System.Security.Cryptography;
using VellaLix.Service.Types;
using VellaLix.Utils;
using System.Reflection.Emit;
using VellaLix.Service.RestAPI.Rx;
using VellaLix.Module.DataCenter;
using System.Timers;
using System.Reactive.Linq;

namespace VellaLix.Module.RestAPI
{
    public partial class RestAPI
    {
        #region 免密码登录
        /// <summary>
        /// Logs in with a phone number and an SMS-style verification code, then builds and sends a
        /// PhoneLoginRequest. The reply goes to handlePhoneVerifyCodeLogin.
        /// </summary>
        public void restVerifyCodeLogin(string cellphone, string verifyCode, string displayname)
        {
            // Each call replaces phoneRequest. AnonymousRegisterAndLogin later copies the account,
            // code, device and CPU fields from whatever request is stored here.
            phoneRequest = new PhoneLoginRequest();
            phoneRequest.account = cellphone;
            int verifyCodeValue;
            // If the code is not numeric, TryParse leaves verifyCodeValue at 0 and the request is
            // still sent with code 0. AnonymousRegisterAndLogin refuses a stored request whose
            // code is 0.
            if (!int.TryParse(verifyCode, out verifyCodeValue))
            {
                log.Error("restVerifyCodeLogin para error:" + verifyCode);
            }
            phoneRequest.verificationCode = verifyCodeValue;
            phoneRequest.deviceSn = SysInfoUtil.getSystemSerial();
            phoneRequest.deviceType = 5;
            phoneRequest.cores = mCpuSpec.CPU_NumberOfCores;
            // displayname must not be null, because Equals is called on it. An empty name leaves
            // deviceDisplayName unset.
            if (!displayname.Equals(""))
            {
                phoneRequest.deviceDisplayName = displayname;
            }
            phoneRequest.model = "";

            phoneRequest.softVersion = VersionUtil.getSoftwareVersion();
            phoneRequest.hardVersion = "";
            phoneRequest.packageName = "";
            phoneRequest.cpu = mCpuSpec.CPU_Name;

            string msgBody = JsonUtil.toJson(phoneRequest);

            Uri uri;
            // The endpoint depends on the name. An empty or whitespace name selects the plain
            // verify-code login; any other name selects the anonymous variant. A name of "  "
            // passes the Equals check above and is sent as deviceDisplayName, yet it still selects
            // the plain endpoint.
            if (string.IsNullOrWhiteSpace(displayname))
            {
                uri = mUris.getPhoneVerifyCodeLogin();
            }
            else
            {
                uri = mUris.getAnomoPhoneVerifyCodeLogin();
            }
            HttpRequest httpRequest = new HttpPut(uri);
            httpRequest.setData(msgBody);
            log.Info("restVerifyCodeLogin  loginRequest account:" + cellphone);

            // The lambda captures cellphone, so the handler receives the account this request was
            // made for and not the current phoneRequest.
            HttpConnector.postExecute(httpRequest, response => handlePhoneVerifyCodeLogin(response, cellphone), 3, null, true);
        }

        /// <summary>
        /// Reports the outcome of a verify-code login. On a success status, LoginResponseProcess
        /// may lower result to ServerError through its ref parameter, and it may still leave
        /// response set when it does. Both branches report through onRestLoginResult.
        /// </summary>
        private void handlePhoneVerifyCodeLogin(HttpResponse httpResponse, string account)
        {
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            LoginResponse response = null;
            if (result == RestAPIResults.NoError)
            {
                // The account is the one this request was sent for, even when a later
                // restVerifyCodeLogin or a registration has replaced phoneRequest since.
                LoginResponseProcess(httpResponse, ref result, ref response, account);
                mCallbacks.onRestLoginResult(response, result);
            }
            else
            {
                mCallbacks.onRestLoginResult(response, result);
            }
        }
        #endregion

        #region post Anonymuserregister
        /// <summary>
        /// Registers a new account from the stored verification-code login and logs in with it. The
        /// reply goes to handleAnonymousRegisterAndLogin.
        /// </summary>
        public void AnonymousRegisterAndLogin(string displayname, string pwd, string AnonymousName)        
         {
            // restVerifyCodeLogin must have run first and left a non-empty account and a non-zero
            // code in phoneRequest.
            if (phoneRequest != null && !string.IsNullOrEmpty(phoneRequest.account) && phoneRequest.verificationCode != 0)
            {
                Uri uri = mUris.getRegisterAndLoginUrl();
                log.Info("AnonymousRegisterAndLogin:url:" + uri.AbsoluteUri);
                HttpRequest httpRequest = new HttpPost(uri);
                // AnonymousName is used only when both displayname and pwd are empty. For example,
                // displayname "" with pwd "x" keeps the empty display name.
                if (string.IsNullOrEmpty(displayname) && string.IsNullOrEmpty(pwd))
                {
                    displayname = AnonymousName;
                }
                // The request is kept in a field because handleAnonymousRegisterAndLogin reads its
                // loginIdentifier when the reply arrives.
                anonymousRegisterAndLoginRequest = new PhoneRegisterAndLoginRequest()
                {
                    loginIdentifier = phoneRequest.account,
                    verificationCode = phoneRequest.verificationCode,
                    deviceSn = SysInfoUtil.getSystemSerial(),           //  获取设备序列号
                    deviceDisplayName = phoneRequest.deviceDisplayName, //  客户端设备名称
                    password = pwd,
                    user = new PhoneRegisterAndLoginUser()
                    {
                        cellPhone = phoneRequest.account,
                        displayName = displayname
                    },
                    registerSource = "anonymous",
                    cores = phoneRequest.cores,                         //  核心数
                    cpu = phoneRequest.cpu,                             //  CPU型号
                    deviceToken = phoneRequest.deviceToken,             //  Push Token值，APP推送服务至部署的服务器后返回的Token字符串，需要服务器验证
                    deviceType = phoneRequest.deviceType,               //  设备类型
                    freq = phoneRequest.freq,                           //  CPU 频率
                    hardVersion = phoneRequest.hardVersion,             //  客户端硬件版本
                    hasActivityQualification = 0,
                    model = phoneRequest.model,                         //  客户端设备型号
                    softVersion = phoneRequest.softVersion,             //  客户端软件版本
                    registerType = "forbidden"
                };

                // create json body
                string msgBody = JsonUtil.toJson(anonymousRegisterAndLoginRequest);
                httpRequest.setData(msgBody);

                log.Info("AnonymousRegisterAndLogin:msgBody sent for " + anonymousRegisterAndLoginRequest.loginIdentifier);

                HttpConnector.postExecute(httpRequest, handleAnonymousRegisterAndLogin, 3, null, true);
            }
            else
            {
                // When the precondition fails, the method only logs. No callback is raised and no
                // request is sent.
                if (phoneRequest == null)
                {
                    log.Info("AnonymousRegisterAndLogin error: phoneRequest == null");
                }
                else
                {
                    log.Info("AnonymousRegisterAndLogin error: phoneRequest" + JsonUtil.toJson(phoneRequest));
                }
            }
        }

        /// <summary>
        /// On a success status, clears the stored phone request and processes the login. The
        /// result, possibly lowered to ServerError, is then always reported.
        /// </summary>
        private void handleAnonymousRegisterAndLogin(HttpResponse httpResponse)
        {
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);

            log.Info(string.Format("handleAnonymousRegisterAndLogin:--{0}", result));

            LoginResponse response = null;

            if (result == RestAPIResults.NoError)
            {
                // Clearing phoneRequest means another anonymous registration needs a fresh
                // restVerifyCodeLogin first.
                phoneRequest = null;
                // The identity comes from the anonymousRegisterAndLoginRequest field, so it
                // belongs to the most recently built registration request.
                LoginResponseProcess(httpResponse, ref result, ref response, anonymousRegisterAndLoginRequest.loginIdentifier);
            }
            mCallbacks.onRestLoginResult(response, result);
        }

        /// <summary>
        /// Turns a successful login body into client state and starts the follow-up requests.
        /// Unlike handleLoginSuccessResponse, this method leaves the onRestLoginResult call to its
        /// caller and does not call getCustomConfig.
        /// </summary>
        private void LoginResponseProcess(HttpResponse httpResponse, ref RestAPIResults result, ref LoginResponse response, string account)
        {
            // On APPSDK builds, the device-type URL suffix is set again on every login.
            if (mUris.mDeviceType == WinDeviceType.APPSDK)
            {
                mUris.setUrlDeviceType("&deviceType=5");
            }

            // get response json
            string content = System.Text.Encoding.UTF8.GetString(httpResponse.Data);
            try
            {
                log.Info("---LoginResponseProcess--- response:" + LogUtil.Base64Log(content));
                response = (LoginResponse)JsonUtil.toObject(content, typeof(LoginResponse));
                // Stamps the parsed response with the caller's account, which GetMultiConfig later
                // uses as its storage key.
                response.indentity = account;
                loginData = response;
                mUris.mSecureKey = response.securityKey;
                // A response without userProfile or userDevice throws here or two lines below, so
                // it ends in the catch with ServerError.
                mUris.userid = response.userProfile.id;
                
                mProvision.deviceId = response.userDevice.id;
                // enterpriseId is overwritten only by a non-empty value, so a reply without one
                // keeps the previous enterprise.
                if (!String.IsNullOrEmpty(response.userDevice.enterpriseId))
                {
                    mUris.enterpriseId = response.userDevice.enterpriseId;
                }
             
                mUserProfile = response.userProfile;
                
                if (mUserProfile != null)
                {
                    mProvision.id = mUserProfile.id.ToString();

                    // 服务器未返回sip地址是，默认为手机app
                    mProvision.uri = String.IsNullOrEmpty(response.callUri) ? startCallUri(mUserProfile.id.ToString(), mProvision.deviceType): response.callUri;
                }

                mProvision.softwareVersion = VersionUtil.getSoftwareVersion();
                // The shown helpers (GetBaseInfo, GetMakeCallBaseInfo, GetMultiConfig) only queue
                // requests and report later through their own callbacks. None of them changes
                // result here.
                GetBaseInfo();
                GetMakeCallBaseInfo();
                checkContactVersion();
                getServerConfig();
                // By this point response is non-null, because it was already dereferenced above.
                // Its identity keys the stored account status.
                GetMultiConfig(response?.indentity, response.enterpriseSecurityConfigTimeMillis);
                getDeviceConfig();
                getDeviceList();
                getCloudMeetingList(-1);
                mCallbacks.onRestUserProfileChanged(response.userProfile, response.userInEnterprise, response.userDevice, response.securityKey, response.admin, false);
                // 获取企业信息
                getEnterpriseInfo();

            }
            catch (Exception exp)
            {
                // Any exception turns the login into ServerError. State assigned and requests
                // queued before the throw stay in place, and response may already hold the parsed
                // object.
                log.Info("handleLoginResponse, JsonUtil.toObject exception:" + exp.StackTrace);
                result = RestAPIResults.ServerError;
            }            
        }
        /// <summary>
        /// 匿名登录
        /// </summary>
        /// <param name="mAnonymousNewUserDisplayname"></param>
        /// <param name="mAnonymousNewUserPassword"></param>
        public void RestRegisterAndLoginSetInfo(string mAnonymousNewUserDisplayname, string mAnonymousNewUserPassword, string AnonymousName)
        {
            // Passes straight through to AnonymousRegisterAndLogin with the same three arguments.
            AnonymousRegisterAndLogin(mAnonymousNewUserDisplayname, mAnonymousNewUserPassword, AnonymousName);
        }
        #endregion

        #region DomainZone
        // 发起域名请求
        public void QueryZoneDomain(Action action, Dictionary<string, object> paramMap)
        {
            // Looks up the zone domain only while the configured domain server is the zone host.
            // In that case action runs later, and only if the lookup succeeds.
            if (mUris.mDomainServer == ServerManager.GetManager().ZoneHost)
            {
                GetZoneDomain(action, paramMap);
            }
            else
            {
                // Otherwise the lookup is skipped: a null domain is reported with NoError, and
                // action is never invoked on this path.
                mCallbacks.onRestGetZoneDomain(null, RestAPIResults.NoError);
            }
        }

        /// <summary>
        /// Builds the parameter map for a zone lookup. For example, (APPSDK, "abc") yields {"Type":
        /// APPSDK, "Account": "abc"}.
        /// </summary>
        public Dictionary<string, object> CreateZoneDomainParam(WinDeviceType type, string account)
        {
            Dictionary<string, object> param = new Dictionary<string, object>
            {
                { "Type", type},
                { "Account", account }
            };
            return param;
        }

        /// <summary>
        /// Wraps the InitAPI zone lookup. For each result it emits, the callback and domain update
        /// run, and then the result is passed through unchanged to the subscriber.
        /// </summary>
        public IObservable<RxHttpResult<string>> GetZoneDomainObs(Dictionary<string, object> paramMap = null)
        {

            return InitAPI.GetZoneDomain(paramMap).Select(result =>
            {
                log.Info("handleGetZoneDomain result:" + result.Code.ToString());
                string domainServer = string.Empty;
                if (result.IsNoError())
                {
                    domainServer = result.Data;
                }
                // Success needs both a NoError code and a non-empty domain. A NoError reply with
                // empty data is reported as ServerError.
                if (!string.IsNullOrEmpty(domainServer) && result.Code == RestAPIResults.NoError)
                {
                    mCallbacks.onRestGetZoneDomain(domainServer, result.Code);
                    // Listeners are told about the new domain before setDomainServerAddress
                    // applies it.
                    setDomainServerAddress(domainServer);
                }
                else
                {
                    mCallbacks.onRestGetZoneDomain(null, RestAPIResults.ServerError);
                }
                // The original result is returned even after ServerError was reported, so
                // subscribers have to check Data and the code themselves.
                return result;
            });
        }
        
        //获取区域域名
        private void GetZoneDomain(Action action, Dictionary<string, object> paramMap = null)
        {
            // Runs the zone lookup and continues with action only when a domain came back. Every
            // failure is reported as a login failure, because this step precedes login.
            log.Info("<-- GetZoneDomain -->");
            GetZoneDomainObs(paramMap).XySubscribe(result =>
            {
                if (!string.IsNullOrEmpty(result.Data) && result.IsNoError())
                {
                    action?.Invoke();
                }
                else
                {
                    mCallbacks.onRestLoginResult(null, RestAPIResults.ServerError);
                }
            }, exception =>
            {
                // On an exception the Select step never ran, so both the login failure and the
                // zone failure are reported here.
                mCallbacks.onRestLoginResult(null, RestAPIResults.ServerError);
                mCallbacks.onRestGetZoneDomain(null, RestAPIResults.ServerError);
            });
        }
        #endregion

        /// <summary>
        /// Applies a parsed SDK login response much as LoginResponseProcess does, and adds
        /// getCustomConfig. It always ends by reporting the login result, which is NoError unless
        /// the state update throws.
        /// </summary>
        private void handleLoginSuccessResponse(LoginResponse response, RestAPIResults result)
        {
            if (mUris.mDeviceType == WinDeviceType.APPSDK)
            {
                mUris.setUrlDeviceType("&deviceType=5");
            }

            try
            {
                // The response's identity is not stamped on this path, so GetMultiConfig below
                // keys the account status on the indentity value as parsed from the body.
                loginData = response;
                mUris.mSecureKey = response.securityKey;
                mUris.userid = response.userProfile.id;
                
                mProvision.deviceId = response.userDevice.id;
                if (!String.IsNullOrEmpty(response.userDevice.enterpriseId))
                {
                    mUris.enterpriseId = response.userDevice.enterpriseId;
                }
             
                mUserProfile = response.userProfile;
                if (mUserProfile != null)
                {
                    mProvision.id = mUserProfile.id.ToString();

                    // 服务器未返回sip地址是，默认为手机app
                    mProvision.uri = String.IsNullOrEmpty(response.callUri) ? startCallUri(mUserProfile.id.ToString(), mProvision.deviceType): response.callUri;
                }

                mProvision.softwareVersion = VersionUtil.getSoftwareVersion();
                getServerConfig();
                getDeviceConfig();
                GetBaseInfo();
                GetMakeCallBaseInfo();
                checkContactVersion();
                getCustomConfig();
                GetMultiConfig(response?.indentity, response.enterpriseSecurityConfigTimeMillis);
                getDeviceList();
                getCloudMeetingList(-1);
                mCallbacks.onRestUserProfileChanged(response.userProfile, response.userInEnterprise, response.userDevice, response.securityKey, response.admin, false);
                // 获取企业信息
                getEnterpriseInfo();

            }
            catch (Exception exp)
            {
                log.Info("handleLoginResponse, JsonUtil.toObject exception:" + exp.StackTrace);
                // Only the local copy of result changes. The callback below receives ServerError
                // together with the response object.
                result = RestAPIResults.ServerError;
            }

            log.Info("handleLoginSuccessResponse result: " + result.ToString());
            mCallbacks.onRestLoginResult(response, result);
        }

        /// <summary>
        /// Post 
        /// </summary>
        /// <param name="meetingId">会议ID</param>
        /// <param name="callUri">电话会议主Call Uri</param>
        /// <param name="conferenceNo">云会议关联到的电话会议会议记录标识</param>
        public void EndMeeting(string meetingId, string callUri, string conferenceNo)
        {
            // Asks the server to end a cloud meeting. The meeting, call URI and conference record
            // are all placed in the URL, and the request has no body.
            log.Info("endMeeting rest:meetingId:" + meetingId + ", callUri:" + callUri + ", conferenceNo:" + conferenceNo);
            Uri uri = mUris.GetEndMeetingUrl(meetingId, callUri, conferenceNo);
            HttpRequest httpRequest = new HttpPost(uri);

            HttpConnector.postExecute(httpRequest, HandleEndMeetingResponse, 3, null, true);
        }

        /// <summary>
        /// Parses the reply body only on a success status. On any other status, onRestEndMeeting
        /// receives null together with the status.
        /// </summary>
        private void HandleEndMeetingResponse(HttpResponse response)
        {
            RestAPIResults result = GetRestResponseStatusCode(response);
            log.Info(string.Format("handleEndMeetingResponse response:{0}", result));
            EndMeetingResponse endMeetingResponse = null;
            if (result == RestAPIResults.NoError)
            {
                string content = Encoding.UTF8.GetString(response.Data);
                endMeetingResponse = (EndMeetingResponse)JsonUtil.toObject(content, typeof(EndMeetingResponse));
            }
            mCallbacks.onRestEndMeeting(endMeetingResponse, result);
        }
        
        /// <summary>
        /// Reads the stored status for this identity under the key "AccountStatus_" + identity; for
        /// "abc" that is "AccountStatus_abc". It returns true only when a record parses and its
        /// retryLogin flag is set.
        /// </summary>
        private bool CheckNeedRelogin(string indentity)
        {
            //请不要去掉indentity这个参数，防止上层在调用的时候传递indentity不一致产生的问题。
          string statustyStr = mDbMgr.getCommonStringInfo("AccountStatus_" + indentity, false);
            AccountStatus accountstatus = JsonUtil.toObject<AccountStatus>(statustyStr);
            return accountstatus != null && accountstatus.retryLogin;
        }

        /// <summary>
        /// Read-modify-write of the stored account status. account and updateTimeMillis are
        /// overwritten, while fields such as retryLogin keep their stored values.
        /// </summary>
        private void UpdateAccountStatus(string identity, long time)
        {
          log.Info($"UpdateAccountStatus, identity:{identity}, time:{time}");
            //请不要去掉indentity这个参数，防止上层在调用的时候传递indentity不一致产生的问题。
          string accountStatusStr = mDbMgr.getCommonStringInfo("AccountStatus_" + identity, false);
            // If no record parses, a fresh status is created, so the write below always stores a
            // complete record.
            AccountStatus accountStatus =
              JsonUtil.toObject<AccountStatus>(accountStatusStr) ?? new AccountStatus();
            accountStatus.account = identity;
            accountStatus.updateTimeMillis = time;
            mDbMgr.updateCommonStringInfo("AccountStatus_" + identity, JsonUtil.toJson(accountStatus), false);
        }

        /// <summary>
        /// Chooses the update time for the "all" multi-config request. A stored record's time wins
        /// over the one from the server.
        /// </summary>
        private void GetMultiConfig(string indentity, long updateTime = 0)
        {
            string statustyStr = mDbMgr.getCommonStringInfo("AccountStatus_" + indentity, false);
            AccountStatus status = JsonUtil.toObject<AccountStatus>(statustyStr);
            // For example, with a stored time of 1000 and a login reporting 5000, the request uses
            // 1000. Only when no record exists is 5000 used and saved.
            if (status != null)
            {
                updateTime = status.updateTimeMillis;
            }
            else
            {
              status = new AccountStatus {updateTimeMillis = updateTime};
            }
            // The record is written back in both cases. When it already existed, it is stored
            // unchanged.
            mDbMgr.updateCommonStringInfo("AccountStatus_" + indentity, JsonUtil.toJson(status), false);
            GetMultiConfig(indentity, updateTime, "all");
        }

        /// <summary>
        /// Fetches configuration changed since updateTimeMillis for configType. The parsed config
        /// is tagged with the identity before it is reported.
        /// </summary>
        public void GetMultiConfig(string indentity, long updateTimeMillis, string configType)
        {
            log.Info($"GetMultiConfig, userId:{indentity}, updateTimeMills:{updateTimeMillis}, configType:{configType}");
            Uri uri = mUris.GetMultiConfigUri(updateTimeMillis, configType);
            log.Info($"GetMultiConfig, uri:" + LogUtil.Base64Log(uri.ToString()));
            HttpRequest httpRequest = new HttpGet(uri);
            HttpConnector.postExecute(httpRequest, response =>
            {
                RestAPIResults result = GetRestResponseStatusCode(response);
                log.Info(string.Format("HandleMultiConfig, results:{0}", result));
                MultiConfig multiConfig = null;
                if (result == RestAPIResults.NoError)
                {
                    string buff = Encoding.UTF8.GetString(response.Data);
                    log.Info($"GetMultiConfig buff:" + buff);
                    multiConfig = JsonUtil.toObject<MultiConfig>(buff);
                    // A body that does not parse is reported as a null config.
                    if (multiConfig != null)
                        multiConfig.userId = indentity;
                }
                mCallbacks.onRestMultiConfig(multiConfig, result);
            }, 3, null, true);
        }
        
        /// <summary>
        /// Asks whether stronger password rules apply to the account. Any failure or unparsable
        /// body is reported as false.
        /// </summary>
        public void GetEnhancePasswordConfig(string account)
        {
            log.Info($"GetEnhancePasswordConfig: account:{account}");
            var uri = mUris.GetEnhancePasswordConfigUri(account);
            var req = new HttpGet(uri);
            HttpConnector.postExecute(req, (response) => {
                RestAPIResults results = GetRestResponseStatusCode(response);
                log.Info($"GetEnhancePasswordConfig: results:{results}");

                var enhance = false;
                if (results == RestAPIResults.NoError)
                {
                    EnhancePasswordConfig config = JsonUtil.toObject<EnhancePasswordConfig>(Encoding.UTF8.GetString(response.Data));
                    if (config != null) enhance = config.enhancePassword;
                }
                mCallbacks.onRestEnhancePasswordConfig(enhance);
            }, 3, null, true);
        }

        /// <summary>
        /// Posts stateMsg as the raw body, without serializing it. Unlike the other requests here,
        /// it goes through postExecuteOnSecondThread with its own arguments and an optional delay.
        /// </summary>
        public void sendDeviceState(string stateMsg, double delay = 0)
        {
            log.Info("<-- sendDeviceState -->: " + stateMsg);
            Uri uri = mUris.getDeviceStateUrl();
            HttpRequest httpRequest = new HttpPost(uri);
            httpRequest.setData(stateMsg);

            HttpConnector.postExecuteOnSecondThread(httpRequest, handleSendDeviceStateResponse, 5, delay);
        }

        /// <summary>
        /// Only the status is reported. Any reply body is ignored.
        /// </summary>
        private void handleSendDeviceStateResponse(HttpResponse httpResponse)
        {
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            log.Info("handleSendDeviceStateResponse result: " + result.ToString());

            mCallbacks.onRestDeviceStateResponse(result);
        }

        /// <summary>
        /// 读取客户端基础信息
        /// </summary>
        public void GetBaseInfo()
        {
            // Reports only the virtualCellPhone flag from the base info. A failed request or
            // unparsable body reports false.
            Uri uri = mUris.GetBaseInfoUri();
            HttpRequest httpRequest = new HttpGet(uri);
            HttpConnector.postExecute(httpRequest, response =>
            {
                RestAPIResults result = GetRestResponseStatusCode(response);
                log.Info(string.Format("GetBaseInfo result: {0}", result));

                bool ifShow = false;
                if(result == RestAPIResults.NoError)
                {
                    BaseInfo baseInfo = JsonUtil.toObject<BaseInfo>(Encoding.UTF8.GetString(response.Data));
                    if(baseInfo != null)
                    {
                        ifShow = baseInfo.virtualCellPhone;
                    }
                }
                mCallbacks.onRestBaseInfo(ifShow);
            }, 3, null, true);
        }
        
        /// <summary>
        /// 获取直拨配置信息
        /// </summary>
        public void GetMakeCallBaseInfo()
        {
            // The reply is an envelope, RestBaseResult, and only its data member is reported. The
            // caller gets null when the request fails or the envelope does not parse.
            Uri uri = mUris.GetMakeCallBaseInfoUri();
            HttpRequest httpRequest = new HttpGet(uri);
            HttpConnector.postExecute(httpRequest, response =>
            {
                RestAPIResults result = GetRestResponseStatusCode(response);
                log.Info(string.Format("GetMakeCallBaseInfo result:{0}", result));

                MakeCallBaseInfo baseInfo = null;

                if (result == RestAPIResults.NoError)
                {
                    RestBaseResult<MakeCallBaseInfo> backResult = JsonUtil.toObject<RestBaseResult<MakeCallBaseInfo>>(Encoding.UTF8.GetString(response.Data));
                    if (backResult != null)
                    {
                        baseInfo = backResult.data;
                    }
                }
                mCallbacks.onRestMakeCallBaseInfo(baseInfo, result);
            }, 3, null, true);
        }
        #region 扩展客户端自注册登录同步
        /// <summary>
        /// Registers and logs in an external SDK user in one PUT. The identifiers travel in the
        /// URL, and the JSON body carries only device details.
        /// </summary>
        public void sdkAutoRegisterAndLogin(string extId, string displayName, string extUserId)
        {
            Uri uri = mUris.getSDKAutoRegisterAndLoginUrl(extId, displayName, extUserId);
            HttpRequest httpRequest = new HttpPut(uri);
            // Add header
            httpRequest.Headers.Add(HttpRequest.HEADER_CONTENT_TYPE, HttpRequest.CONTENT_TYPE_JSON);
            // create loginRequest
            AutoRegisterAndLogin loginRequest = new AutoRegisterAndLogin()
            {
                deviceSn = SysInfoUtil.getSystemSerial(),
                deviceType = 5,
                cores = mCpuSpec.CPU_NumberOfCores,
                freq = 0,
                cpu = mCpuSpec.CPU_Name,
                deviceDisplayName = String.Empty,
                model = String.Empty
            };

            string msgBody = JsonUtil.toJson(loginRequest);
            httpRequest.setData(msgBody);
            log.Info("sdkAutoRegisterAndLogin loginRequest:" + LogUtil.Base64Log(httpRequest.Uri.ToString()) + "body: " + LogUtil.Base64Log(msgBody));
            HttpConnector.postExecute(httpRequest, handleAutoRegisterAndLogin, 3, null, true);
        }

        /// <summary>
        /// Handles the auto-registration reply. A body that does not parse is reported as
        /// NoResponse, and a failed status is reported as itself.
        /// </summary>
        private void handleAutoRegisterAndLogin(HttpResponse response)
        {
            RestAPIResults result = GetRestResponseStatusCode(response);
            log.Info("handleAutoRegisterAndLogin: result=" + result.ToString());

            if (response != null
                && result == RestAPIResults.NoError
                && response.hasData())
            {
                LoginResponse lr = JsonUtil.toObject<LoginResponse>(System.Text.Encoding.UTF8.GetString(response.Data));
                if (lr != null)
                {
                    log.Info("handleAutoRegisterAndLogin:  " + LogUtil.Base64Log(Encoding.UTF8.GetString(response.Data)));

                    // TOKEN is assigned before handleLoginSuccessResponse, so the new value is
                    // already in place when that method queues its follow-up requests.
                    HttpRequest.TOKEN = lr != null ? lr.token : null;
                    handleLoginSuccessResponse(lr, RestAPIResults.NoError);
                    // Going through HandleRefreshTokenResult arms the refresh timer when the token
                    // is a Token. It also fetches signature info when a ClientID is set.
                    HandleRefreshTokenResult(HttpRequest.TOKEN, RestAPIResults.NoError);
                }
                else
                    mCallbacks.onRestLoginResult(null, RestAPIResults.NoResponse);
            }
            else
            {
                mCallbacks.onRestLoginResult(null, result);
            }

        }
        /// <summary>
        /// Logs in an external user with an authorization code. The URL carries the external user
        /// id, and the body carries the display name and code.
        /// </summary>
        public void sdkAuthLoginWithExtUserId(string extId, string displayName, string extUserId, string authCode)
        {
            Uri uri = mUris.getSDKAuthLoginUrl(extId, extUserId, false);
            HttpRequest httpRequest = new HttpPost(uri);

            // Add header
            httpRequest.Headers.Add(HttpRequest.HEADER_CONTENT_TYPE, HttpRequest.CONTENT_TYPE_JSON);

            // create loginRequest
            SDKAuthLogin loginRequest = new SDKAuthLogin()
            {
                deviceSn = SysInfoUtil.getSystemSerial(),
                deviceType = 5,
                displayName = displayName,
                authCode = authCode
            };

            string msgBody = JsonUtil.toJson(loginRequest);
            httpRequest.setData(msgBody);

            log.Info("sdkAuthLoginWithUserId loginRequest:" + LogUtil.Base64Log(httpRequest.Uri.ToString()) + "body: " + LogUtil.Base64Log(msgBody));
            HttpConnector.postExecute(httpRequest, handleSDKAuthLogin, 3, null, true);
        }
        /// <summary>
        /// Same endpoint as above with an empty external user id. The token is sent in the authCode
        /// field.
        /// </summary>
        public void sdkAuthLoginWithExtToken(string extId, string authToken)
        {
            Uri uri = mUris.getSDKAuthLoginUrl(extId, "", false);
            HttpRequest httpRequest = new HttpPost(uri);

            // Add header
            httpRequest.Headers.Add(HttpRequest.HEADER_CONTENT_TYPE, HttpRequest.CONTENT_TYPE_JSON);

            // create loginRequest
            SDKAuthLogin loginRequest = new SDKAuthLogin()
            {
                deviceSn = SysInfoUtil.getSystemSerial(),
                deviceType = 5,
                authCode = authToken
            };

            string msgBody = JsonUtil.toJson(loginRequest);
            httpRequest.setData(msgBody);

            log.Info("sdkAuthLoginWithAuthcode loginRequest:" + LogUtil.Base64Log(httpRequest.Uri.ToString()) + "body: " + LogUtil.Base64Log(msgBody));
            HttpConnector.postExecute(httpRequest, handleSDKAuthLogin, 3, null, true);
        }

        /// <summary>
        /// Logs in with an account and password in two steps: fetch the server's public key, then
        /// send the password encrypted with it along with that key.
        /// </summary>
        public void sdkAuthLoginWithXYAccount(string extId, string xyAccount, string xyPassword, string countryCode)
        {
            log.Info("<--sdkAuthLoginWithXYAccount-->"); 

            log.Info("GetPublicKey start");
            Uri pubKeyUri = mUris.GetPublicKeyUri();
            HttpRequest pubKeyRequest = new HttpGet(pubKeyUri);
            // The login request is built only inside this callback, because the password cannot be
            // encrypted until the key has arrived.
            HttpConnector.postExecute(pubKeyRequest, pubKeyRes =>
            {
                RestAPIResults pubKeyRst = GetRestResponseStatusCode(pubKeyRes);
                log.Info("GetPublicKey end, result=" + pubKeyRst.ToString());

                if (pubKeyRes != null
                    && pubKeyRst == RestAPIResults.NoError
                    && pubKeyRes.hasData())
                {
                    PublicKey key = JsonUtil.toObject<PublicKey>(System.Text.Encoding.UTF8.GetString(pubKeyRes.Data));
                    if (key != null)
                    {
                        Uri uri = mUris.getSDKAuthLoginUrl(extId, "", false);
                        HttpRequest httpRequest = new HttpPost(uri);

                        // Add header
                        httpRequest.Headers.Add(HttpRequest.HEADER_CONTENT_TYPE, HttpRequest.CONTENT_TYPE_JSON);

                        // create loginRequest
                        SDKAuthLogin loginRequest = new SDKAuthLogin()
                        {
                            deviceSn = SysInfoUtil.getSystemSerial(),
                            deviceType = 5,
                            account = xyAccount,
                            password = PasswordProtection.GetEncryptPwd(xyPassword, key.pubKey),
                            pubKey = key.pubKey
                        };
                        // countryCode is sent only when the caller supplied one.
                        if (!string.IsNullOrEmpty(countryCode)) loginRequest.countryCode = countryCode;

                        string msgBody = JsonUtil.toJson(loginRequest);
                        httpRequest.setData(msgBody);

                        log.Info("sdkAuthLoginWithXYAccount authLogin :" + LogUtil.Base64Log(httpRequest.Uri.ToString()) + "body: " + LogUtil.Base64Log(JsonUtil.toJson(loginRequest)));
                        HttpConnector.postExecute(httpRequest, handleSDKAuthLogin, 3, null, true);

                        // Returning here keeps a successful key fetch from falling through to the
                        // error report below.
                        return;
                    }
                }

                // Reached on a failed status, an empty body or an unparsable key. Each of these is
                // reported to the login listener as ServerError.
                log.Error("GetPublicKey error :" + LogUtil.Base64Log(JsonUtil.toJson(pubKeyRes)));
                mCallbacks.onRestLoginResult(null, RestAPIResults.ServerError);
            }, 3, null, true);
        }

        /// <summary>
        /// Shared handler for the three SDK auth logins. It reports NoResponse for an unparsable
        /// body and the raw status otherwise.
        /// </summary>
        private void handleSDKAuthLogin(HttpResponse response)
        {
            RestAPIResults result = GetRestResponseStatusCode(response);
            log.Info("handleSDKAuthLogin: result=" + result.ToString());

            if (response != null
                && result == RestAPIResults.NoError
                && response.hasData())
            {
                LoginResponse lr = JsonUtil.toObject<LoginResponse>(System.Text.Encoding.UTF8.GetString(response.Data));
                if (lr != null)
                {
                    log.Info("handleSDKAuthLogin:  " + LogUtil.Base64Log(System.Text.Encoding.UTF8.GetString(response.Data)));

                    HttpRequest.TOKEN = lr != null ? lr.token : null;
                    handleLoginSuccessResponse(lr, RestAPIResults.NoError);
                    // Unlike handleAutoRegisterAndLogin, this calls the listener directly and
                    // skips HandleRefreshTokenResult. No refresh timer is armed here, and no
                    // signature info is fetched.
                    mCallbacks.onRefreshTokenResult(HttpRequest.TOKEN, RestAPIResults.NoError);
                }
                else
                    mCallbacks.onRestLoginResult(null, RestAPIResults.NoResponse);
            }
            else
            {
                mCallbacks.onRestLoginResult(null, result);
            }
        }
        #endregion
        #region token Refreshtoken OAuth

        /// <summary>
        /// Sends the current refresh token. Without a token, nothing is sent and no callback is
        /// raised.
        /// </summary>
        public void refreshToken()
        {
            if (HttpRequest.TOKEN != null)
            {
                Uri uri = mUris.getRefreshTokenUrl();
                HttpRequest httpRequest = new HttpPost(uri);

                // The body is built by string concatenation around TOKEN.refresh_token, not
                // through JsonUtil.
                string msgBody = "{\"refresh_token\":\"" + HttpRequest.TOKEN.refresh_token + "\"}";
                httpRequest.setData(msgBody);

                HttpConnector.postExecute(httpRequest, handleRefreshToken, 3, null, true);
            }
            else
            {
                log.Info("---refreshToken--- TOKEN is null");
            }
        }

        private void handleRefreshToken(HttpResponse response)
        {
            RestAPIResults result = GetRestResponseStatusCode(response);
            // On failure, or on an empty or unparsable body, TOKEN keeps its previous value and that value is
            // still passed to HandleRefreshTokenResult.
            if (result == RestAPIResults.NoError && response.hasData())
            {
                RefreshToken access_tokenRet = JsonUtil.toObject<RefreshToken>(System.Text.Encoding.UTF8.GetString(response.Data));
                // A body that does not parse is handled like an empty one.
                if (access_tokenRet != null)
                    HttpRequest.TOKEN = access_tokenRet.data;
            }

            HandleRefreshTokenResult(HttpRequest.TOKEN, result);
        }

        /// <summary>
        /// Arms the refresh timer. The argument is treated as seconds, because it is multiplied by
        /// 1000 to get the Interval in milliseconds.
        /// </summary>
        private void _startRefreshToken(long tokenExpiresTimeFromNo = 0)
        {
            log.Info($"startRefreshToken===> tokenExpiresTimeFromNo={tokenExpiresTimeFromNo}");
            // A timer is created only when none exists. If one is already set, the new expiry is
            // ignored and the existing interval is kept.
            if (null == refreshtokenTimer)
            {
                refreshtokenTimer = new Timer();
                refreshtokenTimer.Elapsed += new ElapsedEventHandler(RefreshtokenTimer_Elapsed);
                // The refresh is scheduled 60 seconds before expiry. For example, 7200 gives (7200
                // - 60) * 1000 = 7,140,000 ms. A value of 60 or less, including the default 0,
                // gives 10 seconds.
                if (tokenExpiresTimeFromNo > 60)
                    refreshtokenTimer.Interval = (tokenExpiresTimeFromNo - 60) * 1000;
                else refreshtokenTimer.Interval = 10 * 1000;
                refreshtokenTimer.Enabled = true;
            }

            if (refreshtokenTimer.Enabled) refreshtokenTimer.Start();
        }

        private void RefreshtokenTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // The timer is one-shot in effect. It is disposed before the refresh is sent, so the
            // field is already null whenever handleRefreshToken runs, and a new one is only
            // started when the refresh succeeds in HandleRefreshTokenResult. A failed refresh
            // therefore leaves no timer running.
            _stopRefreshToken();
            refreshToken();
            log.Info("RefreshtokenTimer===> refreshToken()");
        }

        /// <summary>
        /// Can be called repeatedly without harm. Clearing the field lets the next
        /// _startRefreshToken create a new timer.
        /// </summary>
        private void _stopRefreshToken()
        {
            if (refreshtokenTimer != null)
            {
                refreshtokenTimer.Enabled = false;
                refreshtokenTimer.Dispose();
                refreshtokenTimer = null;
            }
        }

        /// <summary>
        /// Common end point for token results. Success re-arms the timer from the token's expiry,
        /// and failure stops it. Either way, the listener gets resp and result.
        /// </summary>
        public void HandleRefreshTokenResult(object resp, RestAPIResults result)
        {
            if (result == RestAPIResults.NoError)
            {
                // fetch security key
                if (!String.IsNullOrEmpty(HttpRequest.ClientID))
                    GetServerSignatureInfo();

                // Only a Token instance re-arms the timer. A null or different object leaves no
                // timer running after a successful result.
                Token t = resp != null ? resp as Token : null;
                if (t != null)
                    _startRefreshToken(t.expires_in);
            }
            else
            {
                log.Error("OnRefreshTokenResult----fail:" + result.ToString());
                // handleRefreshToken still passes the old TOKEN on failure, but no new timer is
                // started here.
                _stopRefreshToken();
            }
            mCallbacks.onRefreshTokenResult(resp, result); 
        }
        #endregion
    }
}
