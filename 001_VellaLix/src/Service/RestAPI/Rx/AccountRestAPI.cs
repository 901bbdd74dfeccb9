/*
 * Wraps account and cloud meeting room endpoints as observables of HTTP results. Each method logs,
 * asks the shared uris builder for the address, builds a GET, POST or PUT request and serializes
 * any body to JSON. It then hands the request to a base helper that returns either a typed result
 * or a result without data.
 */
using System;
using System.Collections.Generic;
using VellaLix.Module.RestAPI;
using VellaLix.Utils;
using VellaLix.Utils.Common;
using VellaLix.Utils.http;

namespace VellaLix.Service.RestAPI.Rx
{
    public class AccountRestAPI : RxRestAPI
    {
        public AccountRestAPI(Module.RestAPI.RestAPI restApi) : base(restApi)
        {
        }

        public IObservable<RxHttpResult<object>> ModifyConferenceConfig(string meetingNumber, bool flag)
        {
            Log.Info("<--restModifyConferenceConfig--> ");
            // The meeting number only selects the address; the flag goes into the POST body as
            // ConferenceConfigData.
            var uri = uris.getOnlyScheduledCallUrl(meetingNumber);
            HttpRequest request = new HttpPost(uri);
            var data = new ConferenceConfigData(flag);
            request.setData(JsonUtil.toJson(data));
            return GetObjectResultObservable<object>(request);
        }

        /// <summary>
        /// uid defaults to -1 and is passed unchanged to the address builder together with the
        /// restApi secure-API switch.
        /// </summary>
        public IObservable<RxHttpResult<List<CloudMeetingRoom>>> GetCloudMeetingList(int uid = -1)
        {
            Log.Info("<--get cloud meeting list-->");
            var uri = uris.getCloudMettingRoomsList(uid, restApi.isUseSecApi);
            HttpRequest request = new HttpGet(uri);
            return GetObjectResultObservable<List<CloudMeetingRoom>>(request);
        }

        public IObservable<RxHttpResult<CloudMeetingResponseData>> GetcloudMeetingNum(string meetingNum)
        {
            Log.Info("GetcloudMeetingNum meetingNum:" + meetingNum);
            var uri = uris.getCloudMeetingResource(meetingNum);
            HttpRequest request = new HttpGet(uri);
            return GetObjectResultObservable<CloudMeetingResponseData>(request);
        }

        public IObservable<RxHttpResult> ModifyCloudMeetingRoom(CloudMeetingRoom room)
        {
            Log.Info("<--modifyCloudMeeting--> ");
            // The room id picks the address, and the whole room object is serialized as the PUT
            // body.
            var uri = uris.getCloudMeetingModifyUrl(room.id);
            HttpRequest request = new HttpPut(uri);
            var data = JsonUtil.toJson(room);
            // The body is logged only through LogUtil.Base64Log, not as raw text.
            Log.Info($"modifyCloudMeeting,msgBody:{LogUtil.Base64Log(data)}");
            request.setData(data);
            return GetNoDataResultObservable(request);
        }

        public IObservable<RxHttpResult> ChangePassword(string password, string newPassword, string phone,
            string verficationCode, bool enhancePassword, string pubkey = "")
        {
            Log.Info("<--changePassword--> ");
            
            var uri = uris.GetAuthChangedPwdUri();
            HttpRequest request = new HttpPut(uri);
            // A null phone becomes an empty account string, and the device serial is read from the
            // local system on each call. pubkey defaults to an empty string when the caller omits
            // it.
            var data = new PasswordProfile()
            {
                account = phone ?? string.Empty,
                deviceSn = SysInfoUtil.getSystemSerial(),
                verificationCode = verficationCode,
                password = password,
                newPassword = newPassword,
                enhancePassword = enhancePassword,
                pubKey = pubkey
            };
            var body = JsonUtil.toJson(data);
            request.setData(body);
            return GetNoDataResultObservable(request);
        }
    }
}
