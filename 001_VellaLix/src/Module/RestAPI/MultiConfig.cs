namespace VellaLix.Module.RestAPI
{
    /// <summary>
    /// Client configs of an account.
    /// </summary>
    public class MultiConfig
    {
        public string userId;
    }
}
