/*
 * Exercises the access-server connection of the service facade against the CloudServer shared
 * through CloudFixture. Each test gets a fresh account and service: the constructor logs in, waits
 * for the login result and the connected report, then polls until the server holds this account's
 * single register frame. Tests then either push frames through f.Cloud.Access and block on the
 * matching Recorder callback, or call the service and poll the store's Frames and ConnectQueries.
 * Dispose shuts the service down so its connection does not carry into the next test.
 */
using System;
using System.Linq;
using System.Text;
using CloudStub;
using Newtonsoft.Json.Linq;
using VellaLix.Module.RestAPI;
using VellaLix.Service;
using VellaLix.Service.Types;
using VellaLix.Service.WebSocket;
using Xunit;

namespace VellaLix.Tests
{
    /// <summary>
    /// The access-server jobs of AccessMgr, reached through the service facade, against the stand-in.
    /// </summary>
    [Collection("cloud")]
    public class AccessJobTests : IDisposable
    {
        private readonly CloudFixture f;
        /// <summary>
        /// Each Recorder.Wait removes the call it returns, so the constructor's wait on
        /// onAccessServerConnChanged uses up the first report and a test's own wait gets the next
        /// one.
        /// </summary>
        private readonly Recorder rec = new Recorder();
        private readonly Account account;
        private readonly IGalvelioService service;

        public AccessJobTests(CloudFixture fixture)
        {
            f = fixture;
            account = f.NewAccount();
            // The recorder is passed in so the facade's callbacks land in it; every wait below
            // reads them from there.
            service = GalvelioServiceFactory.createGalvelioService(rec, null, false, WinDeviceType.PC_CLIENT);
            service.setServerAddress(new DBAddressInfo { mServerAddress = f.Cloud.BaseUrl });
            service.login(account.Name, account.Password);
            // Index 1 of the recorded onRestLoginResult arguments is the result; index 0 is the
            // response data.
            Assert.Equal(RestAPIResults.NoError, rec.Wait("onRestLoginResult")[1]);
            Assert.True(((WSConnectionStatus)rec.Wait("onAccessServerConnChanged")[0]).connected);
            // The register frame is sent after the connection is reported: wait for it, so that the
            // stand-in holds the connection before a test pushes or drops.
            CloudFixture.Until(() => Registers().Length == 1);
        }

        public void Dispose()
        {
            service.shutdown();
        }

        private JObject[] Registers()
        {
            // Register frames are told apart by a sysType field in the JSON body of a component-3
            // frame from this account; other component-3 frames are left out of the count.
            return f.Store.Frames.Where(x => x.UserId == account.Id && x.Component == 3)
                .Select(x => JObject.Parse(x.Body)).Where(j => j["sysType"] != null).ToArray();
        }

        private string[] Connects()
        {
            // The trailing & keeps account 1 from matching the query of account 12 or 13.
            return f.Store.ConnectQueries.Where(q => q.Contains("userId=" + account.Id + "&")).ToArray();
        }

        [Fact]
        public void FirstConnectStartsAndRegisters()
        {
            // Assert.Single also proves that the first login opened exactly one connection.
            Assert.Contains("&start=true", Assert.Single(Connects()));
            var register = Registers()[0];
            Assert.Equal("Windows", (string)register["sysType"]);
            Assert.Equal("csharp_app", (string)register["appType"]);
            Assert.False(string.IsNullOrEmpty((string)register["version"]));
            Assert.False(string.IsNullOrEmpty((string)register["osVersion"]));
            Assert.NotNull(register["macAddress"]);
        }

        [Fact]
        public void DroppedConnectionIsReportedAndReconnectedWithoutStart()
        {
            // Close code 4002 is expected to come back as E_KEEPALIVE_TIMEOUT, first in the
            // disconnected report and then in the next register frame's lastDisconnectCode.
            f.Cloud.Access.Drop(4002, "keepalive timeout").Wait();
            var dropped = (WSConnectionStatus)rec.Wait("onAccessServerConnChanged")[0];
            Assert.False(dropped.connected);
            Assert.Equal(WSError.E_KEEPALIVE_TIMEOUT, dropped.error);

            Assert.True(((WSConnectionStatus)rec.Wait("onAccessServerConnChanged")[0]).connected);
            // Only the first connect carries start=true; the reconnect is recognised by its
            // absence in the latest query.
            Assert.DoesNotContain("start=true", Connects().Last());
            CloudFixture.Until(() => Registers().Length == 2);
            Assert.Equal((int)WSError.E_KEEPALIVE_TIMEOUT, (int)Registers()[1]["lastDisconnectCode"]);
        }

        [Fact]
        public void LogoutClosesTheConnectionAndReportsIt()
        {
            service.logout();
            Assert.False(((WSConnectionStatus)rec.Wait("onAccessServerConnChanged")[0]).connected);
            // The disconnect is also checked on the server: the store must end up with no session
            // for this account.
            CloudFixture.Until(() => f.Store.Sessions.Values.All(s => s.Account != account));
        }

        [Fact]
        public void RealTimeNotificationIsHandledAndAcked()
        {
            f.Cloud.Access.PushNotification("meetingInvite", new System.Text.Json.Nodes.JsonObject { ["meetingId"] = "m1" }).Wait();

            var notification = rec.Wait("onAccessServerNotification");
            Assert.Equal("meetingInvite", notification[0]);
            Assert.Contains("m1", (string)notification[1]);
            // The client's ack is observed through the store: the wait ends when AckedFloor has
            // caught up with Floor.
            CloudFixture.Until(() => f.Store.AckedFloor == f.Store.Floor);
        }

        [Fact]
        public void BusinessNotificationIsPassedOn()
        {
            f.Cloud.Access.Push(2, "{\"subtype\":\"refresh\",\"requestId\":\"r1\"}").Wait();

            Assert.Equal("refresh", rec.Wait("onAccessServerNotification")[0]);
        }

        [Fact]
        public void CallSignallingIsRelayedBothWays()
        {
            service.sendSignalMessage(new byte[] { 1, 0, 0x41 }, false);
            CloudFixture.Until(() => f.Store.Frames.Any(x => x.UserId == account.Id && x.Data.SequenceEqual(new byte[] { 1, 0, 0x41 })));

            // The two pushes differ in first byte and payload; the second callback argument is
            // false for the 0xE1 frame and true for the frame starting with 4.
            f.Cloud.Access.PushRaw(new byte[] { 0xE1, 0, 0x42 }).Wait();
            var call = rec.Wait("onAccessServerCallMsgReceived");
            Assert.Equal(new byte[] { 0xE1, 0, 0x42 }, call[0]);
            Assert.False((bool)call[1]);

            f.Cloud.Access.PushRaw(new byte[] { 4, 0, 0x43 }).Wait();
            Assert.True((bool)rec.Wait("onAccessServerCallMsgReceived")[1]);
        }

        [Fact]
        public void UnmuteQueryReachesTheCallback()
        {
            // A component-9 frame whose key is unmuteQuery is turned into an UnmuteQuery built
            // from its value object.
            f.Cloud.Access.Push(9, "{\"key\":\"unmuteQuery\",\"value\":{\"meetingId\":\"m9\",\"confUri\":\"c9\",\"uri\":\"u9\",\"encryption\":\"e9\"}}").Wait();

            var query = (UnmuteQuery)rec.Wait("onAccessServerUnmuteQuery")[0];
            Assert.Equal("m9", query.meetingId);
            Assert.Equal("u9", query.uri);
        }

        [Fact]
        public void UnknownComponentIsIgnoredAndEmptyMessageNotSent()
        {
            f.Cloud.Access.Push(77, "{\"subtype\":\"unknown\"}").Wait();
            f.Cloud.Access.Push(2, "{\"subtype\":\"after\"}").Wait();
            // The component-77 frame was pushed first, so once the later frame's callback has
            // arrived, finding nothing else recorded shows the unknown frame produced no callback.
            Assert.Equal("after", rec.Wait("onAccessServerNotification")[0]);
            Assert.False(rec.Has("onAccessServerNotification") || rec.Has("onAccessServerCallMsgReceived"));

            // An empty message followed by a real one: once the real one's component-1 frame is
            // stored, Assert.Single over all non-register frames shows the empty one was never
            // sent.
            service.sendSignalMessage(new byte[0], false);
            service.sendSignalMessage(new byte[] { 1, 0, 0x44 }, false);
            CloudFixture.Until(() => f.Store.Frames.Any(x => x.UserId == account.Id && x.Component == 1));
            Assert.Single(f.Store.Frames, x => x.UserId == account.Id && x.Component != 3);
        }
    }
}
