namespace VellaLix.Module.RestAPI
{
    public class RouteOptionsResponse
    {
    }
}
