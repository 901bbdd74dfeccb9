namespace VellaLix.Module.RestAPI
{
    public class CallUrlInfoResponse
    {
    }
}
