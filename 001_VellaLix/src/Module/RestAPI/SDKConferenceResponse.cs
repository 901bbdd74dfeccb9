namespace VellaLix.Module.RestAPI
{
    public class SDKConferenceResponse
    {
    }
}
