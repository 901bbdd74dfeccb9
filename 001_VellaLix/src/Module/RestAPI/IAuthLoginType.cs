namespace VellaLix.Module.RestAPI
{
    /// <summary>
    /// The login type of an account: whether its password is sent encrypted.
    /// </summary>
    public class IAuthLoginType
    {
        public bool encryptLogin;

        public bool IsEncryptLogin()
        {
            return encryptLogin;
        }
    }
}
