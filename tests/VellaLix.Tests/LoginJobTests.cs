/*
 * Drives RestAPI's login paths against the shared CloudServer. Each test builds its own Recorder
 * and RestAPI through the fixture and starts a login, registration or refresh call. It then waits
 * for the resulting callbacks and checks what the server stored: requests, sessions, accounts or
 * tokens. Recorder waits consume calls by name, so a test that expects a second callback of a name
 * first takes out the one the login produced. Static library state such as HttpRequest.TOKEN and
 * HttpRequest.api_gateway is read directly, and the one test that changes the store's Abilities
 * resets them in finally.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CloudStub;
using VellaLix.Module.RestAPI;
using VellaLix.Service.Types;
using VellaLix.Utils.http;
using Xunit;

namespace VellaLix.Tests
{
    /// <summary>
    /// The login jobs of RestAPI against the stand-in cloud.
    /// </summary>
    [Collection("cloud")]
    public class LoginJobTests
    {
        private readonly CloudFixture f;

        public LoginJobTests(CloudFixture fixture)
        {
            f = fixture;
        }

        [Fact]
        public void RestUrisBuildLoginAndCloudRoomUrlsOnTheServerAddress()
        {
            // RestUris is used on its own, with no server. Only URL prefixes are compared, so tid
            // values and other trailing parameters are not checked.
            var uris = new RestUris(WinDeviceType.PC_CLIENT);
            uris.SetServerAddress(new DBAddressInfo { mServerAddress = "http://127.0.0.1:5080" });
            // These two values show up in the cloudMeetingRooms URL: userid 42 as /user/42/ and
            // mSecureKey as securityKey=sk.
            uris.mSecureKey = "sk";
            uris.userid = 42;

            // getLogin(true) gives the encrypt login path and getLogin(false) the plain one, both
            // under /api/rest/iauth/v5/en.
            Assert.StartsWith("http://127.0.0.1:5080/api/rest/iauth/v5/en/encrypt/login?customizedkey=&tid=windows_client_", uris.getLogin(true).ToString());
            Assert.StartsWith("http://127.0.0.1:5080/api/rest/iauth/v5/en/login?", uris.getLogin(false).ToString());
            Assert.StartsWith("http://127.0.0.1:5080/api/rest/v3/en/user/42/cloudMeetingRooms?securityKey=sk&deviceType=5&all=true&tid=",
                uris.getCloudMettingRoomsList().ToString());
            Assert.StartsWith("http://127.0.0.1:5080/api/rest/v3/contact/getAllLimitByEnterpriseId?enterpriseId=e1&",
                uris.getMemberByParamUrl("sk", "e1", "ann", 20).ToString());
            Assert.StartsWith("http://127.0.0.1:5080/api/rest/v1/en/vote/sign/faceScanEnd?", uris.getSlienceSignFinishUrl("c1", "d1").ToString());
        }

        [Fact]
        public void SetServerAddressProbesAbilities()
        {
            // Non-zero abilities are served for this test only; the finally block restores zeros
            // so that RestAPI objects built later probe to nothing.
            f.Store.Abilities = new[] { (1 << 30) | (1 << 2), 1 << 3 };
            try
            {
                var api = f.NewApi(new Recorder());
                // The probe completes after setServerAddress has returned, so the flag is polled
                // rather than read once.
                CloudFixture.Until(() => api.isHvv240329);
                // Gateway and secure api stay off without a client id.
                Assert.False(HttpRequest.api_gateway);
                Assert.False(api.isUseSecApi);
            }
            finally
            {
                f.Store.Abilities = new[] { 0, 0 };
            }
        }

        [Fact]
        public void AccountLoginRunsFollowUpsAndStartsTokenRefresh()
        {
            var rec = new Recorder();
            var account = f.NewAccount();
            account.VirtualCellPhone = true;
            account.TokenExpiresIn = 61; // refresh one second later
            var api = f.NewApi(rec);
            api.Login(account.Name, account.Password, null);

            // These waits can come in any order, because the recorder keeps every callback until a
            // Wait for its name takes it.
            var profile = rec.Wait("onRestUserProfileChanged");
            Assert.Equal(account.Id, ((UserProfile)profile[0]).id);
            var result = rec.Wait("onRestLoginResult");
            Assert.Equal(RestAPIResults.NoError, result[1]);
            var login = (LoginResponse)result[0];
            Assert.Equal(account.Name, login.indentity);
            // This first onRefreshTokenResult belongs to the login; the timed refresh is the next
            // one, waited for below.
            Assert.Equal(RestAPIResults.NoError, rec.Wait("onRefreshTokenResult")[1]);
            Assert.True((bool)rec.Wait("onRestBaseInfo")[0]);
            // The call number comes back as the account's DeviceId in decimal text.
            Assert.Equal(account.DeviceId.ToString(), ((MakeCallBaseInfo)rec.Wait("onRestMakeCallBaseInfo")[0]).callNumber);
            Assert.Equal(account.Name, ((MultiConfig)rec.Wait("onRestMultiConfig")[0]).userId);

            // the timer refreshes the token with the stand-in
            var refreshed = rec.Wait("onRefreshTokenResult");
            // Tokens issued for this account from here on carry 7200 seconds instead of 61.
            account.TokenExpiresIn = 7200;
            Assert.Equal(RestAPIResults.NoError, refreshed[1]);
            // The refreshed token must differ from the one the login returned.
            Assert.NotEqual(login.token.refresh_token, ((Token)refreshed[0]).refresh_token);

            string[] followUps = { "/api/rest/iauth/v1/en/publicKey", "/api/rest/iauth/v1/en/ack/login/type", "/api/rest/iauth/v5/en/encrypt/login",
                "/api/rest/v3/en/getServerConfig", "/api/rest/v3/en/device/" + account.DeviceId + "/configs", "/api/rest/v3/en/user/" + account.Id + "/nemos",
                "/api/rest/v3/en/user/" + account.Id + "/cloudMeetingRooms", "/api/rest/v6/contact/client/contact",
                "/api/rest/external/v1/en/exbuffet/device/enterpriseInfo", "/api/rest/v3/en/clientcustomization" };
            // Each follow-up path must be the ending of some recorded request; their order is not
            // checked, and the list is polled because some may still be in flight when the
            // callbacks arrive.
            CloudFixture.Until(() => followUps.All(p => f.Store.Requests.Any(r => r.EndsWith(p))));
            CloudFixture.Until(() => api.mUris.mServerCofig != null);
            Assert.Equal("ws://" + f.Cloud.BaseUrl.Substring("http://".Length), api.mUris.mServerCofig.accessServer);
        }

        [Fact]
        public void LogoutStopsTheTokenRefresh()
        {
            var rec = new Recorder();
            var account = f.NewAccount();
            account.TokenExpiresIn = 63; // the timer would refresh three seconds after login
            var api = f.NewApi(rec);
            api.Login(account.Name, account.Password, null);
            // Taking the login's own refresh result first leaves none queued, so the Has check
            // below can only see a refresh made by the timer.
            rec.Wait("onRefreshTokenResult");

            api.anonymousLogout();
            // Four seconds is one second past the point, three seconds after login, at which the
            // timer would have fired.
            Thread.Sleep(4000);
            Assert.False(rec.Has("onRefreshTokenResult"));
        }

        [Fact]
        public void WrongPasswordComesBackAsFailure()
        {
            var rec = new Recorder();
            var account = f.NewAccount();
            f.NewApi(rec).Login(account.Name, "wrong", null);

            var result = rec.Wait("onRestLoginResult");
            // A refused password is reported as ServerError, with the server's error code carried
            // in the ErrorResponse at index 0.
            Assert.Equal(RestAPIResults.ServerError, result[1]);
            Assert.Equal(CloudServer.E_WRONG_PASSWORD, ((ErrorResponse)result[0]).errorCode);
        }

        [Fact]
        public void EncryptedLoginRefusedIsRetriedPlain()
        {
            var rec = new Recorder();
            var account = f.NewAccount();
            // With LegacyPassword the server refuses the encrypted login; a successful result
            // together with a request to the plain v5 login path shows that the retry took place.
            account.LegacyPassword = true;
            f.NewApi(rec).Login(account.Name, account.Password, null);

            Assert.Equal(RestAPIResults.NoError, rec.Wait("onRestLoginResult")[1]);
            Assert.Contains(f.Store.Requests, r => r.EndsWith("/api/rest/iauth/v5/en/login"));
        }

        [Fact]
        public void SdkLoginAndLogout()
        {
            var rec = new Recorder();
            var account = f.NewAccount();
            var api = f.NewApi(rec);
            api.sdkLogin("app", account.Name, account.Password);
            var login = (LoginResponse)rec.Wait("onRestLoginResult")[0];
            // The session is looked up by the securityKey of the response; sdkLogout must then
            // make the server drop it.
            Assert.NotNull(f.Store.FindSession(login.securityKey));

            api.sdkLogout();
            CloudFixture.Until(() => f.Store.FindSession(login.securityKey) == null);
        }

        [Fact]
        public void AnonymousLogin()
        {
            var rec = new Recorder();
            var account = f.NewAccount();
            var api = f.NewApi(rec);
            api.Login(account.Name, account.Password, null);
            rec.Wait("onRestLoginResult");
            api.anonymousLogin("Guest");

            var result = rec.Wait("onRestLoginResult");
            Assert.Equal(RestAPIResults.NoError, result[1]);
            Assert.Equal("Guest", ((LoginResponse)result[0]).userProfile.displayName);
            // the earlier login's account is not sent with the anonymous one
            Assert.Equal("", ((LoginResponse)result[0]).indentity);
        }

        [Fact]
        public void SmsCodeThenVerificationCodeLogin()
        {
            var rec = new Recorder();
            var account = f.NewAccount();
            var api = f.NewApi(rec);
            // Run blocks for the observable's result; the code the server generated is then read
            // from its VerificationCodes by phone.
            Assert.True(CloudFixture.Run(api.InitAPI.GetVerificationCode(account.Phone, false)).IsNoError());
            int code = f.Store.VerificationCodes[account.Phone];

            api.restVerifyCodeLogin(account.Phone, code.ToString(), "");
            var result = rec.Wait("onRestLoginResult");
            Assert.Equal(RestAPIResults.NoError, result[1]);
            Assert.Equal(account.Id, ((LoginResponse)result[0]).userProfile.id);
        }

        [Fact]
        public void UnregisteredPhoneRegistersAndLogsIn()
        {
            var rec = new Recorder();
            var api = f.NewApi(rec);
            string phone = "13911112222";
            // The phone has no account, so the verify-code login that follows fails with
            // ServerError.
            Assert.True(CloudFixture.Run(api.InitAPI.GetVerificationCode(phone, true)).IsNoError());
            api.restVerifyCodeLogin(phone, f.Store.VerificationCodes[phone].ToString(), "");
            Assert.Equal(RestAPIResults.ServerError, rec.Wait("onRestLoginResult")[1]);

            // No phone is passed here, yet the new account is stored under that phone with the
            // given password, so the api keeps the phone from the failed login.
            api.RestRegisterAndLoginSetInfo("New User", "pass5678", "Anonymous");
            var result = rec.Wait("onRestLoginResult");
            Assert.Equal(RestAPIResults.NoError, result[1]);
            Assert.Equal("pass5678", f.Store.Accounts[phone].Password);
        }

        [Fact]
        public void SdkAuthLogins()
        {
            var rec = new Recorder();
            var account = f.NewAccount();
            // SdkApps maps an app id to its secret; ExtTokens maps an external token to its app id
            // and external user id.
            f.Store.SdkApps["auth-app"] = "secret";
            f.Store.ExtTokens["ext-token"] = new[] { "auth-app", "ext-7" };
            var api = f.NewApi(rec);

            api.sdkAuthLoginWithExtUserId("auth-app", "Ext Six", "ext-6", "secret");
            var first = rec.Wait("onRestLoginResult");
            Assert.Equal(RestAPIResults.NoError, first[1]);
            Assert.Equal("Ext Six", ((LoginResponse)first[0]).userProfile.displayName);
            // This SDK auth login also yields a Token in onRefreshTokenResult.
            Assert.IsType<Token>(rec.Wait("onRefreshTokenResult")[0]);

            api.sdkAuthLoginWithExtToken("auth-app", "ext-token");
            var byToken = (LoginResponse)rec.Wait("onRestLoginResult")[0];
            // The token login lands on the account the server holds for ext-7 under auth-app.
            Assert.Equal(f.Store.FindByExt("auth-app", "ext-7").Id, byToken.userProfile.id);

            api.sdkAuthLoginWithXYAccount("auth-app", account.Name, account.Password, "");
            Assert.Equal(account.Id, ((LoginResponse)rec.Wait("onRestLoginResult")[0]).userProfile.id);

            // The same call with a wrong secret fails with E_401_NOT_AUTHENTICATED.
            api.sdkAuthLoginWithExtUserId("auth-app", "Ext Six", "ext-6", "wrong");
            Assert.Equal(RestAPIResults.E_401_NOT_AUTHENTICATED, rec.Wait("onRestLoginResult")[1]);
        }

        [Fact]
        public void SdkAutoRegister()
        {
            var rec = new Recorder();
            f.Store.SdkApps["auto-app"] = "secret";
            f.NewApi(rec).sdkAutoRegisterAndLogin("auto-app", "Auto", "auto-1");

            var result = rec.Wait("onRestLoginResult");
            Assert.Equal(RestAPIResults.NoError, result[1]);
            // The server created an account for external user id auto-1 under auto-app, and the
            // login returns that account.
            Assert.Equal(f.Store.FindByExt("auto-app", "auto-1").Id, ((LoginResponse)result[0]).userProfile.id);
        }

        [Fact]
        public void RefreshTokenReplacesTheToken()
        {
            var rec = new Recorder();
            var api = f.LoggedIn(rec, out _);
            // HttpRequest.TOKEN is static, so the refresh token in use after LoggedIn is read from
            // there.
            string old = HttpRequest.TOKEN.refresh_token;
            // The login's own refresh result is consumed first, so the next Wait returns the one
            // caused by refreshToken.
            rec.Wait("onRefreshTokenResult");

            api.refreshToken();
            var result = rec.Wait("onRefreshTokenResult");
            Assert.Equal(RestAPIResults.NoError, result[1]);
            Assert.NotEqual(old, HttpRequest.TOKEN.refresh_token);
            // The server must also have dropped the old refresh token.
            Assert.False(f.Store.RefreshTokens.ContainsKey(old));
        }

        [Fact]
        public void ZoneDomainLookup()
        {
            var rec = new Recorder();
            // The zone lookup goes to the business host that the fixture pointed at the server,
            // which answers from ZoneDomains.
            f.Store.ZoneDomains["zoned"] = "http://127.0.0.1:1";
            var api = f.NewApi(rec);

            var result = CloudFixture.Run(api.GetZoneDomainObs(api.CreateZoneDomainParam(WinDeviceType.PC_CLIENT, "zoned")));
            Assert.Equal("http://127.0.0.1:1", result.Data);
            Assert.Equal("http://127.0.0.1:1", rec.Wait("onRestGetZoneDomain")[0]);
            // A successful lookup also moves the api's server URI onto the returned domain.
            Assert.StartsWith("http://127.0.0.1:1/", api.mUris.GetServerUri().ToString());
        }
    }
}
