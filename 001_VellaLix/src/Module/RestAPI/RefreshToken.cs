namespace VellaLix.Module.RestAPI
{
    /// <summary>
    /// Refresh-token answer wrapping the new token.
    /// </summary>
    public class RefreshToken
    {
        public Token data;
    }
}
