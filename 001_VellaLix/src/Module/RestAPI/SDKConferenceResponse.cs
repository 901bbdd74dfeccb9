/*
 * The meeting id, number and display name delivered through onRestSDKConferenceResponse.
 */
namespace VellaLix.Module.RestAPI
{
    public class SDKConferenceResponse
    {
        public string meetingId;
        public string meetingNumber;
        public string displayName;
    }
}
