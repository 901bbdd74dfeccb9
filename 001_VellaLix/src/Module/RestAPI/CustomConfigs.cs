namespace VellaLix.Module.RestAPI
{
    public class CustomConfigs
    {
    }
}
