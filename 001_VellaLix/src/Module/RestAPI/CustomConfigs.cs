/*
 * A custom-config answer that holds only the application name.
 */
namespace VellaLix.Module.RestAPI
{
    public class CustomConfigs
    {
        public string appName;
    }
}
