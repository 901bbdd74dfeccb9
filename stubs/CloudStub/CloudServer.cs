// Stand-in for the meeting cloud's REST and access servers: the endpoints the library's jobs call
// (paths as RestUris builds them), each answered from the request and the in-memory CloudStore.
// The licence endpoints always refuse.
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace CloudStub
{
    public class CloudServer : IAsyncDisposable
    {
        // error codes of the error body {errorCode, userMessage, developerMessage}
        public const int E_WRONG_PASSWORD = 1000002;
        public const int E_NOT_FOUND = 1000004;
        public const int E_NEED_NORMAL_LOGIN = 1000005;
        public const int E_BAD_CODE = 1000006;
        public const int E_NOT_REGISTERED = 1000007;
        public const int E_ALREADY_REGISTERED = 1000008;
        public const int E_LICENCE_REFUSED = 1000403;
        public const int E_NOT_AUTHENTICATED = 40100;
        public const int E_REFRESH_TOKEN_OVERDUE = 40102;

        public WebApplication App { get; }
        public CloudStore Store { get; } = new CloudStore();
        public AccessServer Access { get; }

        /// <summary>
        /// The address the server listens on, e.g. http://127.0.0.1:5080 (known once started).
        /// </summary>
        public string BaseUrl => App.Services.GetRequiredService<IServer>().Features
            .Get<IServerAddressesFeature>().Addresses.First().TrimEnd('/');

        private CloudServer(WebApplication app)
        {
            App = app;
            Access = new AccessServer(Store);
            app.Use(async (c, next) =>
            {
                Store.Requests.Enqueue(c.Request.Method + " " + c.Request.Path);
                await next();
            });
            app.UseWebSockets();
            app.Map("/websocket/message", Access.Handle);
            MapRest(app);
        }

        public static CloudServer Create(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            return new CloudServer(builder.Build());
        }

        /// <summary>
        /// Builds and starts the stand-in on 127.0.0.1 (port 0: a free port), for tests.
        /// </summary>
        public static CloudServer Start(int port = 0)
        {
            var cloud = Create(new[] { "--urls", "http://127.0.0.1:" + port });
            cloud.App.StartAsync().GetAwaiter().GetResult();
            return cloud;
        }

        public async ValueTask DisposeAsync()
        {
            await App.StopAsync();
            await App.DisposeAsync();
        }

        #region helpers
        private static IResult Json(JsonNode node, int status = 200)
        {
            return Results.Content(node == null ? "null" : node.ToJsonString(), "application/json", Encoding.UTF8, status);
        }

        private static IResult Fail(int status, int code, string message)
        {
            return Json(new JsonObject { ["errorCode"] = code, ["userMessage"] = message, ["developerMessage"] = message }, status);
        }

        private static IResult Unauthorized() => Fail(401, E_NOT_AUTHENTICATED, "not authenticated");

        private static IResult NotFound(string what) => Fail(404, E_NOT_FOUND, what + " not found");

        private static async Task<JsonNode> Body(HttpContext c)
        {
            using var reader = new StreamReader(c.Request.Body, Encoding.UTF8);
            string text = await reader.ReadToEndAsync();
            try
            {
                return string.IsNullOrWhiteSpace(text) ? null : JsonNode.Parse(text);
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static string Str(JsonNode node, string key)
        {
            var v = node?[key];
            return v == null ? null : v.ToString();
        }

        private static string Q(HttpContext c, string key) => c.Request.Query[key].ToString();

        private Session Auth(HttpContext c) => Store.FindSession(Q(c, "securityKey"));

        private static string Host(HttpContext c) => c.Request.Host.Value;

        private JsonObject LoginJson(Session s)
        {
            Account a = s.Account;
            return new JsonObject
            {
                ["securityKey"] = s.SecurityKey,
                ["callUri"] = a.Id + "@soft",
                ["userProfile"] = new JsonObject { ["id"] = a.Id, ["displayName"] = a.DisplayName, ["cellPhone"] = a.Phone },
                ["userDevice"] = new JsonObject { ["id"] = a.DeviceId, ["enterpriseId"] = a.EnterpriseId, ["displayName"] = a.DisplayName },
                ["admin"] = false,
                ["enterpriseSecurityConfigTimeMillis"] = 0,
                ["token"] = TokenJson(s)
            };
        }

        private static JsonObject TokenJson(Session s)
        {
            return new JsonObject { ["access_token"] = s.AccessToken, ["refresh_token"] = s.RefreshToken, ["expires_in"] = s.ExpiresIn };
        }

        private IResult LoginReply(Account a) => Json(LoginJson(Store.Login(a)));

        private Account ExtUser(string extId, string extUserId, string displayName)
        {
            var a = Store.FindByExt(extId, extUserId);
            if (a == null)
            {
                a = Store.AddAccount("ext-" + extId + "-" + extUserId, null, string.IsNullOrEmpty(displayName) ? extUserId : displayName);
                a.ExtId = extId;
                a.ExtUserId = extUserId;
            }
            return a;
        }

        private JsonObject ServerConfig(HttpContext c)
        {
            string http = "http://" + Host(c);
            return new JsonObject
            {
                ["accessServer"] = "ws://" + Host(c),
                ["logServer"] = http,
                ["meetingControl"] = http + "/page/meetingControl",
                ["pcScheduledMeetingUrl"] = http + "/page/scheduledMeeting?meetingId=",
                ["pcEditScheduledMeetingUrl"] = http + "/page/editScheduledMeeting?meetingId=",
                ["pcMeetingDetailUrl"] = http + "/page/meetingDetail?meetingId=",
                ["meetingControlMemebersUrl"] = http + "/page/meetingControlMembers",
                ["shareCenterUrl"] = http + "/page/shareCenter",
                ["pcclientLiveEntryUrl"] = http + "/page/live/",
                ["pcJoinMeetingUrl"] = http + "/page/joinMeeting?meetingId=",
                ["pcInviteMeetingUrl"] = http + "/page/inviteMeeting?meetingId=",
                ["pcHostMeetingUrl"] = http + "/page/hostMeeting?meetingId=",
                ["pcCalendarUrl"] = http + "/page/calendar?date=",
                ["pcContactUrl"] = http + "/page/contact",
                ["commandClientCurrentUrl"] = http + "/page/dispatch/",
                ["webServerUrl"] = http + "/page/web"
            };
        }

        private JsonObject RouteOptions(Account a, string currentSitePathId)
        {
            var paths = new JsonArray();
            foreach (var type in new[] { "auto", "internet" })
            {
                paths.Add(new JsonObject { ["networkType"] = type, ["sitePathId"] = a.EnterpriseId + "-" + type, ["netToolServer"] = "nettool-" + type });
            }
            return new JsonObject
            {
                ["currentSitePathId"] = currentSitePathId,
                ["siteList"] = new JsonArray(new JsonObject { ["enterpriseId"] = a.EnterpriseId, ["displayName"] = a.DisplayName, ["pathList"] = paths })
            };
        }

        /// <summary>
        /// The v2 route-options reply: AES-ECB/PKCS7, key = UTF-8 of the MD5 hex of the device id,
        /// Base64 text.
        /// </summary>
        public static string AesEncrypt(string plain, string key)
        {
            using var aes = Aes.Create();
            aes.Key = Encoding.UTF8.GetBytes(key);
            return Convert.ToBase64String(aes.EncryptEcb(Encoding.UTF8.GetBytes(plain), PaddingMode.PKCS7));
        }

        public static string Md5Hex(string s)
        {
            return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(s))).ToLowerInvariant();
        }
        #endregion

        private void MapRest(WebApplication app)
        {
            // ---- abilities, zone, public key, login type
            app.MapPost("/api/rest/clientConfg/external/unsafe/ability/v1", () => Json(new JsonArray(Store.Abilities.Select(a => (JsonNode)a).ToArray())));
            app.MapPost("/api/rest/clientConfg/external/ability/combined/v1", async Task<IResult> (HttpContext c) =>
            {
                var body = await Body(c);
                var local = body?["localAbility"] as JsonArray;
                if (local == null) return Fail(400, E_NOT_FOUND, "localAbility missing");
                return Json(new JsonArray(local.Select((v, i) => (JsonNode)((int)v & (i < Store.Abilities.Length ? Store.Abilities[i] : 0))).ToArray()));
            });
            app.MapGet("/currentDomain/user", (HttpContext c) =>
            {
                string domain;
                if (!Store.ZoneDomains.TryGetValue(Q(c, "account"), out domain))
                    domain = "http://" + Host(c);
                return Json(new JsonObject { ["domain"] = domain });
            });
            app.MapGet("/api/rest/iauth/v1/en/publicKey", () => Json(new JsonObject { ["pubKey"] = Store.PublicKey }));
            app.MapPost("/api/rest/iauth/v1/en/ack/login/type", async Task<IResult> (HttpContext c) =>
            {
                var body = await Body(c);
                Account a;
                bool encrypt = !Store.Accounts.TryGetValue(Str(body, "account") ?? "", out a) || a.EncryptLogin;
                return Json(new JsonObject { ["encryptLogin"] = encrypt });
            });

            // ---- account logins
            app.MapPut("/api/rest/iauth/v5/en/login", async Task<IResult> (HttpContext c) => PasswordLogin(await Body(c), false));
            app.MapPut("/api/rest/iauth/v5/en/encrypt/login", async Task<IResult> (HttpContext c) => PasswordLogin(await Body(c), true));
            app.MapPut("/api/rest/v3/en/anonymous/login", async Task<IResult> (HttpContext c) =>
            {
                var body = await Body(c);
                var a = Store.AddAccount("anonymous-" + Store.NextId(), null, Str(body, "deviceDisplayName") ?? "");
                a.Anonymous = true;
                return LoginReply(a);
            });
            app.MapPut("/api/rest/v3/en/{uid}/logout", (HttpContext c, long uid) => Logout(c, uid));
            app.MapPut("/api/rest/v3/en/sdk/{uid}/logout", (HttpContext c, long uid) => Logout(c, uid));
            app.MapPost("/admin/login/refresh_token", async Task<IResult> (HttpContext c) =>
            {
                var s = Store.Refresh(Str(await Body(c), "refresh_token"));
                return s == null ? Fail(401, E_REFRESH_TOKEN_OVERDUE, "refresh token overdue") : Json(new JsonObject { ["data"] = TokenJson(s) });
            });

            // ---- verification code, phone logins, register
            app.MapPost("/api/rest/v3/en/verificationCode", async Task<IResult> (HttpContext c) =>
            {
                string phone = Str(await Body(c), "phone");
                bool registered = Store.Accounts.Values.Any(a => a.Phone == phone);
                if (string.IsNullOrEmpty(phone)) return Fail(400, E_NOT_FOUND, "phone missing");
                if (Q(c, "action") == "resetpwd" && !registered) return Fail(400, E_NOT_REGISTERED, "not registered");
                Store.IssueCode(phone);
                return Results.Ok();
            });
            app.MapPut("/api/rest/v3/en/iauth/phone/login", async Task<IResult> (HttpContext c) => PhoneLogin(await Body(c), false));
            app.MapPut("/api/rest/v3/en/iauth/oauth/phone", async Task<IResult> (HttpContext c) => PhoneLogin(await Body(c), true));
            app.MapPost("/api/rest/v3/en/iauth/registerAndLogin", async Task<IResult> (HttpContext c) =>
            {
                var body = await Body(c);
                string phone = Str(body, "loginIdentifier");
                int code;
                int.TryParse(Str(body, "verificationCode"), out code);
                if (Store.Accounts.Values.Any(x => x.Phone == phone)) return Fail(400, E_ALREADY_REGISTERED, "already registered");
                if (!Store.TakeCode(phone, code)) return Fail(400, E_BAD_CODE, "wrong verification code");
                var a = Store.AddAccount(phone, Str(body, "password"), Str(body["user"], "displayName") ?? phone);
                a.Phone = phone;
                return LoginReply(a);
            });

            // ---- SDK logins
            app.MapPut("/api/rest/v3/en/sdk/autoRegisterAndLogin", (HttpContext c) =>
            {
                string extId = Q(c, "extId"), extUserId = Q(c, "externalUserId");
                if (!Store.SdkApps.ContainsKey(extId)) return NotFound("extId");
                if (string.IsNullOrEmpty(extUserId)) return Fail(400, E_NOT_FOUND, "externalUserId missing");
                return LoginReply(ExtUser(extId, extUserId, Q(c, "displayName")));
            });
            app.MapPost("/api/rest/sdkserver/external/client/sdk/login/v1", async Task<IResult> (HttpContext c) =>
            {
                var body = await Body(c);
                string extId = Q(c, "extId"), extUserId = Q(c, "externalUserId"), authCode = Str(body, "authCode");
                string appCode;
                if (!Store.SdkApps.TryGetValue(extId, out appCode)) return NotFound("extId");
                if (!string.IsNullOrEmpty(Str(body, "account")))
                {
                    Account a;
                    string pwd = Store.Decrypt(Str(body, "password") ?? "");
                    if (!Store.Accounts.TryGetValue(Str(body, "account"), out a) || a.Password == null || a.Password != pwd)
                        return Fail(400, E_WRONG_PASSWORD, "wrong account or password");
                    return LoginReply(a);
                }
                if (!string.IsNullOrEmpty(extUserId))
                {
                    if (authCode != appCode) return Fail(401, E_NOT_AUTHENTICATED, "wrong auth code");
                    return LoginReply(ExtUser(extId, extUserId, Str(body, "displayName")));
                }
                string[] owner;
                if (authCode == null || !Store.ExtTokens.TryGetValue(authCode, out owner) || owner[0] != extId)
                    return Fail(401, E_NOT_AUTHENTICATED, "unknown token");
                return LoginReply(ExtUser(extId, owner[1], null));
            });
            app.MapGet("/api/rest/v3/en/sdk/user", (HttpContext c) =>
            {
                string extId = Q(c, "extId"), extUserId = Q(c, "externalUserId"), name = Q(c, "displayName");
                if (!Store.SdkApps.ContainsKey(extId)) return NotFound("extId");
                var a = ExtUser(extId, string.IsNullOrEmpty(extUserId) ? name : extUserId, name);
                return Json(new JsonObject { ["userId"] = a.Id, ["callNumber"] = a.DeviceId.ToString() });
            });
            app.MapPost("/api/rest/v3/en/sdk/conference", async Task<IResult> (HttpContext c) =>
            {
                var body = await Body(c);
                if (!Store.SdkApps.ContainsKey(Q(c, "extId"))) return NotFound("extId");
                var m = Store.AddMeeting((Store.NextId() + 9000000).ToString());
                return Json(new JsonObject { ["meetingId"] = (string)m["meetingId"], ["meetingNumber"] = (string)m["conferenceNo"], ["displayName"] = Str(body, "displayName") });
            });
            // The licence check stays in force: licence login and activation are always refused.
            app.MapPut("/api/rest/v3/en/sdk/license/login", () => Refuse());
            app.MapPost("/api/rest/v3/en/sdk/license/activation", () => Refuse());

            // ---- post-login follow-ups
            app.MapGet("/api/rest/iauth/v5/en/user/base/info", (HttpContext c) =>
            {
                var s = Auth(c);
                return s == null ? Unauthorized() : Json(new JsonObject { ["virtualCellPhone"] = s.Account.VirtualCellPhone, ["displayName"] = s.Account.DisplayName });
            });
            app.MapGet("/api/rest/v3/contact/loadUserInfo", (HttpContext c) =>
            {
                var s = Auth(c);
                return s == null ? Unauthorized() : Json(new JsonObject { ["data"] = new JsonObject { ["displayName"] = s.Account.DisplayName, ["callNumber"] = s.Account.DeviceId.ToString() } });
            });
            app.MapGet("/api/rest/css/v1/client/configs", (HttpContext c) =>
            {
                var s = Auth(c);
                if (s == null) return Unauthorized();
                return Json(new JsonObject { ["userId"] = s.Account.Id.ToString(), ["configType"] = Q(c, "configType"), ["serverTimeMillis"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() });
            });
            app.MapGet("/api/rest/v3/en/getServerConfig", (HttpContext c) => Auth(c) == null ? Unauthorized() : Json(ServerConfig(c)));
            app.MapGet("/api/rest/v3/en/device/{deviceId}/configs", (HttpContext c, long deviceId) =>
            {
                var s = Auth(c);
                if (s == null) return Unauthorized();
                return s.Account.DeviceId != deviceId ? NotFound("device") : Json(new JsonObject { ["deviceId"] = deviceId, ["displayName"] = s.Account.DisplayName });
            });
            app.MapGet("/api/rest/v3/en/user/{uid}/nemos", (HttpContext c, long uid) =>
            {
                var s = Auth(c);
                if (s == null) return Unauthorized();
                return s.Account.Id != uid ? NotFound("user") : Json(new JsonArray(new JsonObject { ["id"] = s.Account.DeviceId, ["displayName"] = s.Account.DisplayName }));
            });
            app.MapGet("/api/rest/v6/contact/client/contact", (HttpContext c) =>
                Auth(c) == null ? Unauthorized() : Json(new JsonObject { ["version"] = Store.Accounts.Count, ["enterpriseId"] = Q(c, "enterpriseId") }));
            app.MapGet("/api/rest/external/v1/en/exbuffet/device/enterpriseInfo", (HttpContext c) =>
            {
                var s = Auth(c);
                return s == null ? Unauthorized() : Json(new JsonObject { ["enterpriseId"] = s.Account.EnterpriseId });
            });
            app.MapGet("/api/rest/uaa/external/sysinfo", () => Json(new JsonObject { ["serverTime"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() }));
            app.MapGet("/api/rest/clientConfg/v3/getDefaultServerConfig", (HttpContext c) =>
            {
                JsonObject config;
                if (!Store.ServerConfigs.TryGetValue(Q(c, "configName"), out config)) return NotFound("server config");
                var reply = ServerConfig(c);
                foreach (var kv in config) reply[kv.Key] = kv.Value?.DeepClone();
                return Json(reply);
            });

            // ---- cloud meeting rooms
            app.MapGet("/api/rest/v3/en/user/{uid}/cloudMeetingRooms", (HttpContext c, long uid) => ListRooms(c, uid));
            app.MapGet("/api/rest/cloudmeetingroom/external/sec/byUserId/v1", (HttpContext c) =>
            {
                long uid;
                return long.TryParse(Q(c, "userId"), out uid) ? ListRooms(c, uid) : NotFound("userId");
            });
            app.MapPut("/api/rest/v3/en/cloudMeetingRooms/{id}", async (HttpContext c, string id) =>
            {
                var s = Auth(c);
                if (s == null) return Unauthorized();
                JsonObject room;
                if (!Store.Rooms.TryGetValue(id, out room) || (long)room["userId"] != s.Account.Id) return NotFound("room");
                if (!(await Body(c) is JsonObject body)) return Fail(400, E_NOT_FOUND, "room missing");
                lock (room)
                {
                    foreach (var kv in body.ToList())
                    {
                        if (kv.Key != "id" && kv.Key != "userId" && kv.Value != null)
                            room[kv.Key] = kv.Value.DeepClone();
                    }
                }
                return Results.Ok();
            });
            app.MapPost("/api/rest/v1/charge/conference/config/{number}", async (HttpContext c, string number) =>
            {
                var s = Auth(c);
                if (s == null) return Unauthorized();
                if (!Store.RoomsOf(s.Account.Id).Any(r => (string)r["number"] == number)) return NotFound("meeting number");
                var config = await Body(c) ?? new JsonObject();
                Store.ConferenceConfigs[number] = config;
                return Json(config.DeepClone());
            });
            app.MapGet("/api/rest/v1/charge/ent-to-user/{number}/resource/session", (string number) =>
            {
                var room = Store.Rooms.Values.FirstOrDefault(r => (string)r["number"] == number);
                if (room == null) return NotFound("meeting number");
                return Json(new JsonObject
                {
                    ["CloudMeetingData"] = new JsonObject { ["number"] = number, ["jdUrl"] = "", ["attribute"] = (string)room["displayName"] }
                });
            });

            // ---- password
            app.MapPut("/api/rest/iauth/v1/en/encrypt/rePassword", async Task<IResult> (HttpContext c) =>
            {
                var body = await Body(c);
                string name = Str(body, "account") ?? "";
                var a = Store.Accounts.Values.FirstOrDefault(x => x.Name == name || (x.Phone != "" && x.Phone == name));
                if (a == null) return NotFound("account");
                bool encrypted = !string.IsNullOrEmpty(Str(body, "pubKey"));
                string oldPwd = encrypted ? Store.Decrypt(Str(body, "password") ?? "") : Str(body, "password");
                string newPwd = encrypted ? Store.Decrypt(Str(body, "newPassword") ?? "") : Str(body, "newPassword");
                int code;
                bool byCode = int.TryParse(Str(body, "verificationCode"), out code) && Store.TakeCode(a.Phone, code);
                if (!byCode && (a.Password == null || a.Password != oldPwd)) return Fail(400, E_WRONG_PASSWORD, "wrong password");
                if (string.IsNullOrEmpty(newPwd)) return Fail(400, E_WRONG_PASSWORD, "new password missing");
                a.Password = newPwd;
                return Results.Ok();
            });
            app.MapGet("/api/rest/v3/en/iauth/account/enterprise/config", (HttpContext c) =>
            {
                Account a;
                bool enhance = Store.Accounts.TryGetValue(Q(c, "account"), out a) && a.EnhancePassword;
                return Json(new JsonObject { ["enhancePassword"] = enhance });
            });

            // ---- meeting
            app.MapPost("/api/rest/v2/endMeeting", (HttpContext c) =>
            {
                if (Auth(c) == null) return Unauthorized();
                JsonObject m;
                if (!Store.Meetings.TryGetValue(Q(c, "conferenceNo"), out m) || (string)m["meetingId"] != Q(c, "meetingId") || !(bool)m["active"])
                    return NotFound("meeting");
                m["active"] = false;
                return Json(new JsonObject { ["meetingId"] = (string)m["meetingId"], ["conferenceNo"] = (string)m["conferenceNo"] });
            });
            app.MapGet("/api/rest/v3/en/meetingrooms/{shareCode}/callUrlInfo", (HttpContext c, string shareCode) =>
            {
                var room = Store.Rooms.Values.FirstOrDefault(r => (string)r["number"] == shareCode);
                if (room == null) return NotFound("share code");
                return Json(new JsonObject { ["callUrl"] = shareCode + "@cloud", ["displayName"] = (string)room["displayName"] });
            });
            app.MapPost("/api/rest/v3/device/states", async Task<IResult> (HttpContext c) =>
            {
                if (Auth(c) == null) return Unauthorized();
                string state = (await Body(c))?.ToJsonString();
                lock (Store)
                {
                    if (Store.DeviceStateFailures > 0)
                    {
                        Store.DeviceStateFailures--;
                        return Fail(503, E_NOT_FOUND, "busy");
                    }
                }
                Store.DeviceStates.Enqueue(state);
                return Results.Ok();
            });

            // ---- network, route, config
            app.MapGet("/api/rest/v3/en/auto/netToolServer", (HttpContext c) =>
            {
                var s = Auth(c);
                if (s == null) return Unauthorized();
                return Json(new JsonObject { ["sitePathId"] = s.Account.EnterpriseId + "-auto", ["netToolServer"] = Host(c) });
            });
            app.MapGet("/api/rest/v3/en/netToolServer", (HttpContext c) =>
                Auth(c) == null ? Unauthorized() : Json(new JsonObject { ["netToolServer"] = Host(c) }));
            app.MapGet("/api/rest/v3/en/userDeviceSitePathConfig", (HttpContext c) =>
            {
                var s = Auth(c);
                return s == null ? Unauthorized() : Json(RouteOptions(s.Account, s.Account.EnterpriseId + "-auto"));
            });
            app.MapGet("/api/rest/bm/external/device/sitepath/config/v2", (HttpContext c) =>
            {
                var s = Auth(c);
                if (s == null) return Unauthorized();
                string devId = Q(c, "deviceId");
                string plain = RouteOptions(s.Account, s.Account.EnterpriseId + "-internet").ToJsonString();
                return Results.Text(AesEncrypt(plain, Md5Hex(devId)), "text/plain", Encoding.UTF8);
            });
            app.MapGet("/api/rest/v3/en/clientcustomization", (HttpContext c) =>
            {
                string key = Q(c, "customizedkey"), name;
                if (!string.IsNullOrEmpty(key) && !Store.CustomKeys.TryGetValue(key, out name)) return NotFound("customizedkey");
                Store.CustomKeys.TryGetValue(key, out name);
                return Json(new JsonObject { ["appName"] = name ?? "" });
            });
            app.MapGet("/api/rest/v1/thirdAuth/authorizationUrl", (HttpContext c) =>
                Results.Text("http://" + Host(c) + "/api/rest/v1/thirdAuth/ldap/login", "text/plain", Encoding.UTF8));
        }

        private IResult PasswordLogin(JsonNode body, bool encrypted)
        {
            Account a;
            if (!Store.Accounts.TryGetValue(Str(body, "account") ?? "", out a) || a.Password == null)
                return Fail(400, E_WRONG_PASSWORD, "wrong account or password");
            string pwd = Str(body, "password");
            if (encrypted)
            {
                // An account whose password is kept in the old form can only be checked by a plain login.
                if (a.LegacyPassword) return Fail(400, E_NEED_NORMAL_LOGIN, "need normal login again");
                pwd = Store.Decrypt(pwd ?? "");
            }
            if (a.Password != pwd)
                return Fail(400, E_WRONG_PASSWORD, "wrong account or password");
            return LoginReply(a);
        }

        private IResult PhoneLogin(JsonNode body, bool registerNew)
        {
            string phone = Str(body, "account");
            int code;
            int.TryParse(Str(body, "verificationCode"), out code);
            var a = Store.Accounts.Values.FirstOrDefault(x => x.Phone != "" && x.Phone == phone);
            int stored;
            if (phone == null || !Store.VerificationCodes.TryGetValue(phone, out stored) || stored != code)
                return Fail(400, E_BAD_CODE, "wrong verification code");
            // The code stays valid for the register-and-login that follows a refusal.
            if (a == null && !registerNew)
                return Fail(400, E_NOT_REGISTERED, "not registered");
            Store.TakeCode(phone, code);
            if (a == null)
            {
                a = Store.AddAccount(phone, null, Str(body, "deviceDisplayName") ?? phone);
                a.Phone = phone;
            }
            return LoginReply(a);
        }

        private IResult Logout(HttpContext c, long uid)
        {
            var s = Auth(c);
            if (s == null || s.Account.Id != uid) return Unauthorized();
            Store.Logout(s);
            return Results.Ok();
        }

        private static IResult Refuse()
        {
            return Fail(403, E_LICENCE_REFUSED, "licence refused");
        }

        private IResult ListRooms(HttpContext c, long uid)
        {
            var s = Auth(c);
            if (s == null) return Unauthorized();
            if (s.Account.Id != uid) return NotFound("user");
            return Json(new JsonArray(Store.RoomsOf(uid).Select(r => r.DeepClone()).ToArray()));
        }
    }
}
