namespace VellaLix.Module.RestAPI
{
    /// <summary>
    /// OAuth token of a login.
    /// </summary>
    public class Token
    {
        public string refresh_token;
        public long expires_in;
    }
}
