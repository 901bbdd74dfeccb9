namespace VellaLix.Module.RestAPI
{
    /// <summary>
    /// Token login answer wrapping the login data.
    /// </summary>
    public class TokenLoginResponse
    {
        public LoginResponse data;
    }
}
