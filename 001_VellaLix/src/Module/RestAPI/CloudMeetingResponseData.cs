namespace VellaLix.Module.RestAPI
{
    /// <summary>
    /// Meeting-number resource answer.
    /// </summary>
    public class CloudMeetingResponseData
    {
        public CloudMeetingNum CloudMeetingData;
    }
}
