/*
 * Builds the absolute URIs that the client uses to reach REST endpoints, log and upload servers,
 * and embedded web pages. Most methods join a fixed path prefix and a query made from the current
 * security key, customer key, user id, device id and device-type fragment, then pass host, path
 * and query to httpUri. httpUri adds a scheme and port to the host and appends a fresh tid
 * parameter. Endpoints on other hosts are read from mServerCofig; most of those methods return
 * null or an empty string while it is unset, so it must be assigned before they are used.
 * String-returning page methods keep {0} or {1} placeholders for the caller to fill with
 * string.Format. SetServerAddress, the ports and the key fields must be set beforehand, because
 * every call reads them at that moment.
 */
using System;
using WinXYSDK;
using System.Reflection;
using log4net;
using System.Data;
using VellaLix.Service.Types;
using VellaLix.Utils.Common;
using System.Text;
using VellaLix.Utils;
using System.Collections.Generic;
using VellaLix.Utils.http;

namespace VellaLix.Module.RestAPI
{    
    public class RestUris {

		/// <summary>
		/// Path prefixes shared by the builders below. Each one starts and ends with a slash, so
		/// the text that follows is appended without a separator.
		/// </summary>
		private const string mApiRestV1Prefix = "/api/rest/v1/";
		private const string mPathPrefixV1 = "/api/rest/v1/en/";
		private const string mApiRestV2Prefix = "/api/rest/v2/";
		private const string mApiRestV3Prefix = "/api/rest/v3/";
		private const string mApiRestV3EnPrefix = "/api/rest/v3/";
		private const string mPathPrefix = "/api/rest/v3/en/";
		private const string mConfigPrefix = "/api/rest/v3/nemo/";
		private const string mPathPrefixV4 = "/api/rest/v4/en/";
		private const string mApiRestV6Prefix = "/api/rest/v6/";
		private const string mExternalV1Prefix = "/api/rest/external/v1/";
		private const string mPageV2Prefix = "/page/api/rest/v2/";
		private const string mAuthV1Prefix = "/api/rest/iauth/v1/en/";
		private const string mAuthV5Prefix = "/api/rest/iauth/v5/en/";
		private const string mRestCssV1Prefix = "/api/rest/css/v1/";
		private const string mClientConfigPrefix = "/api/rest/clientConfg/external/";
		private const string mRestUssSecPreFix = "/api/rest/uss/external/sec/";
        /// <summary>
        /// Set once in the constructor: BRUCE gets its own login prefix and every other device type
        /// uses mPathPrefix. getLogin for BRUCE, the QR, oauth and phone login paths, and the
        /// anonymous verification code path all start with it.
        /// </summary>
        private readonly string mLoginPathPrefix;




        /// <summary>
        /// Public and read by many builders to choose a branch, such as BRUCE versus the rest or
        /// PC_ASSISTANT versus the rest. Changing it after construction does not change
        /// mLoginPathPrefix or mUrlDeviceType.
        /// </summary>
        public WinDeviceType mDeviceType;

        /// <summary>
        /// Compared by exact string equality with mServer in getVersion to decide which host the
        /// version check goes to.
        /// </summary>
        private const string selrozaServer = "videocloud.selroza.cn";

        /// <summary>
        /// Logger named after the declaring class, found through reflection on the static
        /// initializer.
        /// </summary>
        private static ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.Name);

        /// <summary>
        /// Call state read by GenerateExtendMeettingQuery. While it is null, the in-meeting URIs
        /// get no mpvc or conferenceNo parameters.
        /// </summary>
        private CallStateChangedInfoManaged mCallInfoManaged;

        
        /// <summary>
        /// Port that httpUri applies only to hosts that carry an explicit http scheme and no port
        /// of their own.
        /// </summary>
        private int mHttpPort;

        /// <summary>
        /// Port that httpUri adds to a bare host without a colon, and to an explicit https host
        /// without a port.
        /// </summary>
        private int mHttpsPort;

        /// <summary>
        /// Backing field of ServerAddress. Once it has been built or assigned, the ServerAddress
        /// getter keeps returning the same instance.
        /// </summary>
        private DBAddressInfo address;

        
		/// <summary>
		/// Stores the latest call state. Later handup, handdown, mute, unmute, rename and
		/// clear-hands URIs pick up its values through GenerateExtendMeettingQuery.
		/// </summary>
		public void UpdateCallInfo(CallStateChangedInfoManaged callInfo) {
            mCallInfoManaged = callInfo;
        }
        /// <summary>
        /// Setting the port changes only later httpUri results. An address object that
        /// ServerAddress has already cached keeps the old port.
        /// </summary>
        public int HttpPort
        {
            set
            {
                mHttpPort = value;
            }
            get
            {
                return mHttpPort;
            }
        }

        public int HttpsPort
        {
            set
            {
                mHttpsPort = value;
            }
            get
            {
                return mHttpsPort;
            }
        }

        /// <summary>
        /// Yields private when the software version string starts with 10 and public for any other
        /// version.
        /// </summary>
        private string Cloudsoftversion
        {
            get
            {
                return VersionUtil.getSoftwareVersion().StartsWith("10") ? "private" : "public";
            }
        }

        /// <summary>
        /// The device type decides both the login prefix and the deviceType fragment that many
        /// queries append. Each fragment begins with an ampersand because it always follows another
        /// parameter.
        /// </summary>
        public RestUris(WinDeviceType deviceType) {
            mDeviceType = deviceType;
            if(deviceType == WinDeviceType.BRUCE) {
                mLoginPathPrefix = "/api/rest/v3/bruce/";
                mUrlDeviceType = "&deviceType=7";
            } else {
                mLoginPathPrefix = mPathPrefix;
                mUrlDeviceType = "&deviceType=5";
            }
        }

        /// <summary>
        /// Sent by getVersion (except on the selroza host), GetMultiConfigUri and
        /// getInvite2ClassUrl. ResetData clears only this field.
        /// </summary>
        public string enterpriseId = string.Empty;
		public string model          = string.Empty;
        public long userid           = 0;
        public long deviceId         = 0;
        /// <summary>
        /// Read once, when the object is created, and then sent as the version parameter of the web
        /// page URLs.
        /// </summary>
        public string mH5Version     = VersionUtil.getSoftwareVersion();

		/// <summary>
		/// Empty until assigned from outside. Most queries embed it as it stands, so until then
		/// they carry an empty securityKey value.
		/// </summary>
		public string mSecureKey = "";

		public string AssistantPublicServer = string.Empty;
        /// <summary>
        /// Key sent instead of mSecureKey in the PC_ASSISTANT branches of the network test, route
        /// and net tool URIs.
        /// </summary>
        public string mSdkSecurity = string.Empty;


        /// <summary>
        /// Server configuration that holds the hosts and page URLs. It is null until assigned;
        /// getAiUserInfo, getAiUserProfile and getVoteUrl read it without a check, so it must be
        /// set before they are called.
        /// </summary>
        public ServerConfigResponse mServerCofig = null;
        /// <summary>
        /// Host used by most builders. SetServerAddress and SetDomainServerAddress set it, and
        /// getLogin for a dispatcher client may replace it.
        /// </summary>
        private string mServer = string.Empty;
        /// <summary>
        /// Set only by SetServerAddress, so SetDomainServerAddress leaves it pointing at the
        /// original server.
        /// </summary>
        public string mDomainServer = string.Empty;
        /// <summary>
        /// Read from the system serial when the object is created. It is the deviceSn of the QR
        /// login info and status queries.
        /// </summary>
        public string deviceSN = SysInfoUtil.getSystemSerial();
        /// <summary>
        /// Sent together with deviceSN when polling the QR login status.
        /// </summary>
        public string QRloginToken = "";
        /// <summary>
        /// Customer key sent as customizedkey by the login, registration, version and page URLs. It
        /// stays empty until SetCustomerKey is called.
        /// </summary>
        private string mCustomerKey = "";
        /// <summary>
        /// Fragment appended as it is to many queries. Values passed to setUrlDeviceType must
        /// include their own leading ampersand, or the parameter merges into the one before it.
        /// </summary>
        private string mUrlDeviceType = "";

        /// <summary>
        /// True only when a replacement login path has been set and MCU detection was requested in
        /// the same SetLoginPath call.
        /// </summary>
        public bool isRalvozoNetTest {
            get {
                return !string.IsNullOrEmpty(mReplaceLoginPath) && withMcuDetect;
            }
        }

        /// <summary>
        /// True only when SetLoginPath supplied both a non-empty path and a non-empty token.
        /// </summary>
        public bool isRalvozoLogin {
            get {
                return !string.IsNullOrEmpty(mReplaceLoginPath) && !string.IsNullOrEmpty(mLoginToken);
            }
        }

        /// <summary>
        /// Clears only the enterprise id. Keys, user id, device id and server settings stay as they
        /// are.
        /// </summary>
        public void ResetData() {
            enterpriseId = string.Empty;
        }

        /// <summary>
        /// Replaces the fragment the constructor chose. deviceType() keeps returning the value
        /// derived from mDeviceType, so the two can differ after this call.
        /// </summary>
        public void setUrlDeviceType(string deviceType) {
            mUrlDeviceType = deviceType;
        }
		/// <summary>
		/// Returns the same number the constructor wrote into mUrlDeviceType: 7 for BRUCE and 5 for
		/// every other type.
		/// </summary>
		public int deviceType() {
			if (mDeviceType == WinDeviceType.BRUCE) {
				return 7;
			} else {
				return 5;
			}
		}
		/// <summary>
		/// Turns a host and path into an absolute URI. A host without // gets https, plus
		/// mHttpsPort if it has no colon. A host with a scheme goes through UriBuilder and receives
		/// the matching stored port only when no port follows the scheme. For example, a bare host
		/// h with mHttpsPort 443 and path /p becomes https, then h:443, then /p, followed by ?tid=.
		/// </summary>
		private Uri httpUri(string host, string path,
                            string query  = null, string fragment = null) {
            string uri = string.Empty;
            if(host.IndexOf("//", StringComparison.Ordinal) == -1)
            {
                // Any colon counts as a port here, because a bare host has no scheme colon.
                if(host.IndexOf(":", StringComparison.Ordinal) == -1){
                    host = host + ":" + mHttpsPort;
                }
                uri = "https://" + host + path;
            }
            else
            {
                // The port search starts at the //, so the scheme's own colon, which comes before
                // it, is not mistaken for a port.
                int index = host.IndexOf("//", StringComparison.Ordinal);
                UriBuilder hostUri = new UriBuilder(host + path);
                if(host.IndexOf(":",index,StringComparison.Ordinal) == -1){
                    // Only the http and https schemes get a stored port. Other schemes keep
                    // whatever port UriBuilder assigns by default.
                    if(hostUri.Scheme == "https"){
                        hostUri.Port = mHttpsPort;
                    }else if(hostUri.Scheme == "http"){
                        hostUri.Port = mHttpPort;
                    }
                }
                uri = hostUri.Uri.ToString();
            }
            // Every URI built here gets its own tid, and a caller query is kept in front of it.
            // From this point on, query always holds at least the tid.
            if (string.IsNullOrEmpty(query)) {
                query = "tid=" + RestApidtid();
            } else {
                query = query + "&tid=" + RestApidtid();
            }

            if (!string.IsNullOrEmpty(query)) {
                // Many callers put their query string inside path. In that case the tid and any
                // caller query are joined with an ampersand instead of starting a second question
                // mark, for example /x?a=1 plus b=2 gives /x?a=1&b=2&tid=.
                if (uri.Contains("?")) {
                    uri = uri + "&" + query;
                } else {
                    uri = uri + "?" + query;
                }
            }

            return ResourceHelper.CreateUri(uri);
        }

        /// <summary>
        /// Maps each listed device type to a fixed client type string. Any type not listed yields
        /// windows_unknown.
        /// </summary>
        public static string GetGatewayClientType(WinDeviceType type) {
            switch(type) {
                case WinDeviceType.PC_CLIENT :
                    return "windows_client";
                case WinDeviceType.APPSDK :
                    return "windows_sdk";
                case WinDeviceType.PC_ASSISTANT:
                    return "windows_assistant";
                case WinDeviceType.DISPATCHER_CLIENT:
                    return "windows_dispatcher";
                case WinDeviceType.BRUCE :
                    return "windows_bruce";
                case WinDeviceType.MATRIX :
                    return "windows_matrix";
                default :
                    return "windows_unknown";
            }
        }
        /// <summary>
        /// Logs the address as JSON, then points both mServer and mDomainServer at its host, copies
        /// both ports and keeps the same object as ServerAddress.
        /// </summary>
        public void SetServerAddress(DBAddressInfo info)
        {
            log.Info("SetServerAddress : " + JsonUtil.toJson(info));
            mServer = info.mServerAddress;
            mDomainServer = info.mServerAddress;
            mHttpPort = info.mHttpPort;
            mHttpsPort = info.mHttpsPort;
            ServerAddress = info;
        }

        /// <summary>
        /// Changes only the host used for later URIs. The ports, mDomainServer and the cached
        /// ServerAddress keep their earlier values.
        /// </summary>
        public void SetDomainServerAddress(string addr)
        {
            log.Info("SetDomainServerAddress : " + addr);
            mServer = addr;
        }

        /// <summary>
        /// When nothing has been assigned, the getter builds an address from the current host and
        /// ports on first read, and later port or host changes do not update that instance.
        /// </summary>
        public DBAddressInfo ServerAddress {
            set{
                address = value;
            }
            get{
                if (address == null)
                {
                    address = new DBAddressInfo(){mServerAddress=mServer, mHttpPort=mHttpPort, mHttpsPort = mHttpsPort};
                }
                return address;
            }
        }
        public void SetCustomerKey(string customerKey)
        {
            mCustomerKey = customerKey;
        }


		/// <summary>
		/// Built directly on accessServer rather than through httpUri, so no tid is added and no
		/// port is inserted. With the default sigVersion the query carries an empty sigver value.
		/// </summary>
		public Uri getPushServerUri(string sigVersion = "") {
            if (mServerCofig == null) {
				return null;
			}
			var queryString = string.Format("securityKey={0}&sigver={1}&userId={2}", mSecureKey,
					sigVersion, userid) + mUrlDeviceType;
			string pushServerUri = mServerCofig.accessServer + "/websocket/message?"+queryString;
			return ResourceHelper.CreateUri(pushServerUri);
		}

		/// <summary>
		/// Uses the same websocket endpoint as getPushServerUri but identifies the device only by
		/// the serial passed in.
		/// </summary>
		public Uri getWaitActivate(string deviceSn) {
			if(mServerCofig == null) return null;
			var queryString = string.Format("deviceSn={0}", deviceSn);
			string pushServerUri = mServerCofig.accessServer + "/websocket/message?"+queryString;
			return ResourceHelper.CreateUri(pushServerUri);
		}


        /// <summary>
        /// Uses the deviceId parameter, not the field of the same name.
        /// </summary>
        public Uri getDeviceConfigUri(long deviceId) {
            string path = string.Format ("{0}device/{1}/configs", mPathPrefix, deviceId);
            string query = string.Format("securityKey={0}", mSecureKey) + mUrlDeviceType;


            return httpUri(mServer, path, query);
        }

        /// <summary>
        /// The literal path equals mPathPrefix followed by devices/{id}/uicustomization.
        /// </summary>
        public Uri getUICustomization(long deviceId){
            string path = string.Format("/api/rest/v3/en/devices/{0}/uicustomization",deviceId);
            string query = string.Format("securityKey={0}",mSecureKey) + mUrlDeviceType;
            return httpUri(mServer, path, query);
        }


        /// <summary>
        /// The query is keyed by the customer key, not the security key.
        /// </summary>
        public Uri getCustomConfigUri(long deviceId)
        {
            string path = string.Format("{0}clientcustomization", mPathPrefix);
            string query = string.Format("customizedkey={0}", mCustomerKey) + mUrlDeviceType;

            return httpUri(mServer, path, query);
        }

        /// <summary>
        /// Sends only the security key, without the device-type fragment.
        /// </summary>
        public Uri getUserObserverPermission(long deviceId, long userId){
            string path = string.Format("{0}nemo/{1}/user/{2}/config", mPathPrefix, deviceId, userId);
            string query = string.Format("securityKey={0}", mSecureKey);

            return httpUri(mServer, path, query);
        }

		/// <summary>
		/// The path ends in the current userid field.
		/// </summary>
		public Uri GetUploadProfilePicture() {
			string path = string.Format ("{0}profilePicture/{1}", mPathPrefix, userid);
			string query = "securityKey=" + mSecureKey;

			return httpUri(mServer, path, query);
		}

        /// <summary>
        /// Fixed v3 path with only the security key and the tid.
        /// </summary>
        public Uri getUpdateNemoStatus() {
            string query = string.Format("securityKey={0}", mSecureKey);
            return httpUri(mServer, "/api/rest/v3/en/nemostatus", query);
        }

        /// <summary>
        /// Sends deviceType=7 for every device type, and the path uses the deviceId field.
        /// </summary>
        public Uri getNemoNumber() {
            string path = string.Format("{0}device/{1}/nemo_number", mPathPrefix, deviceId);
            string query = string.Format("securityKey={0}&deviceType=7", mSecureKey);

            return httpUri(mServer, path, query);
        }

        /// <summary>
        /// The path ends in the userid field, and deviceSn and the security key go into the query.
        /// </summary>
        public Uri getUnbind(long deviceId, string deviceSn) {
            string path = string.Format("{0}nemo/{1}/unbindItself", mPathPrefix, userid);
            string query = string.Format("deviceSn={0}&&securityKey={1}", deviceSn, mSecureKey);
            return httpUri(mServer, path, query);
        }

        /// <summary>
        /// The same server config endpoint serves every device type, which differs only through the
        /// fragment.
        /// </summary>
        public Uri getCommonConfig()
        {
            string query = string.Format("securityKey={0}", mSecureKey) + mUrlDeviceType;
            return httpUri(mServer, "/api/rest/v3/en/getServerConfig", query);
        }

        /// <summary>
        /// userId comes from the field, so it must be set before the call.
        /// </summary>
        public Uri getUserConfig() {
            string query = string.Format("userId={0}&securityKey={1}", userid, mSecureKey) + mUrlDeviceType;
            return httpUri(mServer, "/api/rest/clientConfg/v3/getUserServerConfig", query);
        }

        /// <summary>
        /// Carries no security key, and configName is inserted without escaping.
        /// </summary>
        public Uri getDefaultServerConfig(string configName) {
            string query = "configName=" + configName;
            return httpUri(mServer, "/api/rest/clientConfg/v3/getDefaultServerConfig", query);
        }

        public Uri getNemoRoomConfig() {
            string query = string.Format("deviceId={0}&securityKey={1}", deviceId, mSecureKey) + mUrlDeviceType;
            return httpUri(mServer, "/api/rest/clientConfg/v3/getDeviceServerConfig", query);
        }

        /// <summary>
        /// Only the tid is added to the query.
        /// </summary>
        public Uri getAnonymousLoginUrl() {
            return httpUri(mServer, mPathPrefix + "anonymous/login");
        }

        /// <summary>
        /// Exact, case-sensitive comparison with the fixed zone host. A host with a port or a
        /// scheme never matches.
        /// </summary>
        public bool IsNeedQueryZoneDomain()
        {
            return mServer == "zone.torrera.com";
        }

        /// <summary>
        /// The login endpoint depends on the device type: BRUCE uses loginv2 under its own prefix,
        /// a dispatcher uses loginwithauth, an assistant uses the education login, and every other
        /// type uses the v5 auth login. encryptLogin only affects that last branch.
        /// </summary>
        public Uri getLogin(bool encryptLogin = false) {

            
            if(mDeviceType == WinDeviceType.BRUCE) {
                return httpUri(mServer, mLoginPathPrefix + "loginv2");
            } else if(mDeviceType ==  WinDeviceType.DISPATCHER_CLIENT){
                // Assigning mServer here is lasting: every later URI built from this object uses
                // the replacement host.
                if (mServer == "zone.torrera.com" || mServer == "dev.torrera.com")
                {
                    mServer = "cloud.torrera.com";
                }
                return httpUri(mServer, mPathPrefix + "loginwithauth");
            } else if (mDeviceType == WinDeviceType.PC_ASSISTANT) {
                return httpUri(mServer, string.Format("{0}education/login", mApiRestV1Prefix));
            } else {
                return encryptLogin?httpUri(mServer, mAuthV5Prefix + "encrypt/login", "customizedkey=" + mCustomerKey) : httpUri(mServer,  mAuthV5Prefix + "login", "customizedkey=" + mCustomerKey);
            }
        }

        /// <summary>
        /// The format text has no placeholders, so string.Format returns it unchanged. callUrl goes
        /// into the query without escaping.
        /// </summary>
        public Uri getDefaultSite(string callUrl)
        {
            string path = string.Format(mPathPrefix + "auto/netToolServer");
            string query = string.Format("securityKey={0}&callUrl={1}", mSecureKey, callUrl);
            return httpUri(mServer, path, query);
        }


        /// <summary>
        /// meetingNum is inserted without escaping.
        /// </summary>
        public Uri getcloudMeetingNum(string meetingNum){
            string path = string.Format(mPathPrefix + "buffet/room/cloudMeetingNum");
            string query = string.Format("meetingNum={0}&securityKey={1}", meetingNum,mSecureKey);
            return httpUri(mServer, path, query);
        }

        /// <summary>
        /// The meeting number becomes a path segment, and no security key is sent.
        /// </summary>
        public Uri getCloudMeetingResource(string meetingnumber){
            string path = mApiRestV1Prefix + "charge/ent-to-user/" + meetingnumber + "/resource/session";
            return httpUri(mServer, path);
        }

        /// <summary>
        /// Both ids come from the caller, and no security key is added.
        /// </summary>
        public Uri getSlienceSignFinishUrl(string checkInId,string deviceId)
        {
            string path = string.Format(mPathPrefixV1 + "vote/sign/faceScanEnd");
            string query = string.Format("checkInId={0}&deviceId={1}", checkInId,deviceId);
            return httpUri(mServer, path, query);
        }

        /// <summary>
        /// An empty query means the URI ends with only the tid.
        /// </summary>
        public Uri getSoftSignUri()
        {
            string path = string.Format(mPathPrefixV1 + "vote/sign");
            return httpUri(mServer, path, "");
        }

        /// <summary>
        /// Soft login path under the v3 prefix, with no query except the tid.
        /// </summary>
        public Uri getBruceTouchLogin()
        {
            string path = string.Format(mApiRestV3Prefix + "bruce/soft/login");
            return httpUri(mServer, path);
        }

        /// <summary>
        /// Activation path next to the soft login above. It also gets only the tid.
        /// </summary>
        public Uri getBruceTouchLicenseActive()
        {
            string path = string.Format(mApiRestV3Prefix + "bruce/soft/activation");
            return httpUri(mServer, path);
        }

        /// <summary>
        /// Replacing /v1 in the v1 prefix gives /api/rest/vote/v1/, followed by
        /// business/dataCallback. The fragment already starts with an ampersand, so with version V
        /// and deviceType 5 the query begins version=V&amp;deviceType=5&amp;businessType=.
        /// </summary>
        public Uri getVoteCallbackUrl(int busiType,string action)
        {
            string path = string.Format(mApiRestV1Prefix.Replace("/v1", "/vote/v1") + "business/dataCallback");
            string query = string.Format("version={0}{1}&businessType={2}&action={3}"
                ,VersionUtil.getSoftwareVersion()
                          ,mUrlDeviceType, busiType,  action);
            return httpUri(mServer, path, query);
        }

        /// <summary>
        /// id becomes a path segment after nemo/.
        /// </summary>
        public Uri GetNemoRoomDeviceInfo(string id)
        {
            return httpUri(mServer, mPathPrefix + "nemo/" + id, "securityKey="+mSecureKey);
        }

        /// <summary>
        /// The path is the v3 prefix, then the userid field, then logout. Both keys go into the
        /// query.
        /// </summary>
        public Uri getLogout() {
            string path = string.Format("{0}{1}/logout", mPathPrefix, userid);
            string query = string.Format("securityKey={0}&customizedkey={1}", mSecureKey,mCustomerKey);
            return httpUri(mServer, path, query);
        }

        /// <summary>
        /// The query is the security key plus mUrlDeviceType for every device type, and the path
        /// uses the userid field.
        /// </summary>
        public Uri getDevicesList()
        {
            string query = "";
            if(mDeviceType == WinDeviceType.BRUCE)
            {
                query = string.Format("securityKey={0}", mSecureKey) + mUrlDeviceType;
            }
            else
            {
                query = string.Format("securityKey={0}", mSecureKey) + mUrlDeviceType;
            }
            string path = string.Format(mPathPrefix + "user/{0}/nemos", userid.ToString());
            return httpUri(mServer, path,query);
        }

        /// <summary>
        /// A uid of -1 means the userid field. PC_CLIENT also adds all=true. The secure API moves
        /// the user id from the path into the query.
        /// </summary>
        public Uri getCloudMettingRoomsList(int uid = -1,bool isUseSecApi = false) {
            if(isUseSecApi) {
                string query = string.Format("securityKey={0}&userId={1}", mSecureKey, uid == -1 ? userid.ToString() : uid.ToString()) + mUrlDeviceType + (mDeviceType == WinDeviceType.PC_CLIENT ? "&all=true" : string.Empty);
                string path = "/api/rest/cloudmeetingroom/external/sec/byUserId/v1";
                return httpUri(mServer, path, query);
            } else {
                string query = string.Format("securityKey={0}", mSecureKey) + mUrlDeviceType + (mDeviceType == WinDeviceType.PC_CLIENT ? "&all=true" : string.Empty);
                string path = string.Format(mPathPrefix + "user/{0}/cloudMeetingRooms", uid == -1 ? userid.ToString() : uid.ToString());
                return httpUri(mServer, path, query);
            }
		}

		/// <summary>
		/// number becomes a path segment.
		/// </summary>
		public Uri getCloudMettingRoomConfig(string number)
        {
            string query = string.Format("securityKey={0}", mSecureKey);
            string path = string.Format(mPathPrefix + "cloudMeetingRooms/number/{0}", number);
            return httpUri(mServer, path, query);
		}


		/// <summary>
		/// Identifies the device only by serial. No security key is sent.
		/// </summary>
		public Uri getRemoteBindCode(string deviceSn){
			string query = string.Format("deviceSn={0}",deviceSn);
			return httpUri(mServer, mPathPrefix + "bindCode", query);
		}


		
        /// <summary>
        /// The path uses the userid field.
        /// </summary>
        public Uri getCycleCallNotification() {
            string query = string.Format("securityKey={0}", mSecureKey);
            string path = string.Format(mPathPrefix + "circleofnemo/{0}/callNotification", userid);
            return httpUri(mServer, path, query);
        }

        /// <summary>
        /// nemoId becomes a path segment.
        /// </summary>
        public Uri getCircleOfNemo(string nemoId) {
            string path = string.Format(mPathPrefix + "circleofnemo/{0}", nemoId);
            string query = string.Format("securityKey={0}", mSecureKey);
            return httpUri(mServer, path, query);
        }

        /// <summary>
        /// Path outside the versioned prefixes.
        /// </summary>
        public Uri getErrorCodeUrl() {
            string query = string.Format("securityKey={0}", mSecureKey);
            return httpUri(mServer, "/api/rest/css/errorCode", query);
        }

        /// <summary>
        /// The path is the nemo config prefix followed by the deviceId field. The software version
        /// is read at call time.
        /// </summary>
        public Uri getCustomizedFeatures() {
            string path = string.Format(mConfigPrefix + "{0}/customizedfeatures", deviceId);
            string query = string.Format("securityKey={0}&softVersion={1}", mSecureKey, VersionUtil.getSoftwareVersion());

            return httpUri(mServer, path, query);
        }

        /// <summary>
        /// The parameter hides the deviceSN field, so the caller's serial is the one used.
        /// </summary>
        public Uri getPortExpire(string deviceSN){

            string path = string.Format(mPathPrefixV1 + "bill/device/{0}/access/left-time", deviceSN);
            string query = string.Format("securityKey={0}", mSecureKey);

            return httpUri(mServer, path, query);
        }


		/// <summary>
		/// hardVersion and os are fixed values. model comes from the public field and is empty
		/// unless it was set.
		/// </summary>
		public Uri getFeatureProvision() {
			string path = string.Format("{0}{1}/nemoconfig", mConfigPrefix, deviceId);
            string query = string.Format("securityKey={0}&softVersion={1}&hardVersion={2}&model={3}&os={4}",
                                         mSecureKey, VersionUtil.getSoftwareVersion(), "1.0.1", model, "Windows") + mUrlDeviceType;

			return httpUri(mServer, path, query);
		}

        /// <summary>
        /// Host comes from the config without a null check.
        /// </summary>
        public Uri getAiUserInfo() {
            var path = string.Format("/ai/face/user-info");
            return httpUri(mServerCofig.matrixApplicationServer, path);
        }

        /// <summary>
        /// The query is written into the path, so httpUri appends the tid with an ampersand.
        /// </summary>
        public Uri getAiUserProfile(int uid) {
            var path = string.Format("/ai/face/v2/tourUserDetail?userId={0}&securityKey={1}", uid, mSecureKey);
            return httpUri(mServerCofig.matrixApplicationServer, path);
        }

        /// <summary>
        /// Returns null until the config is set. The log host goes through httpUri, so a stored
        /// port is added when it has none.
        /// </summary>
        public Uri getDebugLogUpload() {
            if(mServerCofig == null) return null;
            var query = "securityKey=" + mSecureKey;
            var logUrl = mServerCofig.logServer;
            return httpUri(logUrl, "/api/rest/v3/en/debugLogUpload", query);
        }

        /// <summary>
        /// Same log host as the debug upload, with a v1 path.
        /// </summary>
        public Uri GetStandardLogUri() {
            if(mServerCofig == null) return null;
            var query = "securityKey=" + mSecureKey;
            var logUrl = mServerCofig.logServer;
            return httpUri(logUrl, "/api/rest/v1/log/standardLog", query);
        }

        /// <summary>
        /// The path uses the userid field.
        /// </summary>
        public Uri getAlbumOfNemo(){
            string path = string.Format (mPathPrefix + "album/records/{0}", userid);
            string query = string.Format("securityKey={0}", mSecureKey);

            return httpUri(mServer, path, query);
        }

        /// <summary>
        /// Favorites list for the userid field.
        /// </summary>
        public Uri getVodMetadataOfNemo(){
            string path = string.Format(mPathPrefix + "favorites/{0}", userid);
            string query = string.Format("securityKey={0}", mSecureKey);

            return httpUri(mServer, path, query);
        }

        /// <summary>
        /// item_key becomes a path segment without escaping.
        /// </summary>
        public Uri getAlbumItem(string item_key){
            string path = string.Format (mPathPrefix +  "albumitem/{0}", item_key);
            string query = string.Format("securityKey={0}", mSecureKey);
            return httpUri(mServer, path, query);
        }

        /// <summary>
        /// Fixed picture path with only the security key.
        /// </summary>
        public Uri getRealtimePicture()
        {
            string query = string.Format("securityKey={0}", mSecureKey);
            return httpUri(mServer, mPathPrefix+"nemoPicture", query);

        }


        /// <summary>
        /// With a config the URI is built directly on logServer, with no tid and no added port.
        /// Without one it falls back to mServer through httpUri, so the fallback does get a tid.
        /// </summary>
        public Uri getCrashUpload() {
             string query = string.Format("securityKey={0}", mSecureKey);
             if (mServerCofig != null) {
                var pushServerUri = mServerCofig.logServer + "/api/rest/v3/en/crashLogUpload?" + query;
                return VellaLix.Utils.ResourceHelper.CreateUri(pushServerUri);
             }
            return httpUri(mServer, "/api/rest/v3/en/crashLogUpload", query);
        }

        /// <summary>
        /// Same pattern as the crash upload, on vodUpload.
        /// </summary>
        public Uri getUploadRecordingFile() {
            string query = string.Format("securityKey={0}", mSecureKey);
            if (mServerCofig != null) {
                var pushServerUri = mServerCofig.vodUpload + "/api/rest/v3/en/upload?" + query;
                return VellaLix.Utils.ResourceHelper.CreateUri(pushServerUri);
            }
            return httpUri(mServer, "/api/rest/v3/en/upload", query);
        }

        /// <summary>
        /// Same pattern, on aiUpload with the v2 path.
        /// </summary>
        public Uri getAIFeatureUploadUri() {
            string query = string.Format("securityKey={0}", mSecureKey);
            if (mServerCofig != null) {
                var pushServerUri = mServerCofig.aiUpload + "/ai/v2/upload?" + query;
                return VellaLix.Utils.ResourceHelper.CreateUri(pushServerUri);
            }
            return httpUri(mServer, "/ai/v2/upload", query);
        }

        /// <summary>
        /// Returns an empty string without a config, while getAlbumClearUriPrefix returns null, so
        /// callers must check each in its own way.
        /// </summary>
        public string getDebuglogServer()
        {
            if (mServerCofig != null) {
                return mServerCofig.logServer;
            }
            return "";
        }

        /// <summary>
        /// Returns null until the config is set.
        /// </summary>
        public string getAlbumClearUriPrefix()
        {
            if (mServerCofig != null)
            {
                return mServerCofig.albumServerClearPrefix;
            }
            return null;
        }

		/// <summary>
		/// BRUCE devices identify themselves by serial. On the selroza host, the version check goes
		/// to the business host and has no enterprise id. Every other host gets the customer key
		/// and the enterprise id.
		/// </summary>
		public Uri getVersion(string platform, string queryStr) {
            // The upgrade type comes from ServerManager at call time, and queryStr is sent as the
            // serial.
            if (mDeviceType == WinDeviceType.BRUCE)
            {
                string query = "platform=" + platform + "&type=" + ServerManager.GetManager().UpgradeType + "&sn=" + queryStr;
                return httpUri(mServer, "/api/rest/version", query);
            }
            else{
                // Exact string comparison, so the selroza host must match without a scheme or
                // port.
                if(mServer.Equals(selrozaServer)){
                    string query = "platform=" + platform + "&type=" + ServerManager.GetManager().UpgradeType + "&customizedkey=" + mCustomerKey;
                    return httpUri(ServerManager.GetManager().GetBusinessHost(), "/api/rest/version", query);
                } else {
                    string query = "platform=" + platform + "&type=" + ServerManager.GetManager().UpgradeType + "&customizedkey=" + mCustomerKey+"&enterpriseId="+enterpriseId;
                    return httpUri(mServer, "/api/rest/version", query);
                }

            }

		}

        /// <summary>
        /// startTime and queryDays are written as plain numbers.
        /// </summary>
        public Uri getScheduledEvents(long startTime,int queryDays) {
            return httpUri(mServer, mApiRestV1Prefix + "scheduledevents/getEventsByDay",
                           string.Format("securityKey={0}&startTime={1}&queryDays={2}", mSecureKey, startTime, queryDays));
        }


        /// <summary>
        /// Uses the secureKey argument rather than mSecureKey. fileName is inserted without
        /// escaping.
        /// </summary>
        public Uri getVodThumbnailUri(string fileName, long fileId, string secureKey) {
            var queryString = string.Format("fileName={0}&fileId={1}&securityKey={2}", fileName, fileId, secureKey);
            return httpUri(mServer, mPathPrefix + "thumbnail", queryString);
        }

        /// <summary>
        /// Built directly on vodBrokerHost without httpUri, so no tid is added and null is returned
        /// until the config is set.
        /// </summary>
        public Uri getVodPlayUrl(string cryptoKey, long fid) {
			if (mServerCofig == null) {
				return null;
			}

            string queryString = string.Format("fid={0}&cryptoKey={1}&securityKey={2}", fid, cryptoKey, mSecureKey);
			return ResourceHelper.CreateUri(mServerCofig.vodBrokerHost + "/vod/v3/en/play.link?" + queryString);
        }

        /// <summary>
        /// Province and city are sent as UTF-8 Base64 with plus and equals signs percent-escaped;
        /// slash is left unchanged. For example, ab encodes to YWI= and is sent as YWI%3d.
        /// </summary>
        public Uri getPhoneAreaCode(string province, string city)
        {
            string provinceBase64 = null;
            try
            {
                // A null province makes GetBytes throw. The exception is written to the console
                // and the value becomes an empty string below.
                provinceBase64 = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(province), Base64FormattingOptions.None);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
                Console.Write(ex.StackTrace);
            }
            if (provinceBase64 != null)
            {
                provinceBase64 = provinceBase64.Replace("+", "%2B");
                provinceBase64 = provinceBase64.Replace("=", "%3d");
            }
            else
            {
                provinceBase64 = "";
            }

            // The city goes through the same encoding, escaping and empty fallback as the
            // province.
            string cityBase64 = null;
            try
            {
                cityBase64 = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(city), Base64FormattingOptions.None);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
                Console.Write(ex.StackTrace);
            }
            if (cityBase64 != null)
            {
                cityBase64 = cityBase64.Replace("+", "%2B");
                cityBase64 = cityBase64.Replace("=", "%3d");
            }
            else
            {
                cityBase64 = "";
            }

            string queryString = string.Format("securityKey={0}&provincename={1}&cityname={2}",
                                               mSecureKey, provinceBase64, cityBase64);
            return httpUri(mServer, mPathPrefix + "cityinfo/areacode", queryString);
        }


        /// <summary>
        /// Fixed path with only the security key.
        /// </summary>
        public Uri getPhoneAvailableTime()
        {
            string queryString = string.Format("securityKey={0}", mSecureKey);
            return httpUri(mServer, mPathPrefix + "pstn/availabletime", queryString);
        }

        /// <summary>
        /// nemoNumber becomes a path segment.
        /// </summary>
        public Uri getNemoInfo(string nemoNumber) {
            var path = string.Format(mPathPrefix + "nemo_number/{0}", nemoNumber);
            var query = string.Format("securityKey={0}", mSecureKey);
            return httpUri(mServer, path, query);
        }

        /// <summary>
        /// The phone number is URL-encoded, so a leading plus is sent as %2b and not read as a
        /// space.
        /// </summary>
        public Uri getContactInfo(string phoneNumber) {
            var queryString = string.Format("phone={0}&securityKey={1}", System.Web.HttpUtility.UrlEncode(phoneNumber), mSecureKey);
            return httpUri(mServer, mPathPrefix + "users/query", queryString);
        }

        /// <summary>
        /// shareCode becomes a path segment without escaping.
        /// </summary>
        public Uri getAnonymousCallUriInfo(string shareCode)
        {
            var queryString = string.Format("securityKey={0}", mSecureKey) + mUrlDeviceType;
            return httpUri(mServer, mPathPrefix + "meetingrooms/" + shareCode + "/callUrlInfo", queryString);
        }

		/// <summary>
		/// Both branches send the same query. The flag only switches between the sec endpoint and
		/// the v4 one.
		/// </summary>
		public Uri getIncomingCallUriInfo(string callUrl,bool isUseSecApi = false) {
			if (isUseSecApi) {
				var queryString = string.Format("securityKey={0}&callUrl={1}&version=v4", mSecureKey, callUrl) + mUrlDeviceType;
				return httpUri(mServer, "/api/rest/uss/external/sec/incomingcallUrlInfo/v1", queryString);
			} else {
				var queryString = string.Format("securityKey={0}&callUrl={1}&version=v4", mSecureKey, callUrl) + mUrlDeviceType;
				return httpUri(mServer, mPathPrefixV4 + "incomingcallUrlInfo", queryString);
			}

        }

        /// <summary>
        /// UserId is placed in the path as it is given.
        /// </summary>
        public Uri getCallUriInfoWithUserId(string UserId)
        {
            var queryString = string.Format("securityKey={0}", mSecureKey);
            var path = "/api/rest/v3/en/user/" + UserId + "/meetingroom/callurl";
            return httpUri(mServer, path, queryString);
        }

        /// <summary>
        /// Unlike the SDK variant below, no device-type fragment is appended.
        /// </summary>
        public Uri getCallUriInfo(string inputNumber, string areaCode) {
            var queryString = string.Format("securityKey={0}&number={1}&areaCode={2}&version=v4", mSecureKey, inputNumber, areaCode);
            return httpUri(mServer, mPathPrefixV4 + "callUrlInfoV2", queryString);
        }

        /// <summary>
        /// SDK call-info lookup that also appends the device-type fragment.
        /// </summary>
        public Uri getSDKCallUriInfo(string inputNumber, string areaCode) {
            var queryString = string.Format("securityKey={0}&number={1}&areaCode={2}&version=v4", mSecureKey, inputNumber, areaCode) + mUrlDeviceType;
            return httpUri(mServer, mPathPrefix + "sdk/callUrlInfo", queryString);
        }

        /// <summary>
        /// areaCode is always sent empty and extId is added.
        /// </summary>
        public Uri getSDKCallUriInfoV2(string inputNumber, string extId) {
            var queryString = string.Format("securityKey={0}&number={1}&areaCode={2}&extId={3}", mSecureKey, inputNumber, "", extId);
            return httpUri(mServer, mPathPrefix + "sdk/callUrlInfoV2", queryString);
        }

        /// <summary>
        /// Same endpoint as getIncomingCallUriInfo without a version parameter or fragment.
        /// </summary>
        public Uri getRemoteUriInfo(string uri) {
            var queryString = string.Format("securityKey={0}&callUrl={1}", mSecureKey, uri);
            return httpUri(mServer, mPathPrefixV4 + "incomingcallUrlInfo", queryString);
        }

        /// <summary>
        /// Built directly on the semantic server without a tid. Returns null until the config is
        /// set.
        /// </summary>
        public Uri getSemanticsUnderstandUri() {
            if(mServerCofig == null) return null;
            string pushServerUri =  mServerCofig.semanticServer + "/semantics/rest/v1/understand";
            return ResourceHelper.CreateUri(pushServerUri);
        }

        /// <summary>
        /// Built directly on the content source server, without a tid.
        /// </summary>
        public Uri getContentSourceQueryUri() {
            if(mServerCofig == null)
                return null;
            string pushServerUri = mServerCofig.contentSourceServer + "/contentsource/rest/v1/query";
            return ResourceHelper.CreateUri(pushServerUri);
        }

        /// <summary>
        /// Same host as the query endpoint, on the querySize path.
        /// </summary>
        public Uri getContentSourceQuerySizeUri() {
            if(mServerCofig == null)
                return null;
            string pushServerUri = mServerCofig.contentSourceServer + "/contentsource/rest/v1/querySize";
            return ResourceHelper.CreateUri(pushServerUri);
        }

        /// <summary>
        /// Looks up by serial alone, with no security key.
        /// </summary>
        public Uri getEnterpriseMode(string deviceSN) {

            var queryString = string.Format("nemoSN={0}", deviceSN);
            return httpUri(mServer, "/api/rest/enterprisenemos", queryString);

        }

        /// <summary>
        /// profileId and the security key go into the query.
        /// </summary>
        public Uri getNemoUseMode(string deviceSN, string profileId) {
            string path = string.Format(mPathPrefix + "enterprisenemos/{0}", deviceSN);
            string queryString = string.Format("profileId={0}&securityKey={1}", profileId, mSecureKey);
            return httpUri(mServer, path, queryString);
        }

        /// <summary>
        /// BRUCE always uses the common validation path with deviceType 7 and ignores isUseSecApi.
        /// Other types pick the sec or common path.
        /// </summary>
        public Uri getValidatePwd(bool isUseSecApi = false){
            if(mDeviceType == WinDeviceType.BRUCE)
            {
                string query = string.Format("securityKey={0}&deviceType={1}", mSecureKey, "7"); ;
                return httpUri(mServer, mPathPrefix + "cloudmeeting/validation", query);
            } else {
			    if (isUseSecApi) {
				    string query = string.Format("securityKey={0}&deviceType={1}", mSecureKey, "5");
				    return httpUri(mServer, "/api/rest/uss/external/sec/validation/v1", query);
			    } else {
				    string query = string.Format("securityKey={0}", mSecureKey);
                    return httpUri(mServer, mPathPrefix + "cloudmeeting/validation", query);
			    }
            }
        }

		/// <summary>
		/// Each call makes a new GUID, removes its hyphens and keeps the first 20 hex digits, so no
		/// two URIs share a tid. _2_ instead of _ separates the client type when the gateway flag
		/// is set.
		/// </summary>
		public string RestApidtid() {
			string str = Guid.NewGuid().ToString().Replace("-", "").Substring(0, 20);
            if(HttpRequest.api_gateway)
            {
                return VellaLix.Utils.Common.HttpConnector.GetGatewayClientType() + "_2_" + str;
            } else {
                return VellaLix.Utils.Common.HttpConnector.GetGatewayClientType() + "_" + str;
            }
		}


        /// <summary>
        /// Parses the call's commonStr as a string dictionary and adds mpvc when that key exists
        /// and conferenceNo when vcnumber is non-empty. Each part starts with an ampersand; with no
        /// call info the result is empty.
        /// </summary>
        private string GenerateExtendMeettingQuery(){
            var extendQuery = string.Empty;
            var mpvc = "";
            var conferenceNo = "";
            if(this.mCallInfoManaged != null) {
                Dictionary<string, string> maps = JsonUtil.toObject<Dictionary<string, string>>(this.mCallInfoManaged.commonStr);
                if(maps != null  && maps.ContainsKey("mpvc")){
                    mpvc = maps["mpvc"];
                    extendQuery += "&mpvc=" + mpvc;
                }
                if(!string.IsNullOrEmpty(this.mCallInfoManaged.vcnumber)){
                    conferenceNo = this.mCallInfoManaged.vcnumber;
                    extendQuery += "&conferenceNo=" + conferenceNo;
                }

            }
            return extendQuery;
        }
        /// <summary>
        /// Returns a template whose {0} and {1} the caller must fill with conference number and
        /// meeting id. Returns empty when no control URL is configured.
        /// </summary>
        public string getMeetingControlUrl ()
        {
            if(mServerCofig != null && mServerCofig.meetingControl != null && mServerCofig.meetingControl.Length > 0 ) {
                string query = string.Format("version={0}&securityKey={1}&customizedkey={2}", mH5Version, mSecureKey, mCustomerKey);
                return mServerCofig.meetingControl + "?conferenceNo={0}&meetingId={1}&platform=pc&" + query;
            } 
            return string.Empty;
        }

        /// <summary>
        /// Same template shape as getMeetingControlUrl, on the members page.
        /// </summary>
        public string getParticipantControlUrl ()
        {
            if(mServerCofig != null && mServerCofig.meetingControlMemebersUrl != null && mServerCofig.meetingControlMemebersUrl.Length > 0 ) {
                string query = string.Format("version={0}&securityKey={1}&customizedkey={2}", mH5Version, mSecureKey, mCustomerKey);
                return mServerCofig.meetingControlMemebersUrl + "?conferenceNo={0}&meetingId={1}&platform=pc&" + query;
            } 
            return string.Empty;
        }

		/// <summary>
		/// In a custom app the folder URL replaces the configured host, but only when
		/// shareCenterUrl is set. {0} is left for the caller.
		/// </summary>
		public string getShareCenterUrl ()
		{
            if(mServerCofig != null && mServerCofig.shareCenterUrl != null && mServerCofig.shareCenterUrl.Length > 0 ) {
                string query = string.Format("&version={0}&securityKey={1}&customizedkey={2}", mH5Version, mSecureKey, mCustomerKey);
                var url = mServerCofig.shareCenterUrl;
                if(ServerManager.IsCustomApp())
                {
                    url = ServerManager.GetManager().MyFolderUrl;
                }
                return url + "?{0}&platform=pc&" + query;
            } 

			return string.Empty;
		}

		/// <summary>
		/// The h parameter falls back to contentSourceServer when webServerUrl is empty. This URL
		/// has no placeholder.
		/// </summary>
		public string getNemoLiveListUrl()
		{
			if (mServerCofig != null && mServerCofig.pcclientLiveEntryUrl != null && mServerCofig.pcclientLiveEntryUrl.Length > 0) {
				return mServerCofig.pcclientLiveEntryUrl + "list?uid=" + userid + "&version=" + mH5Version + "&customizedkey=" + mCustomerKey + "&h=" + (string.IsNullOrEmpty(mServerCofig.webServerUrl) ? mServerCofig.contentSourceServer : mServerCofig.webServerUrl) + "&securityKey=" + mSecureKey;
			}

			return string.Empty;
		}
        /// <summary>
        /// control{0} leaves the rest of the path and query to the caller.
        /// </summary>
        public string getNemoLiveInfoUrl()
        {
            if (mServerCofig != null && mServerCofig.pcclientLiveEntryUrl != null && mServerCofig.pcclientLiveEntryUrl.Length > 0)
            {
                return mServerCofig.pcclientLiveEntryUrl + "control{0}&version=" + mH5Version + "&customizedkey=" + mCustomerKey + "&h=" + (string.IsNullOrEmpty(mServerCofig.webServerUrl) ? mServerCofig.contentSourceServer : mServerCofig.webServerUrl) + "&securityKey=" + mSecureKey;
            }

            return string.Empty;
        }

        /// <summary>
        /// Only manage{0} is appended, without keys or version.
        /// </summary>
        public string getHostLiveUrl()
        {
            if (mServerCofig != null && mServerCofig.pcclientLiveEntryUrl != null && mServerCofig.pcclientLiveEntryUrl.Length > 0)
            {
                return mServerCofig.pcclientLiveEntryUrl + "manage{0}";
            }

            return string.Empty;
        }

        /// <summary>
        /// In a custom app ServerManager's schedule URL replaces the configured one, but only when
        /// the configured one is non-empty.
        /// </summary>
        public string getScheduledMeetingUrl()
        {
            if (mServerCofig != null && mServerCofig.pcScheduledMeetingUrl != null && mServerCofig.pcScheduledMeetingUrl.Length > 0)
            {
                var scheduleMettingUrl = mServerCofig.pcScheduledMeetingUrl;
                if(ServerManager.IsCustomApp())
                {
                    scheduleMettingUrl = ServerManager.GetManager().ScheduleMeetingUrl;
                }
                return scheduleMettingUrl + "{0}&version=" + mH5Version + "&securityKey=" + mSecureKey + "&customizedkey=" + mCustomerKey;
            }

            return string.Empty;
        }

        /// <summary>
        /// Like the other pc page getters, it appends {0} and the version, security key and
        /// customer key, and is empty when unset.
        /// </summary>
        public string getEditScheduledMeetingUrl()
        {
            if (mServerCofig != null && mServerCofig.pcEditScheduledMeetingUrl != null && mServerCofig.pcEditScheduledMeetingUrl.Length > 0)
            {
                return mServerCofig.pcEditScheduledMeetingUrl + "{0}&version=" + mH5Version + "&securityKey=" + mSecureKey + "&customizedkey=" + mCustomerKey;
            }

            return string.Empty;
        }

        /// <summary>
        /// Join page template, same shape as the edit page.
        /// </summary>
        public string getJoinMeetingUrl()
        {
            if (mServerCofig != null && mServerCofig.pcJoinMeetingUrl != null && mServerCofig.pcJoinMeetingUrl.Length > 0)
            {
                return mServerCofig.pcJoinMeetingUrl + "{0}&version=" + mH5Version + "&securityKey=" + mSecureKey + "&customizedkey=" + mCustomerKey;
            }

            return string.Empty;
        }

        /// <summary>
        /// Invite page template, same shape.
        /// </summary>
        public string getInviteMeetingUrl()
        {
            if (mServerCofig != null && mServerCofig.pcInviteMeetingUrl != null && mServerCofig.pcInviteMeetingUrl.Length > 0)
            {
                return mServerCofig.pcInviteMeetingUrl + "{0}&version=" + mH5Version + "&securityKey=" + mSecureKey + "&customizedkey=" + mCustomerKey;
            }

            return string.Empty;
        }

        /// <summary>
        /// Host meeting page template, same shape.
        /// </summary>
        public string getHostMeetingUrl()
        {
            if (mServerCofig != null && mServerCofig.pcHostMeetingUrl != null && mServerCofig.pcHostMeetingUrl.Length > 0)
            {
                return mServerCofig.pcHostMeetingUrl + "{0}&version=" + mH5Version + "&securityKey=" + mSecureKey + "&customizedkey=" + mCustomerKey;
            }

            return string.Empty;
        }

        /// <summary>
        /// Live edit page template, same shape.
        /// </summary>
        public string getEditLiveUrl()
        {
            if (mServerCofig != null && mServerCofig.pcEditLiveUrl != null && mServerCofig.pcEditLiveUrl.Length > 0)
            {
                return mServerCofig.pcEditLiveUrl + "{0}&version=" + mH5Version + "&securityKey=" + mSecureKey + "&customizedkey=" + mCustomerKey;
            }

            return string.Empty;
        }

        /// <summary>
        /// Calendar page template, same shape.
        /// </summary>
        public string getMyCalendarUrl()
        {
            if (mServerCofig != null && mServerCofig.pcCalendarUrl != null && mServerCofig.pcCalendarUrl.Length > 0)
            {
                return mServerCofig.pcCalendarUrl + "{0}&version=" + mH5Version + "&securityKey=" + mSecureKey + "&customizedkey=" + mCustomerKey;
            }

            return string.Empty;
        }

        /// <summary>
        /// The caller fills {0} after the question mark. h falls back to contentSourceServer as in
        /// the live list URL.
        /// </summary>
        public string getContactUrl()
        {
            if (mServerCofig != null && mServerCofig.pcContactUrl != null && mServerCofig.pcContactUrl.Length > 0)
            {
                return mServerCofig.pcContactUrl + "?{0}&h="+(string.IsNullOrEmpty(mServerCofig.webServerUrl) ? mServerCofig.contentSourceServer : mServerCofig.webServerUrl)+"&version=" + mH5Version + "&securityKey=" + mSecureKey + "&customizedkey=" + mCustomerKey;
            }

            return string.Empty;
        }

        public string getDispatchUrl() {
            if(mServerCofig != null && mServerCofig.commandClientCurrentUrl != null  && mServerCofig.commandClientCurrentUrl.Length > 0){
                // Adds a trailing slash to the configured value in place, so later readers of the
                // config also see the slash.
                if(!(mServerCofig.commandClientCurrentUrl[mServerCofig.commandClientCurrentUrl.Length-1] == '/')){
                    mServerCofig.commandClientCurrentUrl += "/";
                }
                return mServerCofig.commandClientCurrentUrl;
            }

            return string.Empty;
        }

        /// <summary>
        /// Meeting detail page template with {0}, as with the other pc pages.
        /// </summary>
        public string getMeetingDetailUrl()
        {

            if (mServerCofig != null && mServerCofig.pcMeetingDetailUrl != null && mServerCofig.pcMeetingDetailUrl.Length > 0)
            {
                return mServerCofig.pcMeetingDetailUrl + "{0}&version=" + mH5Version + "&securityKey=" + mSecureKey + "&customizedkey=" + mCustomerKey;
            }

            return string.Empty;
        }

        public Uri getSDKUser(string extId, string displayName, string extUserId) {
            // The display name is escaped, the other identifiers go into the path as they are.
            // httpUri adds the tid after them with "&".
            string path = "/api/rest/v3/en/sdk/user?extId={0}&displayName={1}";
            var url = string.Format(path, extId, System.Web.HttpUtility.UrlEncode(displayName));
            // externalUserId is added only when the argument is non-null and non-empty, and it is
            // not escaped.
            if( extUserId != null && extUserId.Length > 0 ) {
                url += "&externalUserId="+extUserId;
            }
            return httpUri(mServer, url);
        }

        /// <summary>
        /// extId is placed in the path query. httpUri then adds the tid with an ampersand.
        /// </summary>
        public Uri getSDKConference(string extId) {
            string path = "/api/rest/v3/en/sdk/conference?extId={0}";
            var url = string.Format(path, extId);
            return httpUri(mServer, url);
        }

        /// <summary>
        /// Same shape as getSDKConference, on the login path.
        /// </summary>
        public Uri getSDKLogin(string extId) {
            string path = "/api/rest/v3/en/sdk/login?extId={0}";
            var url = string.Format(path, extId);
            return httpUri(mServer, url);
        }

        /// <summary>
        /// userid goes into the path, and both keys go into the inline query.
        /// </summary>
        public Uri getSDKLogout() {
            string path = "/api/rest/v3/en/sdk/{0}/logout?securityKey={1}&customizedkey={2}";
            var url = string.Format(path, userid, mSecureKey, mCustomerKey);
            return httpUri(mServer, url);
        }

        /// <summary>
        /// License login, with extId in the inline query.
        /// </summary>
        public Uri getSDKLoginSN(string extId) {
            string path = "/api/rest/v3/en/sdk/license/login?extId={0}";
            var url = string.Format(path, extId);
            return httpUri(mServer, url);
        }

        /// <summary>
        /// Fixed activation path with only the tid.
        /// </summary>
        public Uri getSDKActivateSN() {
            string path = "/api/rest/v3/en/sdk/license/activation";
            return httpUri(mServer, path);
        }

        /// <summary>
        /// The security key is inlined in the path rather than passed as a query.
        /// </summary>
        public Uri getSetDisplayNameUrl()
        {
            string path = "/api/rest/v3/en/userDevice?securityKey={0}";
            var url = string.Format(path, mSecureKey);
            return httpUri(mServer, url);
        }


        /// <summary>
        /// The path ends in a slash before the inline query.
        /// </summary>
        public Uri getSetDisplayNameUserprofileUrl()
        {
            string path = "/api/rest/v3/en/userprofile/?securityKey={0}";
            var url = string.Format(path, mSecureKey);
            return httpUri(mServer, url);
        }

        /// <summary>
        /// type is always 5.
        /// </summary>
        public Uri getEnterContactUrl()
        {
            string path = "/api/rest/v3/en/buffet/contacts3?securityKey={0}&type={1}";
            var url = string.Format(path, mSecureKey, 5);
            return httpUri(mServer, url);
        }


        /// <summary>
        /// The conference number goes into the query unescaped.
        /// </summary>
        public Uri getShareConference(string mConferenceNumber)
        {
            string path = "/api/rest/v3/en/page/client/shareConference/infomation";
            var url = string.Format("securityKey={0}&conferenceNumber={1}", mSecureKey, mConferenceNumber);
            return httpUri(mServer, path, url);
        }



        public Uri getHandsUpUrl(string meetingId)
        {
            if(mDeviceType == WinDeviceType.BRUCE)
            {
                string path = "/api/rest/v2/page/handup?meetingId={0}&di={1}@BRUCE&securityKey={2}&deviceType={3}" + GenerateExtendMeettingQuery();
                var url = string.Format(path, meetingId, userid, mSecureKey, 7);
                return httpUri(mServer, url);
            }
            else
            {
                string path = "/api/rest/v2/page/handup?meetingId={0}&di={1}@DESK&securityKey={2}" + GenerateExtendMeettingQuery(); ;
                var url = string.Format(path, meetingId, userid, mSecureKey);
                return httpUri(mServer, url);
            }


        }

        /// <summary>
        /// Same di and device-type rules as the hand-up URL, on the handdown path.
        /// </summary>
        public Uri getHandsDownUrl(string meetingId)
        {
            if (mDeviceType == WinDeviceType.BRUCE)
            {
                string path = "/api/rest/v2/page/handdown?meetingId={0}&di={1}@BRUCE&securityKey={2}&deviceType={3}" + GenerateExtendMeettingQuery(); ;

                var url = string.Format(path, meetingId, userid, mSecureKey, 7);
                return httpUri(mServer, url);
            }
            else
            {
                string path = "/api/rest/v2/page/handdown?meetingId={0}&di={1}@DESK&securityKey={2}" + GenerateExtendMeettingQuery(); ;
                var url = string.Format(path, meetingId, userid, mSecureKey);
                return httpUri(mServer, url);
            }
        }

        /// <summary>
        /// Same rules, on the mute path.
        /// </summary>
        public Uri getEndSpeakingUrl(string meetingId)
        {
            if (mDeviceType == WinDeviceType.BRUCE)
            {
                string path = "/api/rest/v2/page/mute?meetingId={0}&di={1}@BRUCE&securityKey={2}&deviceType={3}" + GenerateExtendMeettingQuery(); ;

                var url = string.Format(path, meetingId, userid, mSecureKey, 7);
                return httpUri(mServer, url);
            }
            else
            {
                string path = "/api/rest/v2/page/mute?meetingId={0}&di={1}@DESK&securityKey={2}" + GenerateExtendMeettingQuery(); ;
                var url = string.Format(path, meetingId, userid, mSecureKey);
                return httpUri(mServer, url);
            }
        }

        /// <summary>
        /// BRUCE adds deviceType=7. Other types send only the conference number and key.
        /// </summary>
        public Uri getRecordAuthorUrl(string conferenceNo)
        {
            if (mDeviceType == WinDeviceType.BRUCE)
            {
                string path = "/api/rest/v3/en/recording/authorization?confNumber={0}&securityKey={1}&deviceType={2}";
                var url = string.Format(path, conferenceNo, mSecureKey, 7);
                return httpUri(mServer, url);
            }
            else
            {
                string path = "/api/rest/v3/en/recording/authorization?confNumber={0}&securityKey={1}";
                var url = string.Format(path, conferenceNo, mSecureKey);
                return httpUri(mServer, url);
            }
        }

		/// <summary>
		/// A true flag selects the sec variant of the storage path. BRUCE also adds deviceType=7,
		/// and recordingUrl is inserted without escaping.
		/// </summary>
		public Uri getChargeStorageUrl(string recordingUrl, bool hvv240329)
        {
			var url = "/api/rest/v3/en/charge/storage";
			if (hvv240329) {
				url += "/sec";
			}
            if (mDeviceType == WinDeviceType.BRUCE)
            {
                string path = url + "?recordingUrl={0}&securityKey={1}&deviceType={2}";
                var restUrl = string.Format(path, recordingUrl, mSecureKey, 7);
                return httpUri(mServer, restUrl);
            }
            else
            {
                string path = url + "?recordingUrl={0}&securityKey={1}";
                var restUrl = string.Format(path, recordingUrl, mSecureKey);
                return httpUri(mServer, restUrl);
            }
        }

        [Obsolete]
        public Uri getPasswordModifyUrl()
        {
            // Customer key only, under the v3 prefix.
            string path = mApiRestV3Prefix + "password/?customizedkey=" + mCustomerKey;
            return httpUri(mServer, path);
        }

        /// <summary>
        /// Encrypted re-password path under the v1 auth prefix.
        /// </summary>
        public Uri GetAuthChangedPwdUri() {
            string path = mAuthV1Prefix +"encrypt/rePassword?customizedkey=" + mCustomerKey;
            return httpUri(mServer, path);
        }

        /// <summary>
        /// Returns null unless both phone and code are non-empty.
        /// </summary>
        public Uri getVertifyVertificationCodeUrl(string phone, string vertificationCode)
        {
            if (phone != null && phone.Length > 0 && vertificationCode != null && vertificationCode.Length > 0)
            {
                string path = "/api/rest/v3/en/verificationCode?phone={0}&verificationCode={1}&action=register&customizedkey={2}";
                var url = string.Format(path, phone, vertificationCode, mCustomerKey);
                return httpUri(mServer, url);
            }

            return null;
        }

        /// <summary>
        /// The default asks for a registration code. Passing false asks for a password reset code.
        /// </summary>
        public Uri getVerificationCodeUrl(bool isRegister = true)
        {
            string path = "/api/rest/v3/en/verificationCode?action=resetpwd&channel=sms&customizedkey=" + mCustomerKey;
            if(isRegister)
                path = "/api/rest/v3/en/verificationCode?action=register&channel=sms&customizedkey=" + mCustomerKey;

            return httpUri(mServer, path);
        }

        /// <summary>
        /// Encrypted registration under the v5 auth prefix.
        /// </summary>
        public Uri getRegisterUrl()
        {
            string path = mAuthV5Prefix +"encrypt/register?customizedkey=" + mCustomerKey;
            return httpUri(mServer, path);
        }

        /// <summary>
        /// Both keys are inlined in the path.
        /// </summary>
        public Uri getBindEmailUrl(){
            string path = "/api/rest/v3/en/email/bind?securityKey={0}&customizedkey={1}";
            var url = string.Format(path, mSecureKey, mCustomerKey);
            return httpUri(mServer, url);
        }

		/// <summary>
		/// Returns null when type is -1 or the value is null or empty.
		/// </summary>
		public Uri getCheckRegisterFormatUrl(int type, string validataStr)
        {
            if (type != -1 && validataStr != null && validataStr.Length > 0) {
                string path = "/api/rest/v3/en/account/info/validate?type={0}&validate={1}&customizedkey={2}";
                var url = string.Format(path, type, validataStr, mCustomerKey);
                return httpUri(mServer, url);
            }

            return null;
        }

        /// <summary>
        /// id becomes a path segment.
        /// </summary>
        public Uri getCloudMeetingModifyUrl(string id)
        {
            string path = "/api/rest/v3/en/cloudMeetingRooms/{0}?securityKey={1}&customizedkey={2}";
            var url = string.Format(path, id, mSecureKey, mCustomerKey);
            return httpUri(mServer, url);
        }

        /// <summary>
        /// Bare path with only the tid.
        /// </summary>
        public Uri getCheckWssTimeUrl()
        {
            string path = "/api/rest/crtt2";
            return httpUri(mServer, path);
        }

        /// <summary>
        /// Built directly on the log server plus the v3 prefix, without a tid. Returns null until
        /// the config is set.
        /// </summary>
        public Uri getEventReportUrl()
        {
            if (mServerCofig == null)
            {
                return null;
            }
            String log_server = mServerCofig.logServer;
			return ResourceHelper.CreateUri (log_server + mPathPrefix + "eventReport");
        }


        /// <summary>
        /// Types 0 to 3 select a path. Any other value leaves the path empty, so the query follows
        /// the host directly.
        /// </summary>
        public Uri getInspectionReportURl(int type) {
			var url = string.Empty;
			switch(type) {
				case 0 :
					url = mApiRestV1Prefix + "inspection/updateInspectState";
				break;
				case 1 :
					url = mApiRestV1Prefix + "inspection/uploadMediaDevice";
				break;
				case 2 :
					url = mApiRestV1Prefix + "inspection/uploadNetwork";
				break;
				case 3:
					url = mApiRestV1Prefix + "inspection/self/uploadInspectionAllData";
				break;
			}
			var path = url + "?securityKey={0}";
			var queryStr = string.Format(path, mSecureKey);
			return httpUri(mServer, queryStr);
        }

        /// <summary>
        /// Returns null unless both serial and model are non-empty. The model parameter hides the
        /// field of the same name.
        /// </summary>
        public Uri getScreenSaverUrl(string sn, string model){
            if (sn != null && sn.Length > 0 && model != null && model.Length > 0) {
                string path = "/api/rest/v3/en/device/screensaver?sn={0}&model={1}";
                var url = string.Format(path, sn, model);
                return httpUri(mServer, url);
            }
            return null;
        }

        /// <summary>
        /// userid and both keys are inlined.
        /// </summary>
        public Uri getCallHistoryUrl()
        {
            string path = "/api/rest/v3/en/user/{0}/callhistory?securityKey={1}&customizedkey={2}";
            var url = string.Format(path, userid, mSecureKey, mCustomerKey);
            return httpUri(mServer, url);
        }

        /// <summary>
        /// With no configured URL the fallback is built on mServer as it stands, without httpUri,
        /// so no scheme or port is added.
        /// </summary>
        public string getNemoRoomLiveUrl()
        {
            if (mServerCofig != null && mServerCofig.hardwareLiveUrl != null && mServerCofig.hardwareLiveUrl.Length > 0) {
                return string.Format(mServerCofig.hardwareLiveUrl + "?securityKey={0}", mSecureKey);
            }
            return string.Format(mServer + "/live/liveVideo/nemo?securityKey={0}", mSecureKey);
        }

        /// <summary>
        /// Empty unless the settings web view prefix is configured.
        /// </summary>
        public string getSitPathUrl()
        {
            string url = string.Empty;
            if (mServerCofig != null && mServerCofig.deviceSettingsWebViewPrefix != null && mServerCofig.deviceSettingsWebViewPrefix.Length > 0) {
                url = string.Format(mServerCofig.deviceSettingsWebViewPrefix + "sitePath.html?securityKey={0}",mSecureKey);
            }
            return url;
        }

		/// <summary>
		/// PC_ASSISTANT goes to the assistant host with the SDK key. Every other type goes to
		/// mServer with the security key.
		/// </summary>
		public Uri getConnectTestReportUrl(){
			if(mDeviceType == WinDeviceType.PC_ASSISTANT) {
				string path = string.Format(mPathPrefix +"networktopology?securityKey={0}", mSdkSecurity);
				var serverHost = AssistantPublicServer.Replace("wss://", "");
				return httpUri(serverHost, path);
			} else {
				string path = string.Format(mPathPrefix +"networktopology?securityKey={0}", mSecureKey);
				return httpUri(mServer, path);
			}
		}

		/// <summary>
		/// Requires a config. With an empty path and empty query, the result is the short-connect
		/// host plus the tid.
		/// </summary>
		public Uri getVoteUrl() {
			return httpUri(mServerCofig.shortConnectUrl, "", "");
		}

		/// <summary>
		/// The caller's URL is treated as the host, so the port rules of httpUri apply to it.
		/// </summary>
		public Uri getThirdAppUrl(string url, string sn, string number,string mac) {
			var query = string.Format("sn={0}&number={1}&mac={2}",sn, number, mac);
			return httpUri(url, "", query);
		}

		/// <summary>
		/// deviceId comes from the field.
		/// </summary>
		public Uri getBruceResetUrl() {
			string path = string.Format(mPathPrefix +"devices/{0}/reset?securityKey={1}",deviceId,mSecureKey);
			return httpUri(mServer, path);
		}

		/// <summary>
		/// Same host and key choice as getConnectTestReportUrl.
		/// </summary>
		public Uri getRouteOptionUrl() {
            if(mDeviceType == WinDeviceType.PC_ASSISTANT) {
				string path = string.Format("userDeviceSitePathConfig?securityKey={0}", mSdkSecurity);
				var serverHost = AssistantPublicServer.Replace("wss://", "");
				return httpUri(serverHost, mPathPrefix + path);
            } else {
				string path = string.Format("userDeviceSitePathConfig?securityKey={0}", mSecureKey);
				return httpUri(mServer, mPathPrefix + path);
            }
		}

		/// <summary>
		/// The device id is a parameter here, not the field.
		/// </summary>
		public Uri getRouteOptionUrlV2(long devId)
        {
            string query = string.Format("securityKey={0}&deviceId={1}", mSecureKey, devId);
            return httpUri(mServer, "/api/rest/bm/external/device/sitepath/config/v2", query);
        }

        /// <summary>
        /// Same host and key choice as the route option URL.
        /// </summary>
        public Uri getNetToolServerUrl() {
            if(mDeviceType == WinDeviceType.PC_ASSISTANT) {
				string path = string.Format(mPathPrefix +"netToolServer?securityKey={0}", mSdkSecurity);
				var serverHost = AssistantPublicServer.Replace("wss://", "");
				return httpUri(serverHost, path);
            } else {
				string path = string.Format(mPathPrefix +"netToolServer?securityKey={0}", mSecureKey);
				return httpUri(mServer, path);
            }
        }

        /// <summary>
        /// extId is sent as enterpriseId.
        /// </summary>
        public Uri getPrivateSrsDeploymentlnfoUrl(string extId, string meetingNum, string liveld, int netProtocol){
			string query = string.Format("securityKey={0}", mSecureKey);
			string path = string.Format("/api/rest/sdk/external/toClient/intranet/live/probe/v1?netProtocol={0}&enterpriseId={1}&meetingRoomNumber={2}&liveId={3}",netProtocol,extId,meetingNum,liveld);
            return httpUri(mServer, path, query);
        }

		/// <summary>
		/// Only the tid is added.
		/// </summary>
		public Uri getThirdPlatform(){
			return httpUri(mServer, "/api/rest/v1/thirdAuth/authorizationUrl");
		}

		/// <summary>
		/// type becomes a path segment.
		/// </summary>
		public Uri getThirdAuthLoginUrl(string type){
			var path = string.Format("/api/rest/v1/thirdAuth/{0}/login", type);
			return httpUri(mServer, path);
		}

		/// <summary>
		/// version and enterpriseId are appended only when non-empty.
		/// </summary>
		public Uri GetContactZipUrl(string version, string entId, string zipEntryNum = "") {
			string path = string.Format("{0}contact/client/contact?securityKey={1}", mApiRestV6Prefix, mSecureKey);
			if(!string.IsNullOrEmpty(version)) {
				path = new StringBuilder(path).Append(string.Format("&version={0}", version)).ToString();
			}
			if(!string.IsNullOrEmpty(entId)) {
				path = new StringBuilder(path).Append(string.Format("&enterpriseId={0}", entId)).ToString();
			}
			return httpUri(mServer, path);
		}

		/// <summary>
		/// uris is inserted without escaping.
		/// </summary>
		public Uri GetQueryContactOnlineUrl(string uris) {
			string path = string.Format("{0}presence/query?number={1}", mPathPrefix, uris);
			return httpUri(mServer, path);
		}

        /// <summary>
        /// The key values are inlined in the path.
        /// </summary>
        public Uri GetCallhistory() {
			string path = string.Format("/page/client/callhistory/{0}?customizedkey={1}&securityKey={2}", userid, mCustomerKey, mSecureKey);
			return httpUri(mServer, path);
		}

		/// <summary>
		/// Same as GetCallhistory on the BySk path.
		/// </summary>
		public Uri GetCallhistoryEx() {
			string path = string.Format("/page/client/callhistoryBySk/{0}?customizedkey={1}&securityKey={2}", userid, mCustomerKey, mSecureKey);
			return httpUri(mServer, path);
		}

		public Uri GetShareCodeUrlInfoUrl(string num){
			var path = string.Format(mPathPrefixV1 + "activity/nemo/shareCode?number={0}", num);
			// A number that starts with a plus is escaped so that the server does not decode the
			// plus as a space.
			path = path.Replace("number=+","number=%2B");
			return httpUri(mServer, path);
		}

		/// <summary>
		/// Education login with the version inline.
		/// </summary>
		public Uri getAssistantLoginUrl(string version){
			string path = string.Format(mApiRestV1Prefix +"education/login?version={0}", version);
			return httpUri(mServer, path);
		}

		/// <summary>
		/// The day is written as year-month-day.
		/// </summary>
		public Uri getEduClsUrl(long userId, string securityKey, DateTime desDt, string devUri, string version) {
			var path = string.Format("{0}education/classes?userId={1}&securityKey={2}&day={3}&uri={4}&version={5}", mApiRestV1Prefix,
			 	userId, securityKey,
				desDt.ToString("yyyy-MM-dd"), devUri, version);
			return httpUri(mServer, path);
		}

		/// <summary>
		/// classConfId and devUri are inserted without escaping.
		/// </summary>
		public Uri getEduRoleUrl(string securityKey, string classConfId, string devUri, string version) {
			var path = string.Format("{0}education/uri/role?classConfId={1}&uri={2}&securityKey={3}&version={4}", mApiRestV1Prefix,
				classConfId, devUri, securityKey, version);
			return httpUri(mServer, path);
		}

		/// <summary>
		/// courseId is sent as classNo.
		/// </summary>
		public Uri getEduHYCloudRoomNoUrl(string securityKey, string courseId, string version){
			var path = string.Format("{0}education/remote/class/courseVid?classNo={1}&securityKey={2}&version={3}", mApiRestV1Prefix,
				courseId, securityKey, version);
			return httpUri(mServer, path);
		}

		/// <summary>
		/// Device number and version only, with no key.
		/// </summary>
		public Uri getEduDeviceIpByDNUrl(string deviceNum, string version){
			var path = string.Format("{0}education/device?deviceNo={1}&version={2}", mApiRestV1Prefix, deviceNum, version);
			return httpUri(mServer, path);
		}
        /// <summary>
        /// The extra meeting parameters from the call state follow the version.
        /// </summary>
        public Uri getEduClearHands(string securityKey, string classConfId, string meetingId, string version) {
            var path = string.Format("{0}education/{1}/hands/clear?securityKey={2}&meetingId={3}&version={4}"+ GenerateExtendMeettingQuery(), mApiRestV1Prefix,
                                     classConfId, securityKey,meetingId, version);
            return httpUri(mServer, path);
        }
		/// <summary>
		/// classConfId becomes a path segment.
		/// </summary>
		public Uri getEduVerifyUrl(string securityKey, string classConfId, string liveVideoId, string version) {
			var path = string.Format("{0}education/verify/{1}?securityKey={2}&liveVideoId={3}&version={4}", mApiRestV1Prefix,
				classConfId, securityKey, liveVideoId, version);
			return httpUri(mServer, path);
		}

		/// <summary>
		/// Version only.
		/// </summary>
		public Uri getEduQRLoginUrl(string version) {
			var path = string.Format("{0}education/qr/login?version={1}", mApiRestV1Prefix, version);
			return httpUri(mServer, path);
		}

		/// <summary>
		/// All values come from the caller.
		/// </summary>
		public Uri getEduBindSdkAccountUrl(string securityKey, string sdkAccount, string userId, string version){
			var path = string.Format("{0}education/sdkAccount?securityKey={1}&sdkAccount={2}&userId={3}&version={4}", mApiRestV1Prefix,
				securityKey, sdkAccount, userId, version);
			return httpUri(mServer, path);
		}

		/// <summary>
		/// The en segment is placed under the v1 prefix.
		/// </summary>
		public Uri getEduSdkLoginUrl() {
			var path = string.Format("{0}en/sdk/edu/login", mApiRestV1Prefix);
			return httpUri(mServer, path);
		}

        /// <summary>
        /// courseItemId is always the last parameter. It is filled in only when given, otherwise
        /// its value is empty.
        /// </summary>
        public Uri getEduCreateLiveUrl(string securityKey, string courseItemId, string cloudConfNo, string version) {
            var path = string.Format("{0}education/live/create?securityKey={1}&cloudConfNo={2}&version={3}&courseItemId=",
									 mApiRestV1Prefix, securityKey, cloudConfNo, version);
            if(!string.IsNullOrEmpty(courseItemId)) path += courseItemId;
            return httpUri(mServer, path);
        }

        /// <summary>
        /// isStart selects the start or end segment of the path.
        /// </summary>
        public Uri getEduLiveControlUrl(string securityKey, string courseItemId, string cloudConfNo, bool isStart, string version) {
            var control = isStart ? "start" : "end";
            var path = string.Format("{0}education/live/control/{1}?securityKey={2}&cloudConfNo={3}&version={4}&courseItemId=",
                                     mApiRestV1Prefix, control, securityKey, cloudConfNo, version);
            if(!string.IsNullOrEmpty(courseItemId)) path += courseItemId;
            return httpUri(mServer, path);
        }

		/// <summary>
		/// The parameter hides the enterpriseId field, so the caller's value is sent.
		/// </summary>
		public Uri getDepartmentTreeUrl(string securityKey, string enterpriseId){
			var path = string.Format("{0}contact/departments?enterpriseId={1}&securityKey={2}",mApiRestV3Prefix,enterpriseId,securityKey);
			return httpUri(mServer, path);
		}

		/// <summary>
		/// Always requests page 0.
		/// </summary>
		public Uri getMemberByDepartmentUrl(string securityKey, string enterpriseId, string departmentId, int pageSize, double desDt){
			var path = string.Format("{0}contact/getMemberByDepartmentId?enterpriseId={1}&securityKey={2}&departmentId={3}&page=0&size={4}&timestamp={5}"
				,mApiRestV3Prefix,enterpriseId,securityKey,departmentId, pageSize,desDt);
			return httpUri(mServer, path);
		}

		/// <summary>
		/// Group member lookup, also on page 0.
		/// </summary>
		public Uri getMemberByGroupUrl(string securityKey, string enterpriseId, string groupId, int pageSize){
			var path = string.Format("{0}department/getMemberByGroup?enterpriseId={1}&securityKey={2}&groupId={3}&page=0&size={4}"
				,mApiRestV3Prefix,enterpriseId,securityKey,groupId,pageSize);
			return httpUri(mServer, path);
		}

		/// <summary>
		/// condition is sent as param without escaping.
		/// </summary>
		public Uri getMemberByParamUrl(string securityKey, string enterpriseId, string condition, int pageSize){
			var path = string.Format("{0}contact/getAllLimitByEnterpriseId?enterpriseId={1}&securityKey={2}&showParentPath=true&param={3}&page=0&size={4}"
				,mApiRestV3Prefix,enterpriseId,securityKey,condition,pageSize);
			return httpUri(mServer, path);
		}

		/// <summary>
		/// Under the v1 en prefix.
		/// </summary>
		public Uri getPairedMemberByUserIdUrl(string securityKey, string enterpriseId, string userId, string version){
			var path = string.Format("{0}education/allGroupDepList?enterpriseId={1}&securityKey={2}&userId={3}&version={4}"
				,mPathPrefixV1,enterpriseId,securityKey,userId, version);
			return httpUri(mServer, path);
		}

		/// <summary>
		/// number is inserted without escaping.
		/// </summary>
		public Uri getGetEnterpriseConferencUrl(string number, string securityKey, string version) {
			var path = string.Format("{0}education/query/conferenceNumber?number={1}&securityKey={2}&version={3}",
									 mPathPrefixV1, number, securityKey, version);
			return httpUri(mServer, path);
		}

		/// <summary>
		/// Same path as the delete URL below, which drops enterpriseId.
		/// </summary>
		public Uri getAddPairedMemberUrl(string securityKey, string enterpriseId, string version){
			var path = string.Format("{0}education/groupUserDep?enterpriseId={1}&securityKey={2}&version={3}",
									 mPathPrefixV1, enterpriseId, securityKey, version);
			return httpUri(mServer, path);
		}

		/// <summary>
		/// Same path as the add URL, without an enterprise id.
		/// </summary>
		public Uri getDeletePairedMemberUrl(string securityKey, string version) {
			var path = string.Format("{0}education/groupUserDep?securityKey={1}&version={2}",
									 mPathPrefixV1, securityKey, version);
			return httpUri(mServer, path);
		}

		/// <summary>
		/// All values come from the caller.
		/// </summary>
		public Uri getQuickClassesUrl(string securityKey, string enterpriseId, string userId, string number, string version) {
			var path = string.Format("{0}education/quickClasses?enterpriseId={1}&securityKey={2}&userId={3}&number={4}&version={5}",
									 mPathPrefixV1, enterpriseId, securityKey, userId, number, version);
			return httpUri(mServer, path);
		}

		/// <summary>
		/// enterpriseId, the key and userid come from the fields.
		/// </summary>
		public Uri getInvite2ClassUrl(string conferenceNumber, string version){
			var path = string.Format("{0}education/meeting/invitation?enterpriseId={1}&securityKey={2}&userId={3}&conferenceNumber={4}&version={5}",
									 mPathPrefixV1, enterpriseId, mSecureKey, userid, conferenceNumber, version);
			return httpUri(mServer, path);
		}

		public Uri getFindCurCmaeraVersion(string cameraIp){
			var newIp = cameraIp.Replace("rtsp://", "");
			var newUrl = "http://" + newIp;
			var path = string.Format("/cgi-bin/param.cgi?get_device_conf", new object[] {});
			return httpUri(newUrl, path);
		}

		/// <summary>
		/// Same host handling as the camera version query.
		/// </summary>
		public Uri getUploadUpdateFile(string cameraIp){
			var newIp = cameraIp.Replace("rtsp://", "");
			var newUrl = "http://" + newIp;
			var path = string.Format("/cgi-bin/param.cgi?post_image_file", new object[] {});
			return httpUri(newUrl, path);
		}

		/// <summary>
		/// The explicit 8443 port stops httpUri from adding a stored one.
		/// </summary>
		public Uri getPairDiskSpace(string pairIp, int type){
			var newUrl = "https://" + pairIp + ":8443";
			var path = string.Format("/api/rest/v1/localRecord/getDiskSpace", new object[] {});
			var queryStr = "type="+type;
			return httpUri(newUrl, path, queryStr);
		}

		/// <summary>
		/// classNum becomes a path segment.
		/// </summary>
		public Uri getStopListenerContentUrl(string classNum, string securityKey){
			var path = string.Format("{0}education/stop/{1}/share?securityKey={2}",mApiRestV1Prefix,
				classNum, securityKey);
			return httpUri(mServer, path);
		}

		/// <summary>
		/// conferenceNumber is sent as realMeetingId.
		/// </summary>
		public Uri getCurConferenceMettingId(string conferenceNumber, string securityKey, string version){
			var path = string.Format("{0}education/query/schedule/meetingId?realMeetingId={1}&securityKey={2}&version={3}",
				mApiRestV1Prefix, conferenceNumber, securityKey, version);
			return httpUri(mServer, path);
		}

		/// <summary>
		/// Layout query keyed by conference number.
		/// </summary>
		public Uri getCurrentClassLayoutInfoUrl(string classNum, string securityKey){
			var path = string.Format("{0}education/record/layout?securityKey={1}&conferenceNumber={2}",mApiRestV1Prefix,securityKey, classNum);
			return httpUri(mServer, path);
		}

		/// <summary>
		/// configKey is inserted without escaping.
		/// </summary>
		public Uri getGetEnterpriseConfigUrl(string configKey, string securityKey){
			var path = string.Format("{0}education/query/enterprise/config?configKey={1}&securityKey={2}",
				mApiRestV1Prefix,configKey,securityKey);
			return httpUri(mServer, path);
		}

		/// <summary>
		/// stamp is sent as t.
		/// </summary>
		public Uri getGetClassPhotoNumberUrl(string classNum, string securityKey, string stamp){
			var path = string.Format("/api/rest/education/external/picture/quantity/v3?classConfId={0}&securityKey={1}&t={2}", 
				classNum, securityKey, stamp);
			return httpUri(mServer, path);
		}

		/// <summary>
		/// Same shape as the photo quantity URL.
		/// </summary>
		public Uri getGetClassPhotoAbilityUrl(string classNum, string securityKey, string stamp){
            string path = "/api/rest/education/external/picture/show/v3?classConfId={0}&securityKey={1}&t={2}";
            var uriPath = string.Format(path, classNum, securityKey, stamp);
			return httpUri(mServer, uriPath);
		}

        /// <summary>
        /// t is the current time in milliseconds since the Unix epoch in UTC. For example, one
        /// second after the epoch gives 1000.
        /// </summary>
        public Uri GetVodFolderList() {
			var t = DateTime.Now;
			t = t.ToUniversalTime();
			var st = (long)(t - new System.DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
			var path = string.Format("{0}vods/folder/user/entrance", mApiRestV3Prefix, new object[] {});
			var queryStr = string.Format("t={0}&securityKey={1}", st, mSecureKey);
			return httpUri(mServer, path, queryStr);
		}

		/// <summary>
		/// The serial comes from the deviceSN field.
		/// </summary>
		public Uri GetLoginQRInfo() {
			var path = string.Format("{0}activity/qr/show", mPathPrefixV1, new object[] {});
			var queryStr = string.Format("deviceSn={0}", deviceSN);
			return httpUri(mServer, path, queryStr);
		}
      
		/// <summary>
		/// Sends the serial together with the token last stored in QRloginToken.
		/// </summary>
		public Uri GetLoginQRcodeStatus(){
            var path = string.Format("{0}activity/qr/check", mPathPrefixV1, new object[] { });
			var queryStr = string.Format("deviceSn={0}&token={1}", deviceSN, QRloginToken);
			return httpUri(mServer, path, queryStr);
		}

		/// <summary>
		/// Under mLoginPathPrefix, so BRUCE uses its own prefix.
		/// </summary>
		public Uri getQRLogin(){
			return httpUri(mServer, mLoginPathPrefix +  "iauth/qr/login");
		}
        public Uri getQRAutoLogincheck()
        {
            // oauth check, under the same prefix.
            return httpUri(mServer, mLoginPathPrefix + "iauth/oauth/check");
        }

        public Uri getQRAutoRefreshToken()
        {
            // Refresh, under the same prefix.
            return httpUri(mServer, mLoginPathPrefix + "iauth/oauth/refresh");
        }

        /// <summary>
        /// startTime is written with default double formatting.
        /// </summary>
        public Uri GetMeetingScheduler(double startTime) {
			var path = "/meetingSchduler/getNewScheduledEvent";
			var queryStr = string.Format("startTime={0}&securityKey={1}", startTime, mSecureKey);
			return httpUri(mServer, path, queryStr);
		}

		/// <summary>
		/// The query starts with an ampersand, so it follows the question mark directly.
		/// </summary>
		public Uri getDeviceStateUrl() {
			var path = string.Format("{0}device/states", mApiRestV3Prefix, new object[] {});
			var queryStr = string.Format("&securityKey={0}", mSecureKey);
			return httpUri(mServer, path, queryStr);
		}

		/// <summary>
		/// All values are concatenated without escaping.
		/// </summary>
		public Uri GetTranslationLangUrl(string confNo, string deviceUri, string meetingId) {
			var path = string.Format("{0}page/language", mApiRestV2Prefix, new object[] {});
			var queryStr = "securityKey=" + mSecureKey + "&conferenceNo=" + confNo + "&deviceUri=" + deviceUri + "&meetingId=" + meetingId;
			return httpUri(mServer, path, queryStr);
		}

		/// <summary>
		/// The query starts with an ampersand, as in getDeviceStateUrl.
		/// </summary>
		public Uri getInqEnterpriseUrl() {
			var path = string.Format("{0}en/exbuffet/device/enterpriseInfo", mExternalV1Prefix, new object[] {});
			var queryStr = string.Format("&securityKey={0}", mSecureKey);
			return httpUri(mServer, path, queryStr);
		}

		/// <summary>
		/// emailOrDomain is inserted without escaping.
		/// </summary>
		public Uri getLdapDomainUrl(string emailOrDomain){
			return httpUri(mServer, "/api/rest/v1/thirdAuth/ldap/returnUrl", "identification="+emailOrDomain);
		}

        /// <summary>
        /// The same path as getSoftSignUri, written literally.
        /// </summary>
        public Uri GetFaceSignUrl() {
			var path = string.Format("/api/rest/v1/en/vote/sign", new object[] {});
			return httpUri(mServer, path, "");
		}

		/// <summary>
		/// No security key is sent.
		/// </summary>
		public Uri GetEntFaceDetectAbilityUrl(string enterpriseId) {
			var path = string.Format("{0}bill/enterprise/{1}/ai-count", mPathPrefixV1, enterpriseId);
			return httpUri(mServer, path, "");
		}
        /// <summary>
        /// Adds the security key on the sk path.
        /// </summary>
        public Uri GetEntFaceDetectAbilityUrlEx(string enterpriseId) {
			var queryStr = string.Format("&securityKey={0}", mSecureKey);
			var path = string.Format("{0}bill/enterprise/{1}/sk-ai-count", mPathPrefixV1, enterpriseId);
            return httpUri(mServer, path, queryStr);
        }

        //login                                   

		public Uri getPhoneVerifyCodeLogin() {
			// Under mLoginPathPrefix.
			return httpUri(mServer, mLoginPathPrefix + "iauth/phone/login");
		}
        /// <summary>
        /// oauth phone login under the same prefix.
        /// </summary>
        public Uri getAnomoPhoneVerifyCodeLogin() {
            return httpUri(mServer, mLoginPathPrefix + "iauth/oauth/phone");
        }

		/// <summary>
		/// The query sits in the path under the login prefix.
		/// </summary>
		public Uri GetAnonymousVerficationCodeUrl() {
			var path = "verificationCode?action=loginOrRegister&channel=sms&customizedkey=" + mCustomerKey;
			return httpUri(mServer, mLoginPathPrefix + path);
		}

		/// <summary>
		/// Under the login prefix.
		/// </summary>
		public Uri getRegisterAndLoginUrl() {
			return httpUri(mServer, mLoginPathPrefix + "iauth/registerAndLogin");
		}

        /// <summary>
        /// Always asks the business host. BRUCE sends the machine code when isTouch is set and the
        /// serial otherwise. PC_CLIENT and PC_ASSISTANT send the account, with a type added for the
        /// assistant. Any other type gets an empty path and query, so the result is the host plus
        /// the tid.
        /// </summary>
        public Uri GetZoneDomainUrl(WinDeviceType winType, string sn, bool isTouch, string account = "", string machineCode_in = "")
        {
            string path = string.Empty;
            string queryStr = string.Empty;
            if(winType == WinDeviceType.BRUCE)
            {
                if(isTouch){
                    path = "/currentDomain/bruce/soft";
                    queryStr = "machinecode=" + machineCode_in;
                }else{
                    path = "/currentDomain/bruce";
                    queryStr = "sn=" + sn;
                }
            }
            else if (winType == WinDeviceType.PC_CLIENT)
            {
                path = "/currentDomain/user";
                queryStr = "account="+account;
            } else if (winType == WinDeviceType.PC_ASSISTANT) {
                path = "/currentDomain/user";
                queryStr = "account=" + account;
                queryStr += "&type=edu_assistant";
            }
            return httpUri(ServerManager.GetManager().GetBusinessHost(), path, queryStr);
        }

        /// <summary>
        /// All values are concatenated without escaping.
        /// </summary>
        public Uri GetEndMeetingUrl(string meetingId, string callUri, string conferenceNo) {
            var queryStr = "meetingId=" + meetingId
                + "&callUri=" + callUri
                + "&conferenceNo=" + conferenceNo
                + "&securityKey=" + mSecureKey;
            string path = "endMeeting";
            return httpUri(mServer, mApiRestV2Prefix + path, queryStr);
        }
        /// <summary>
        /// A non-empty value here is what enables isRalvozoNetTest and isRalvozoLogin.
        /// </summary>
        private string mReplaceLoginPath = string.Empty;

        private string mLoginToken = string.Empty;
        private bool withMcuDetect = false;
        /// <summary>
        /// These three values drive isRalvozoNetTest and isRalvozoLogin. Passing an empty path
        /// turns both off.
        /// </summary>
        public void SetLoginPath(string path, string token, bool detect) {
            mReplaceLoginPath = path;
            mLoginToken = token;
            withMcuDetect = detect;
        }

        /// <summary>
        /// The caller supplies the whole path.
        /// </summary>
        public Uri getLXLogin(string path) {
            return httpUri(mServer, path);
        }

        /// <summary>
        /// enterpriseId and userid come from the fields.
        /// </summary>
        public Uri GetMultiConfigUri(long clientTimeMillis, string configType) {
            string path = "/api/rest/css/v1/client/configs";

            string queryStr = string.Format("securityKey={0}&enterpriseId={1}&userId={2}&clientTimeMillis={3}&configType={4}",
                                            mSecureKey, enterpriseId, userid, clientTimeMillis, configType);
            return httpUri(mServer, path, queryStr);
        }

        /// <summary>
        /// The account is URL-encoded.
        /// </summary>
        public Uri GetEnhancePasswordConfigUri(string account) {
            string path = "/api/rest/v3/en/iauth/account/enterprise/config";

            string queryStr = "account=" + System.Web.HttpUtility.UrlEncode(account);
            return httpUri(mServer, path, queryStr);
        }

        /// <summary>
        /// v5 base info, with only the security key.
        /// </summary>
        public Uri GetBaseInfoUri() {
            string path = "/api/rest/iauth/v5/en/user/base/info";

            string queryStr = "securityKey=" + mSecureKey;
            return httpUri(mServer, path, queryStr);
        }

        /// <summary>
        /// Loads user info with only the security key.
        /// </summary>
        public Uri GetMakeCallBaseInfoUri() {
            string path = "/api/rest/v3/contact/loadUserInfo";

            string queryStr = "securityKey=" + mSecureKey;
            return httpUri(mServer, path, queryStr);
        }

        /// <summary>
        /// meetingNumber becomes a path segment.
        /// </summary>
        public Uri getOnlyScheduledCallUrl(string meetingNumber) {
            string path = "/api/rest/v1/charge/conference/config/" + meetingNumber;

            string queryStr = "securityKey=" + mSecureKey;
            return httpUri(mServer, path, queryStr);
        }

        /// <summary>
        /// Conflict info, with only the security key.
        /// </summary>
        public Uri GetMeetingConflictInfoUri() {
            string path = "/api/rest/v1/charge/meeting/fixNumberConference/conflictInfo";

            string queryStr = "securityKey=" + mSecureKey;
            return httpUri(mServer, path, queryStr);
        }

        /// <summary>
        /// Finish-conflict path, with only the security key.
        /// </summary>
        public Uri getFinishConflictConferenceUrl() {
            string path = "/api/rest/v1/charge/meeting/fixNumberConference/finishConflictInfo";

            string queryStr = "securityKey=" + mSecureKey;
            return httpUri(mServer, path, queryStr);
        }

        /// <summary>
        /// Uses the page v2 prefix, which starts with /page.
        /// </summary>
        public Uri getEndDynamicGroupUri(
            string meetingId, string conferenceNo, string di) {
            var queryStr = "meetingId=" + meetingId
                + "&di=" + di
                + "&conferenceNo=" + conferenceNo
                + "&securityKey=" + mSecureKey;

            string path = "endDynamicGroup";
            return httpUri(mServer, mPageV2Prefix + path, queryStr);
        }

        /// <summary>
        /// All values are concatenated without escaping.
        /// </summary>
        public Uri GetCheckIfHostUri(string userId, string number, string scheduledMeetingId) {
            var queryStr = "userId=" + userId
                + "&conferenceNo=" + number
                + "&scheduledMeetingId=" + scheduledMeetingId
                + "&securityKey=" + mSecureKey;

            string path = "/api/rest/css/v1/host";
            return httpUri(mServer, path, queryStr);
        }

        /// <summary>
        /// Only the security key.
        /// </summary>
        public Uri GetFraudKeysUri() {
            string path = "/api/rest/iauth/v5/en/fraud/keys";

            string queryStr = "securityKey=" + mSecureKey;
            return httpUri(mServer, path, queryStr);
        }

        /// <summary>
        /// All three values are placed in the path unescaped. The empty query adds only the tid.
        /// </summary>
        public Uri getSDKAutoRegisterAndLoginUrl(string extId, string displayName, string extUserId) {
            string path = "/api/rest/v3/en/sdk/autoRegisterAndLogin?extId=" + extId + "&displayName=" + displayName + "&externalUserId=" + extUserId;
            return httpUri(mServer, path, string.Empty);
        }

        /// <summary>
        /// tempUser is written with bool formatting, as True or False. externalUserId is added only
        /// when given.
        /// </summary>
        public Uri getSDKAuthLoginUrl(string extId, string userId = "", bool tempUser = false) {
            string query = string.Empty;
            string path = string.Format("/api/rest/sdkserver/external/client/sdk/login/v1?extId={0}&tempUser={1}", extId, tempUser);
            if(!string.IsNullOrEmpty(userId))
                query = "externalUserId=" + userId;
            return httpUri(mServer, path, query);
        }

        /// <summary>
        /// An empty path yields the host root plus the tid.
        /// </summary>
        public Uri GetServerUri() {
            return httpUri(mServer, string.Empty);
        }

        /// <summary>
        /// Client config prefix with unsafe/ability/v1.
        /// </summary>
        public Uri GetUnsafeAbility() {
            var path = mClientConfigPrefix + "unsafe/ability/v1";
            return httpUri(mServer, path);
        }

        /// <summary>
        /// Same prefix with ability/combined/v1.
        /// </summary>
        public Uri GetCombinedAbility() {
            var path = mClientConfigPrefix + "ability/combined/v1";
            return httpUri(mServer, path);
        }
        /// <summary>
        /// Path outside the API prefixes.
        /// </summary>
        public Uri getRefreshTokenUrl() {
            string path = "/admin/login/refresh_token";
            return httpUri(mServer, path, string.Empty);
        }

        /// <summary>
        /// Fixed path with only the tid.
        /// </summary>
        public Uri getServerSignatureInfoUrl() {
            string path = "/api/rest/uaa/external/sysinfo";
            return httpUri(mServer, path, string.Empty);
        }

        /// <summary>
        /// The extra meeting parameters from the call state come last.
        /// </summary>
        public Uri GetAgreeConfMgmtUnmuteQueryUri(string deviceUri, string meetingId) {
            var queryStr = "securityKey=" + mSecureKey
                + "&meetingId=" + meetingId
                + "&deviceUri=" + deviceUri
                + GenerateExtendMeettingQuery();

            string path = "/page/api/rest/v2/unmute";
            return httpUri(mServer, path, queryStr);
        }

        /// <summary>
        /// Same query as the unmute URI, on the device_name path.
        /// </summary>
        public Uri GetMeetingRenameSelfUri(string deviceUri, string meetingId) {
            var queryStr = "securityKey=" + mSecureKey
                + "&meetingId=" + meetingId
                + "&deviceUri=" + deviceUri
                + GenerateExtendMeettingQuery();

            string path = "/page/api/rest/v2/device_name";
            return httpUri(mServer, path, queryStr);
        }

        /// <summary>
        /// A null query still gets the tid.
        /// </summary>
        public Uri GetPublicKeyUri() {
            string path = "/api/rest/iauth/v1/en/publicKey";

            return httpUri(mServer, path, null);
        }
		/// <summary>
		/// Fixed path with only the tid.
		/// </summary>
		public Uri GetLoginType() {
			string path = "/api/rest/iauth/v1/en/ack/login/type";

			return httpUri(mServer, path, null);
		}
    }
}
