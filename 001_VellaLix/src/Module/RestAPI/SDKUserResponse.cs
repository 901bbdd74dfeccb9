namespace VellaLix.Module.RestAPI
{
    public class SDKUserResponse
    {
    }
}
