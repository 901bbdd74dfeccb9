/*
 * The meeting id and conference number delivered through onRestEndMeeting.
 */
namespace VellaLix.Module.RestAPI
{
    public class EndMeetingResponse
    {
        public string meetingId;
        public string conferenceNo;
    }
}
