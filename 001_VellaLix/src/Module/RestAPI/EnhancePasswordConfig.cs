namespace VellaLix.Module.RestAPI
{
    /// <summary>
    /// Enhanced-password rule of an enterprise.
    /// </summary>
    public class EnhancePasswordConfig
    {
        public bool enhancePassword;
    }
}
