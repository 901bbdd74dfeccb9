namespace VellaLix.Module.RestAPI
{
    public class AutonetTestServer
    {
    }
}
