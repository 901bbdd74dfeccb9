namespace VellaLix.Module.RestAPI
{
    public class NetToolServerResponse
    {
    }
}
