// Example: creates the service through the factory, points it at the meeting cloud (the stand-in
// on 127.0.0.1 by default), logs in and prints the account's cloud meeting rooms.
// Usage: dotnet run --project examples/ListRooms -- [serverAddress] [account] [password]
using System;
using System.IO;
using System.Reactive.Linq;
using System.Threading.Tasks;
using VellaLix.Module.RestAPI;
using VellaLix.Module.WebSocket;
using VellaLix.Service;
using VellaLix.Service.Types;
using VellaLix.Service.WebSocket;

namespace ListRooms
{
    public static class Program
    {
        /// <summary>
        /// The return value is the process exit code: 0 when rooms are listed, 1 when no login
        /// answer comes within 30 seconds, 2 when login reports an error, and 3 when the room list
        /// reports an error.
        /// </summary>
        public static int Main(string[] args)
        {
            // Arguments are positional, and each missing one falls back to its default. With one
            // argument only the server changes, and an account can't be given without also giving
            // a server.
            string server = args.Length > 0 ? args[0] : "http://127.0.0.1:5080";
            string account = args.Length > 1 ? args[1] : "demo";
            string password = args.Length > 2 ? args[2] : "demo1234";

            // The observer is built first because the factory takes it; login results reach Main
            // only through this object.
            var observer = new Observer();
            IGalvelioService service = GalvelioServiceFactory.createGalvelioService(observer,
                Path.Combine(Path.GetTempPath(), "ListRooms"), false, WinDeviceType.PC_CLIENT);
            service.setServerAddress(new DBAddressInfo { mServerAddress = server });
            // Any return value of login is ignored; the outcome is taken from the observer below.
            service.login(account, password);

            // Wait with a timeout returns false if onRestLoginResult has not completed the task
            // within 30 seconds; nothing else ends this wait.
            if (!observer.Login.Task.Wait(TimeSpan.FromSeconds(30)))
            {
                Console.WriteLine("login: no answer from " + server);
                return 1;
            }
            // Wait returned true, so the task has completed and Result does not block.
            var (data, result) = observer.Login.Task.Result;
            if (result != RestAPIResults.NoError)
            {
                // The as-cast gives null when the data is not an ErrorResponse, and then only the
                // result code is printed; otherwise the line looks like "login failed: <result>
                // (<errorCode> <userMessage>)".
                var error = data as ErrorResponse;
                Console.WriteLine("login failed: " + result + (error != null ? " (" + error.errorCode + " " + error.userMessage + ")" : ""));
                service.shutdown();
                return 2;
            }

            // Timeout makes the sequence fail with a TimeoutException if nothing arrives within 30
            // seconds. Wait blocks for the last item and rethrows that exception, so this path
            // ends in an exception instead of a return code.
            var rooms = service.getCloudMeetingList().Timeout(TimeSpan.FromSeconds(30)).Wait();
            if (!rooms.IsNoError())
            {
                Console.WriteLine("cloud meeting rooms: " + rooms.Code);
                service.shutdown();
                return 3;
            }
            // rooms.Data is read only after the error check, so Count and the loop see a
            // successful result.
            Console.WriteLine("logged in as " + account + ", " + rooms.Data.Count + " cloud meeting room(s):");
            foreach (var room in rooms.Data)
            {
                Console.WriteLine("  " + room.number + "  " + room.displayName);
            }
            // Each path after a completed login calls shutdown before returning.
            service.shutdown();
            return 0;
        }
    }

    /// <summary>
    /// Takes the login result; the other reports of the library are not used here.
    /// </summary>
    internal class Observer : IGalvelioServiceObserver
    {
        /// <summary>
        /// Main blocks on this task; it is completed from whichever thread calls onRestLoginResult.
        /// </summary>
        public readonly TaskCompletionSource<(object, RestAPIResults)> Login = new TaskCompletionSource<(object, RestAPIResults)>();

        /// <summary>
        /// TrySetResult keeps only the first login result; a later call returns false and does not
        /// throw.
        /// </summary>
        public void onRestLoginResult(object data, RestAPIResults result) => Login.TrySetResult((data, result));

        /// <summary>
        /// The remaining callbacks exist only to satisfy the interface, and their empty bodies
        /// discard every report.
        /// </summary>
        public void onRestResponseWith401Error() { }
        public void onRestUserProfileChanged(UserProfile userProfile, object userInEnterprise, UserDevice userDevice, string securityKey, bool admin, bool isUpdate) { }
        public void onRestCallUrlInfo(CallInfoType type, CallUrlInfoResponse info, RestAPIResults result) { }
        public void onRestSDKUserResponse(SDKUserResponse response, RestAPIResults result) { }
        public void onRestSDKConferenceResponse(SDKConferenceResponse response, RestAPIResults result) { }
        public void onRestGetDefaultSite(AutonetTestServer server, RestAPIResults result) { }
        public void onRestGetMeetingNum(CloudMeetingNum meetingNum, RestAPIResults result) { }
        public void onRestGetZoneDomain(string domain, RestAPIResults result) { }
        public void onRestEndMeeting(EndMeetingResponse response, RestAPIResults result) { }
        public void onRestMultiConfig(MultiConfig config, RestAPIResults result) { }
        public void onRestEnhancePasswordConfig(bool enhancePassword) { }
        public void onRestDeviceStateResponse(RestAPIResults result) { }
        public void onRestBaseInfo(bool virtualCellPhone) { }
        public void onRestMakeCallBaseInfo(MakeCallBaseInfo baseInfo, RestAPIResults result) { }
        public void onRefreshTokenResult(object token, RestAPIResults result) { }
        public void onAccessServerConnChanged(WSConnectionStatus status) { }
        public void onAccessServerCallMsgReceived(byte[] data, bool isSurv) { }
        public void onAccessServerUnmuteQuery(UnmuteQuery query) { }
        public void onAccessServerNotification(string subtype, string content) { }
        public void onNetWorkisAvailable() { }
        public void onAnnotationServerConnChanged(WSConnectionStatus status) { }
        public void onAnnotationOpened(int width, int height) { }
        public void onAnnotationClosed() { }
        public void onAnnotationLineDrawed(DrawLineResponseData data) { }
        public void onAnnotationAllLinesCleared() { }
        public void onAnnotationNotifyLineRecved(NotifyRecvedCommandMetaData data) { }
        public void onWhiteboardServerConnChanged(WSConnectionStatus status) { }
        public void onWhiteboardOpened(int width, int height) { }
        public void onWhiteboardClosed() { }
        public void onWhiteboardLineDrawed(DrawLineResponseData data) { }
        public void onWhiteboardAllLinesCleared() { }
        public void onWhiteboardNotifyRecved(NotifyRecvedCommandMetaData data) { }
    }
}
