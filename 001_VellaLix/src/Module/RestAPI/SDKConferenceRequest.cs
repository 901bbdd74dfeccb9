namespace VellaLix.Module.RestAPI
{
    public class SDKConferenceRequest
    {
    }
}
