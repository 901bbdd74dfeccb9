// Stand-in for the meeting cloud's REST and access servers: the in-memory store its answers are
// computed from (accounts, sessions and tokens, the login key pair, rooms, meetings, codes).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

namespace CloudStub
{
    public class Account
    {
        public long Id;
        public string Name;
        public string Password;
        public string DisplayName;
        public long DeviceId;
        public string EnterpriseId = "";
        public string Phone = "";
        public bool EncryptLogin = true;      // login type answered for this account
        public bool LegacyPassword;           // kept in the old form: only a plain login can check it
        public long TokenExpiresIn = 7200;
        public bool EnhancePassword;          // enterprise rule: enhanced passwords
        public bool VirtualCellPhone;
        public string ExtId = "";             // SDK accounts: the app and its user id
        public string ExtUserId = "";
        public bool Anonymous;
    }

    public class Session
    {
        public string SecurityKey;
        public string AccessToken;
        public string RefreshToken;
        public long ExpiresIn;
        public Account Account;
    }

    public class ReceivedFrame
    {
        public long UserId;
        public byte[] Data;
        public int Component => Data.Length > 0 ? Data[0] : -1;
        public string Body => Data.Length > 2 ? Encoding.UTF8.GetString(Data, 2, Data.Length - 2) : "";
    }

    public class CloudStore
    {
        public const string DemoAccount = "demo";
        public const string DemoPassword = "demo1234";
        public const string DemoSdkApp = "demo-app";
        public const string DemoAuthCode = "demo-auth";
        public const string DemoExtToken = "demo-ext-token";
        public const string DemoMeetingId = "demo-meeting";
        public const string DemoCustomerKey = "demo-key";

        private long mNextId = 1000;
        private readonly RSA mRsa = RSA.Create(2048);

        public readonly ConcurrentDictionary<string, Account> Accounts = new ConcurrentDictionary<string, Account>();
        public readonly ConcurrentDictionary<string, Session> Sessions = new ConcurrentDictionary<string, Session>();
        public readonly ConcurrentDictionary<string, Session> RefreshTokens = new ConcurrentDictionary<string, Session>();
        // cloud meeting rooms by id, each kept as the JSON object the client reads and writes
        public readonly ConcurrentDictionary<string, JsonObject> Rooms = new ConcurrentDictionary<string, JsonObject>();
        // meetings by conference number: meetingId and whether it still runs
        public readonly ConcurrentDictionary<string, JsonObject> Meetings = new ConcurrentDictionary<string, JsonObject>();
        public readonly ConcurrentDictionary<string, JsonNode> ConferenceConfigs = new ConcurrentDictionary<string, JsonNode>();
        public readonly ConcurrentDictionary<string, int> VerificationCodes = new ConcurrentDictionary<string, int>();
        // SDK apps: extId -> the auth code its users present
        public readonly ConcurrentDictionary<string, string> SdkApps = new ConcurrentDictionary<string, string>();
        // tokens the SDK apps handed to their users: token -> (extId, extUserId)
        public readonly ConcurrentDictionary<string, string[]> ExtTokens = new ConcurrentDictionary<string, string[]>();
        public readonly ConcurrentDictionary<string, string> ZoneDomains = new ConcurrentDictionary<string, string>();
        public readonly ConcurrentDictionary<string, string> CustomKeys = new ConcurrentDictionary<string, string>();
        // server configs by name: the fields that differ from this server's own addresses
        public readonly ConcurrentDictionary<string, JsonObject> ServerConfigs = new ConcurrentDictionary<string, JsonObject>
        {
            ["default"] = new JsonObject()
        };
        public readonly ConcurrentQueue<string> DeviceStates = new ConcurrentQueue<string>();
        public readonly ConcurrentQueue<string> Requests = new ConcurrentQueue<string>();

        // abilities: word 0 bit 2 = gateway, bit 30 = secure api; word 1 bit 3
        public int[] Abilities = new int[] { 0, 0 };
        public int DeviceStateFailures;       // the next N device-state reports fail with 500

        // access server
        public readonly ConcurrentQueue<ReceivedFrame> Frames = new ConcurrentQueue<ReceivedFrame>();
        public readonly ConcurrentQueue<string> ConnectQueries = new ConcurrentQueue<string>();
        public long Floor;
        public long AckedFloor = -1;

        public string PublicKey => Convert.ToBase64String(mRsa.ExportSubjectPublicKeyInfo());

        public string Decrypt(string cipher)
        {
            try
            {
                return Encoding.UTF8.GetString(mRsa.Decrypt(Convert.FromBase64String(cipher), RSAEncryptionPadding.Pkcs1));
            }
            catch (Exception)
            {
                return null;
            }
        }

        public long NextId() => Interlocked.Increment(ref mNextId);

        public Account AddAccount(string name, string password, string displayName)
        {
            var a = new Account { Id = NextId(), Name = name, Password = password, DisplayName = displayName, DeviceId = NextId() };
            Accounts[name] = a;
            return a;
        }

        public Account FindByExt(string extId, string extUserId)
        {
            return Accounts.Values.FirstOrDefault(a => a.ExtId == extId && a.ExtUserId == extUserId);
        }

        public Session Login(Account a)
        {
            var s = new Session
            {
                SecurityKey = Guid.NewGuid().ToString("N"),
                AccessToken = Guid.NewGuid().ToString("N"),
                RefreshToken = Guid.NewGuid().ToString("N"),
                ExpiresIn = a.TokenExpiresIn,
                Account = a
            };
            Sessions[s.SecurityKey] = s;
            RefreshTokens[s.RefreshToken] = s;
            return s;
        }

        public Session Refresh(string refreshToken)
        {
            Session s;
            if (refreshToken == null || !RefreshTokens.TryRemove(refreshToken, out s))
                return null;
            s.AccessToken = Guid.NewGuid().ToString("N");
            s.ExpiresIn = s.Account.TokenExpiresIn;
            s.RefreshToken = Guid.NewGuid().ToString("N");
            RefreshTokens[s.RefreshToken] = s;
            return s;
        }

        public void Logout(Session s)
        {
            Session ignored;
            Sessions.TryRemove(s.SecurityKey, out ignored);
            RefreshTokens.TryRemove(s.RefreshToken, out ignored);
        }

        public Session FindSession(string securityKey)
        {
            Session s;
            return securityKey != null && Sessions.TryGetValue(securityKey, out s) ? s : null;
        }

        public int IssueCode(string phone)
        {
            int code = RandomNumberGenerator.GetInt32(100000, 1000000);
            VerificationCodes[phone] = code;
            // the stand-in is the SMS gateway too: the code goes to its console
            Console.WriteLine("SMS to " + phone + ": verification code " + code);
            return code;
        }

        public bool TakeCode(string phone, int code)
        {
            int stored;
            return phone != null && VerificationCodes.TryGetValue(phone, out stored) && stored == code
                && VerificationCodes.TryRemove(phone, out stored);
        }

        public JsonObject AddRoom(Account owner, string meetingNumber, string displayName)
        {
            var room = new JsonObject
            {
                ["id"] = NextId().ToString(),
                ["userId"] = owner.Id,
                ["number"] = meetingNumber,
                ["displayName"] = displayName
            };
            Rooms[(string)room["id"]] = room;
            return room;
        }

        public IEnumerable<JsonObject> RoomsOf(long userId)
        {
            return Rooms.Values.Where(r => (long)r["userId"] == userId).OrderBy(r => (string)r["id"]);
        }

        public JsonObject AddMeeting(string conferenceNo)
        {
            var m = new JsonObject { ["meetingId"] = Guid.NewGuid().ToString("N"), ["conferenceNo"] = conferenceNo, ["active"] = true };
            Meetings[conferenceNo] = m;
            return m;
        }

        /// <summary>
        /// The demo account the README and the example use, with two cloud meeting rooms; an SDK app
        /// with one ext token, a running meeting in the first room and a customer key.
        /// </summary>
        public void SeedDemo()
        {
            var demo = AddAccount(DemoAccount, DemoPassword, "Demo User");
            AddRoom(demo, "9001001", "Demo room");
            AddRoom(demo, "9001002", "Demo team room");
            SdkApps[DemoSdkApp] = DemoAuthCode;
            ExtTokens[DemoExtToken] = new[] { DemoSdkApp, "demo-ext-user" };
            AddMeeting("9001001")["meetingId"] = DemoMeetingId;
            CustomKeys[DemoCustomerKey] = "Demo Meeting";
        }
    }
}
