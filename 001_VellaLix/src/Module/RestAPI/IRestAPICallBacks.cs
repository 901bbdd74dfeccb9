/*
 * Receives the outcome of the REST requests. Most methods pass the parsed answer together with a
 * RestAPIResults code. A few pass only a flag, only a code, or only a 401 signal.
 */
namespace VellaLix.Module.RestAPI
{
    /// <summary>
    /// RestAPI 结果回调。
    /// </summary>
    public interface IRestAPICallBacks
    {
        void onRestResponseWith401Error();

        /// <summary>
        /// data is a LoginResponse on success, else an ErrorResponse or null.
        /// </summary>
        void onRestLoginResult(object data, RestAPIResults result);

        /// <summary>
        /// The arguments match the LoginResponse fields of the same names, including
        /// userInEnterprise as an untyped object.
        /// </summary>
        void onRestUserProfileChanged(UserProfile userProfile, object userInEnterprise, UserDevice userDevice, string securityKey, bool admin, bool isUpdate);

        void onRestCallUrlInfo(CallInfoType type, CallUrlInfoResponse info, RestAPIResults result);

        void onRestSDKUserResponse(SDKUserResponse response, RestAPIResults result);

        void onRestSDKConferenceResponse(SDKConferenceResponse response, RestAPIResults result);

        void onRestGetDefaultSite(AutonetTestServer server, RestAPIResults result);

        void onRestGetMeetingNum(CloudMeetingNum meetingNum, RestAPIResults result);

        void onRestGetZoneDomain(string domain, RestAPIResults result);

        void onRestEndMeeting(EndMeetingResponse response, RestAPIResults result);

        void onRestMultiConfig(MultiConfig config, RestAPIResults result);

        /// <summary>
        /// Only the flag arrives; no RestAPIResults code comes with it.
        /// </summary>
        void onRestEnhancePasswordConfig(bool enhancePassword);

        void onRestDeviceStateResponse(RestAPIResults result);

        /// <summary>
        /// Like onRestEnhancePasswordConfig, this carries a bare flag and no result code.
        /// </summary>
        void onRestBaseInfo(bool virtualCellPhone);

        void onRestMakeCallBaseInfo(MakeCallBaseInfo baseInfo, RestAPIResults result);

        /// <summary>
        /// The token arrives as a plain object, so an implementation must cast it before using it.
        /// </summary>
        void onRefreshTokenResult(object token, RestAPIResults result);
    }
}
