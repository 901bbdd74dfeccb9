/*
 * Shared test support: one CloudServer for the "cloud" collection, and a Recorder that captures
 * every observer callback of the library. CloudFixture points the ServerManager business host at
 * the server, hands out numbered accounts, builds RestAPI objects on the server's base URL, and
 * offers blocking helpers for observables and for conditions that other threads make true.
 * Recorder appends each callback's name and arguments to a locked list and pulses waiters. Its
 * Wait takes out the oldest matching call, so tests can wait for callbacks in whatever order they
 * like.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using CloudStub;
using VellaLix.Module.DataCenter;
using VellaLix.Module.RestAPI;
using VellaLix.Module.WebSocket;
using VellaLix.Service;
using VellaLix.Service.Types;
using VellaLix.Service.WebSocket;
using VellaLix.Utils.Common;
using Xunit;

// The library keeps static state (the request worker, the token), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VellaLix.Tests
{
    /// <summary>
    /// One stand-in cloud on 127.0.0.1 for all tests.
    /// </summary>
    public class CloudFixture : IDisposable
    {
        /// <summary>
        /// The property initializer runs before the constructor body, so the server is already
        /// started and BaseUrl is known when the constructor reads it.
        /// </summary>
        public CloudServer Cloud { get; } = CloudServer.Start();
        private int mNext;

        public CloudFixture()
        {
            // Zone lookups go to the business host: the stand-in.
            ServerManager.GetManager().BusinessHost = Cloud.BaseUrl;
        }

        public CloudStore Store => Cloud.Store;

        /// <summary>An account of its own for each test.</summary>
        public Account NewAccount(string password = "pass1234")
        {
            // Interlocked gives each call its own n, counting up from 1. For n = 7 the account is
            // user7 / User 7 and the phone is 1380000 plus 0007, that is 13800000007; from n =
            // 10000 on, the number grows by a digit.
            int n = Interlocked.Increment(ref mNext);
            var a = Store.AddAccount("user" + n, password, "User " + n);
            a.Phone = "1380000" + n.ToString("0000");
            return a;
        }

        public RestAPI NewApi(Recorder rec, WinDeviceType type = WinDeviceType.PC_CLIENT)
        {
            // Each RestAPI gets the recorder as observer, a DatabaseMgr built with null and an
            // empty WinXYSDK object. Setting the server address also starts the abilities probe
            // checked in SetServerAddressProbesAbilities.
            var api = new RestAPI(rec, new DatabaseMgr(null), type, new WinXYSDK.WinXYSDK());
            api.setServerAddress(new DBAddressInfo { mServerAddress = Cloud.BaseUrl });
            return api;
        }

        /// <summary>A RestAPI logged in to a new account.</summary>
        public RestAPI LoggedIn(Recorder rec, out Account account)
        {
            account = NewAccount();
            var api = NewApi(rec);
            api.Login(account.Name, account.Password, null);
            // The login result is taken out of the recorder here; other callbacks of this login,
            // such as onRefreshTokenResult, stay queued for the caller.
            Assert.Equal(RestAPIResults.NoError, rec.Wait("onRestLoginResult")[1]);
            return api;
        }

        public static T Run<T>(IObservable<T> observable)
        {
            // Timeout fails with a TimeoutException after 20 seconds; Wait blocks until the
            // sequence completes and returns its last value, throwing if it completed empty.
            return observable.Timeout(TimeSpan.FromSeconds(20)).Wait();
        }

        /// <summary>Waits until the condition holds (the stand-in's store is filled by other threads).</summary>
        public static void Until(Func<bool> condition, int ms = 15000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(ms);
            // The condition is checked first, so one that already holds returns at once; otherwise
            // it is polled every 20 ms and the test fails once ms, 15 seconds by default, have
            // passed.
            while (!condition())
            {
                Assert.True(DateTime.UtcNow < end, "condition not met in time");
                Thread.Sleep(20);
            }
        }

        public void Dispose()
        {
            // DisposeAsync is waited on synchronously because xUnit disposes this fixture through
            // IDisposable.
            Cloud.DisposeAsync().AsTask().Wait();
        }
    }

    /// <summary>
    /// Every test class marked [Collection("cloud")] shares this one CloudFixture instance, built
    /// once and disposed after the last of them.
    /// </summary>
    [CollectionDefinition("cloud")]
    public class CloudCollection : ICollectionFixture<CloudFixture>
    {
    }

    /// <summary>
    /// Records every callback of the library with its arguments; Wait takes the next one of a name.
    /// </summary>
    public class Recorder : IGalvelioServiceObserver
    {
        /// <summary>
        /// The list keeps calls in arrival order and doubles as the lock and monitor object shared
        /// by Add, Wait and Has.
        /// </summary>
        private readonly List<(string Name, object[] Args)> mCalls = new List<(string, object[])>();

        private void Add(string name, params object[] args)
        {
            lock (mCalls)
            {
                mCalls.Add((name, args));
                // PulseAll wakes every blocked Wait, and each one rescans the list for its own
                // name.
                Monitor.PulseAll(mCalls);
            }
        }

        public object[] Wait(string name, int ms = 20000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(ms);
            lock (mCalls)
            {
                while (true)
                {
                    // FindIndex takes the oldest matching call. With two onAccessServerConnChanged
                    // calls queued, the first Wait returns the first call and the next Wait
                    // returns the second.
                    int i = mCalls.FindIndex(c => c.Name == name);
                    if (i >= 0)
                    {
                        var args = mCalls[i].Args;
                        mCalls.RemoveAt(i);
                        return args;
                    }
                    var left = end - DateTime.UtcNow;
                    Assert.True(left > TimeSpan.Zero, "no " + name + " in time");
                    // Monitor.Wait releases the lock so Add can append; after each wake-up,
                    // including one meant for another name, the loop recomputes the time left.
                    Monitor.Wait(mCalls, left);
                }
            }
        }

        public bool Has(string name)
        {
            lock (mCalls)
            {
                // Unlike Wait, this neither blocks nor removes the call.
                return mCalls.Any(c => c.Name == name);
            }
        }

        /// <summary>
        /// Each callback is recorded under its own name with its arguments in parameter order;
        /// tests index the Wait result by that order.
        /// </summary>
        public void onRestResponseWith401Error() => Add(nameof(onRestResponseWith401Error));
        public void onRestLoginResult(object data, RestAPIResults result) => Add(nameof(onRestLoginResult), data, result);
        /// <summary>
        /// Only userProfile, userDevice and securityKey are recorded, so tests find the profile at
        /// index 0.
        /// </summary>
        public void onRestUserProfileChanged(UserProfile userProfile, object userInEnterprise, UserDevice userDevice, string securityKey, bool admin, bool isUpdate)
            => Add(nameof(onRestUserProfileChanged), userProfile, userDevice, securityKey);
        public void onRestCallUrlInfo(CallInfoType type, CallUrlInfoResponse info, RestAPIResults result) => Add(nameof(onRestCallUrlInfo), type, info, result);
        public void onRestSDKUserResponse(SDKUserResponse response, RestAPIResults result) => Add(nameof(onRestSDKUserResponse), response, result);
        public void onRestSDKConferenceResponse(SDKConferenceResponse response, RestAPIResults result) => Add(nameof(onRestSDKConferenceResponse), response, result);
        public void onRestGetDefaultSite(AutonetTestServer server, RestAPIResults result) => Add(nameof(onRestGetDefaultSite), server, result);
        public void onRestGetMeetingNum(CloudMeetingNum meetingNum, RestAPIResults result) => Add(nameof(onRestGetMeetingNum), meetingNum, result);
        public void onRestGetZoneDomain(string domain, RestAPIResults result) => Add(nameof(onRestGetZoneDomain), domain, result);
        public void onRestEndMeeting(EndMeetingResponse response, RestAPIResults result) => Add(nameof(onRestEndMeeting), response, result);
        public void onRestMultiConfig(MultiConfig config, RestAPIResults result) => Add(nameof(onRestMultiConfig), config, result);
        public void onRestEnhancePasswordConfig(bool enhancePassword) => Add(nameof(onRestEnhancePasswordConfig), enhancePassword);
        public void onRestDeviceStateResponse(RestAPIResults result) => Add(nameof(onRestDeviceStateResponse), result);
        public void onRestBaseInfo(bool virtualCellPhone) => Add(nameof(onRestBaseInfo), virtualCellPhone);
        public void onRestMakeCallBaseInfo(MakeCallBaseInfo baseInfo, RestAPIResults result) => Add(nameof(onRestMakeCallBaseInfo), baseInfo, result);
        public void onRefreshTokenResult(object token, RestAPIResults result) => Add(nameof(onRefreshTokenResult), token, result);

        public void onAccessServerConnChanged(WSConnectionStatus status) => Add(nameof(onAccessServerConnChanged), status);
        public void onAccessServerCallMsgReceived(byte[] data, bool isSurv) => Add(nameof(onAccessServerCallMsgReceived), data, isSurv);
        public void onAccessServerUnmuteQuery(UnmuteQuery query) => Add(nameof(onAccessServerUnmuteQuery), query);
        public void onAccessServerNotification(string subtype, string content) => Add(nameof(onAccessServerNotification), subtype, content);
        public void onNetWorkisAvailable() => Add(nameof(onNetWorkisAvailable));

        public void onAnnotationServerConnChanged(WSConnectionStatus status) => Add(nameof(onAnnotationServerConnChanged), status);
        public void onAnnotationOpened(int width, int height) => Add(nameof(onAnnotationOpened), width, height);
        public void onAnnotationClosed() => Add(nameof(onAnnotationClosed));
        public void onAnnotationLineDrawed(DrawLineResponseData data) => Add(nameof(onAnnotationLineDrawed), data);
        public void onAnnotationAllLinesCleared() => Add(nameof(onAnnotationAllLinesCleared));
        public void onAnnotationNotifyLineRecved(NotifyRecvedCommandMetaData data) => Add(nameof(onAnnotationNotifyLineRecved), data);
        public void onWhiteboardServerConnChanged(WSConnectionStatus status) => Add(nameof(onWhiteboardServerConnChanged), status);
        public void onWhiteboardOpened(int width, int height) => Add(nameof(onWhiteboardOpened), width, height);
        public void onWhiteboardClosed() => Add(nameof(onWhiteboardClosed));
        public void onWhiteboardLineDrawed(DrawLineResponseData data) => Add(nameof(onWhiteboardLineDrawed), data);
        public void onWhiteboardAllLinesCleared() => Add(nameof(onWhiteboardAllLinesCleared));
        public void onWhiteboardNotifyRecved(NotifyRecvedCommandMetaData data) => Add(nameof(onWhiteboardNotifyRecved), data);
    }
}
