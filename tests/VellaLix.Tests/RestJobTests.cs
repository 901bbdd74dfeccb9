/*
 * Runs the REST jobs of RestAPI against the cloud server held by the shared CloudFixture. Each job
 * is checked through its callback, its direct API call, or both. Callback jobs answer through a
 * Recorder, whose Wait returns the arguments of the named callback. Direct calls are unwrapped
 * with CloudFixture.Run, which exposes Data, Code and IsNoError. Tests seed f.Store before a call
 * and read it back afterwards to confirm the server side changed.
 */
using System.Linq;
using System.Net;
using System.Net.Sockets;
using CloudStub;
using VellaLix.Module.RestAPI;
using WinXYSDK;
using Xunit;

namespace VellaLix.Tests
{
    /// <summary>
    /// The other REST jobs of RestAPI and its Rx APIs against the stand-in cloud, and their error paths.
    /// </summary>
    [Collection("cloud")]
    public class RestJobTests
    {
        /// <summary>
        /// One fixture is injected by xUnit for the "cloud" collection, so its Store and Cloud
        /// outlive each test and later tests see any state added here.
        /// </summary>
        private readonly CloudFixture f;

        public RestJobTests(CloudFixture fixture)
        {
            f = fixture;
        }

        [Fact]
        public void AnonymousCallInfoByShareCode()
        {
            var rec = new Recorder();
            f.Store.AddRoom(f.NewAccount(), "8001", "Share room");
            var api = f.NewApi(rec);

            // A share code that matches a room puts the room's call URL in the second callback
            // argument and NoError in the third; the first argument carries the info type.
            api.anonymousCallInfo("8001");
            var found = rec.Wait("onRestCallUrlInfo");
            Assert.Equal(CallInfoType.ANONYMOUS, found[0]);
            Assert.Equal("8001@cloud", ((CallUrlInfoResponse)found[1]).callUrl);
            Assert.Equal(RestAPIResults.NoError, found[2]);

            // No room was added with code 0000, so the response object is null and the result is
            // ServerError.
            api.anonymousCallInfo("0000");
            var missing = rec.Wait("onRestCallUrlInfo");
            Assert.Null(missing[1]);
            Assert.Equal(RestAPIResults.ServerError, missing[2]);
        }

        [Fact]
        public void SdkUserAndConference()
        {
            var rec = new Recorder();
            f.Store.SdkApps["sdk-app"] = "secret";
            var api = f.NewApi(rec);
            // The meeting count is taken before the conference request so the check below can
            // confirm that exactly one meeting was added.
            int meetings = f.Store.Meetings.Count;

            api.sdkGetUser("sdk-app", "Ann", "ann-1");
            var user = (SDKUserResponse)rec.Wait("onRestSDKUserResponse")[0];
            // The user id must equal the store's record found by app key sdk-app and external id
            // ann-1, so that pair exists in the store after the call.
            Assert.Equal(f.Store.FindByExt("sdk-app", "ann-1").Id, user.userId);

            api.sdkGetConference("sdk-app", new SDKConferenceRequest { displayName = "Ann's meeting" });
            var conference = rec.Wait("onRestSDKConferenceResponse");
            Assert.Equal("Ann's meeting", ((SDKConferenceResponse)conference[0]).displayName);
            Assert.Equal(meetings + 1, f.Store.Meetings.Count);
        }

        [Fact]
        public void LicenceLoginAndActivationAreRefused()
        {
            var rec = new Recorder();
            var api = f.NewApi(rec);

            // Both licence calls answer through onRestLoginResult with the ErrorResponse first and
            // the result second, the reverse of the call-info callback's order.
            api.sdkLoginSN("sdk-app", "SN-1");
            var login = rec.Wait("onRestLoginResult");
            Assert.Equal(RestAPIResults.ServerError, login[1]);
            Assert.Equal(CloudServer.E_LICENCE_REFUSED, ((ErrorResponse)login[0]).errorCode);

            api.sdkActivateSN("CODE-1", "SN-1");
            var activation = rec.Wait("onRestLoginResult");
            Assert.Equal(RestAPIResults.ServerError, activation[1]);
            Assert.Equal(CloudServer.E_LICENCE_REFUSED, ((ErrorResponse)activation[0]).errorCode);
        }

        [Fact]
        public void InitApiQueries()
        {
            var api = f.NewApi(new Recorder());
            var plain = f.NewAccount();
            // Clearing EncryptLogin makes this account's login type come back as not encrypted,
            // while a fresh account reports encrypted.
            plain.EncryptLogin = false;

            Assert.Contains("/api/rest/v1/thirdAuth/", CloudFixture.Run(api.InitAPI.GetThirdPlatform()).Data);
            Assert.Equal("ws://" + f.Cloud.BaseUrl.Substring("http://".Length), CloudFixture.Run(api.InitAPI.GetDefaultServerConfig("default")).Data.accessServer);
            Assert.Equal(f.Store.PublicKey, CloudFixture.Run(api.InitAPI.GetPublicKey()).Data.pubKey);
            Assert.True(CloudFixture.Run(api.InitAPI.GetLoginType(f.NewAccount().Name, "")).Data.IsEncryptLogin());
            Assert.False(CloudFixture.Run(api.InitAPI.GetLoginType(plain.Name, "")).Data.IsEncryptLogin());
        }

        [Fact]
        public void CloudMeetingRoomsListModifyConfigAndResource()
        {
            var rec = new Recorder();
            var api = f.LoggedIn(rec, out var account);
            // stored is the store's own room record, so the rename below can be checked on the
            // server side.
            var stored = f.Store.AddRoom(account, "7001", "Room A");

            var rooms = CloudFixture.Run(api.AccountAPI.GetCloudMeetingList()).Data;
            var room = Assert.Single(rooms);
            Assert.Equal("7001", room.number);

            room.displayName = "Renamed";
            Assert.True(CloudFixture.Run(api.AccountAPI.ModifyCloudMeetingRoom(room)).IsNoError());
            Assert.Equal("Renamed", (string)stored["displayName"]);

            Assert.True(CloudFixture.Run(api.AccountAPI.ModifyConferenceConfig("7001", true)).IsNoError());
            Assert.True((bool)f.Store.ConferenceConfigs["7001"]["onlyScheduledCall"]);
            // No room 0000 was added, so the config change does not succeed.
            Assert.False(CloudFixture.Run(api.AccountAPI.ModifyConferenceConfig("0000", true)).IsNoError());

            Assert.Equal("7001", CloudFixture.Run(api.AccountAPI.GetcloudMeetingNum("7001")).Data.CloudMeetingData.number);
            // The same lookup also runs as a callback job, answering through onRestGetMeetingNum
            // with the room data first.
            api.GetcloudMeetingNum("7001");
            var num = rec.Wait("onRestGetMeetingNum");
            Assert.Equal("7001", ((CloudMeetingNum)num[0]).number);
        }

        [Fact]
        public void ChangePasswordAndEnhancedPasswordRule()
        {
            var rec = new Recorder();
            var account = f.NewAccount();
            account.EnhancePassword = true;
            var api = f.NewApi(rec);

            // A wrong old password is refused, while the right one replaces the account's Password
            // in the store.
            Assert.False(CloudFixture.Run(api.AccountAPI.ChangePassword("wrong", "new12345", account.Name, "", true)).IsNoError());
            Assert.True(CloudFixture.Run(api.AccountAPI.ChangePassword(account.Password, "new12345", account.Name, "", true)).IsNoError());
            Assert.Equal("new12345", account.Password);

            // EnhancePassword was set on this account, so the callback's first argument is true.
            api.GetEnhancePasswordConfig(account.Name);
            Assert.True((bool)rec.Wait("onRestEnhancePasswordConfig")[0]);
        }

        [Fact]
        public void EndMeeting()
        {
            var rec = new Recorder();
            var api = f.LoggedIn(rec, out _);
            var meeting = f.Store.AddMeeting("5001");

            // Ending the meeting marks the stored record inactive, and a second end of the same
            // meeting comes back as ServerError.
            api.EndMeeting((string)meeting["meetingId"], "5001@cloud", "5001");
            var ended = rec.Wait("onRestEndMeeting");
            Assert.Equal((string)meeting["meetingId"], ((EndMeetingResponse)ended[0]).meetingId);
            Assert.Equal(RestAPIResults.NoError, ended[1]);
            Assert.False((bool)meeting["active"]);

            api.EndMeeting((string)meeting["meetingId"], "5001@cloud", "5001");
            Assert.Equal(RestAPIResults.ServerError, rec.Wait("onRestEndMeeting")[1]);
        }

        [Fact]
        public void DeviceStateReportIsRetried()
        {
            var rec = new Recorder();
            var api = f.LoggedIn(rec, out _);
            // The store fails the next two device-state reports, so a single NoError callback with
            // the counter back at zero shows that the job retried past both failures.
            f.Store.DeviceStateFailures = 2;

            api.sendDeviceState("{\"state\":\"idle\"}");
            Assert.Equal(RestAPIResults.NoError, rec.Wait("onRestDeviceStateResponse")[0]);
            Assert.Equal(0, f.Store.DeviceStateFailures);
            Assert.Contains("{\"state\":\"idle\"}", f.Store.DeviceStates);
        }

        [Fact]
        public void NetworkRouteConfigAndAbilityQueries()
        {
            var rec = new Recorder();
            var api = f.LoggedIn(rec, out var account);

            api.GetDefaultSite("5001@cloud");
            var site = rec.Wait("onRestGetDefaultSite");
            // The default site's path id is the enterprise id with -auto appended, and the route
            // options below use -internet instead.
            Assert.Equal(account.EnterpriseId + "-auto", ((AutonetTestServer)site[0]).sitePathId);
            Assert.Equal(RestAPIResults.NoError, site[1]);

            var route = CloudFixture.Run(api.InitAPI.GetRouteOptions(account.DeviceId));
            Assert.True(route.IsNoError());
            Assert.Equal(account.EnterpriseId + "-internet", route.Data.currentSitePathId);
            // This confirms the route options were fetched from the v2 site-path config endpoint.
            Assert.Contains(f.Store.Requests, r => r.EndsWith("/device/sitepath/config/v2"));

            Assert.Equal(f.Cloud.BaseUrl.Substring("http://".Length), CloudFixture.Run(api.AppAPI.GetNetToolServer()).Data.netToolServer);
            f.Store.CustomKeys["key-1"] = "App One";
            // The customer key selects which store entry GetCustomConfig returns, here the one
            // named App One.
            api.setCustomerKey("key-1");
            Assert.Equal("App One", CloudFixture.Run(api.AppAPI.GetCustomConfig()).Data.appName);

            // Abilities live on the shared store, so the finally block restores zeros for the
            // other tests even when an assertion fails.
            f.Store.Abilities = new[] { 0b100, 0 };
            try
            {
                Assert.Equal(new[] { 0b100, 0 }, CloudFixture.Run(api.InitAPI.GetUnsafeAbility()).Data);
                // With abilities {0b100, 0}, asking with 0b101 returns a single element, 0b100.
                Assert.Equal(new[] { 0b100 }, CloudFixture.Run(api.InitAPI.GetCombinedAbility(0b101)).Data);
            }
            finally
            {
                f.Store.Abilities = new[] { 0, 0 };
            }
        }

        [Fact]
        public void ProvisionSettingsAndCallInfoExtras()
        {
            var api = f.NewApi(new Recorder());

            // The first call with true returns true and an identical second call returns false.
            Assert.True(api.setEnableIce(true));
            Assert.False(api.setEnableIce(true));
            // Host and port are joined as host:port into the forced media remote address.
            api.setMediaProxy("127.0.0.1", 9000);
            Assert.Equal("127.0.0.1:9000", api.mProvision.KEY_FORCE_MEDIA_REMOTE_ADDR);
            // One MaxBandwidth value sets both the up-link and down-link limits.
            api.setAppVideoParam(new AppVideoParam { MaxBandwidth = 2048 });
            Assert.Equal(2048, api.mProvision.KEY_DBA_UP_LINK_LIMIT);
            Assert.Equal(2048, api.mProvision.KEY_DBA_DOWN_LINK_LIMIT);

            // The mpvc value from the JSON in commonStr and the vcnumber become query parameters
            // of later URIs, as mpvc and conferenceNo.
            api.UpdateCallInfo(new CallStateChangedInfoManaged { commonStr = "{\"mpvc\":\"m1\"}", vcnumber = "9001" });
            Assert.Contains("&mpvc=m1&conferenceNo=9001", api.mUris.GetAgreeConfMgmtUnmuteQueryUri("d1", "mid").ToString());
        }

        [Fact]
        public void WebPageUrlTemplatesComeFromTheServerConfig()
        {
            var api = f.LoggedIn(new Recorder(), out _);
            // The URL templates come from the server config, so the test polls until the URI
            // builder holds it.
            CloudFixture.Until(() => api.mUris.mServerCofig != null);

            // The returned templates keep the {0} and {1} placeholders unfilled and start from the
            // cloud base URL.
            Assert.StartsWith(f.Cloud.BaseUrl + "/page/meetingControl?conferenceNo={0}&meetingId={1}&platform=pc&version=", api.mUris.getMeetingControlUrl());
            Assert.StartsWith(f.Cloud.BaseUrl + "/page/scheduledMeeting?meetingId={0}&version=", api.mUris.getScheduledMeetingUrl());
            Assert.StartsWith(f.Cloud.BaseUrl + "/page/meetingControlMembers?conferenceNo={0}&meetingId={1}&platform=pc&version=", api.mUris.getParticipantControlUrl());
        }

        [Fact]
        public void RefusedRequestComesBackAsFailureCode()
        {
            var rec = new Recorder();
            var api = f.NewApi(rec);

            // Without a login the server answers 401, so Code is E_401_NOT_AUTHENTICATED and the
            // 401 callback also fires.
            var rooms = CloudFixture.Run(api.AccountAPI.GetCloudMeetingList());
            Assert.Equal(RestAPIResults.E_401_NOT_AUTHENTICATED, rooms.Code);
            rec.Wait("onRestResponseWith401Error");
        }

        [Fact]
        public void UnreachableServerComesBackAsNoResponse()
        {
            // Binding to port 0 takes a free port from the OS, and stopping the listener leaves
            // that port closed, so connections to it fail.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var rec = new Recorder();
            // The API is built directly with its own server address so it can point at the closed
            // port instead of the fixture's cloud.
            var api = new RestAPI(rec, new Module.DataCenter.DatabaseMgr(null), Service.Types.WinDeviceType.PC_CLIENT, new WinXYSDK.WinXYSDK());
            api.setServerAddress(new DBAddressInfo { mServerAddress = "http://127.0.0.1:" + port });

            // Both callback jobs report NoResponse when the connection to the server cannot be
            // made.
            api.Login("nobody", "pass1234", null);
            Assert.Equal(RestAPIResults.NoResponse, rec.Wait("onRestLoginResult")[1]);
            api.EndMeeting("m", "u", "1");
            Assert.Equal(RestAPIResults.NoResponse, rec.Wait("onRestEndMeeting")[1]);
        }
    }
}
