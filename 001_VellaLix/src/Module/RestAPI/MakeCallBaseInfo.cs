namespace VellaLix.Module.RestAPI
{
    public class MakeCallBaseInfo
    {
    }
}
