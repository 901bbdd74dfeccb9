namespace VellaLix.Module.RestAPI
{
    public class EndMeetingResponse
    {
    }
}
