namespace VellaLix.Module.RestAPI
{
    /// <summary>
    /// The server public key for encrypted login.
    /// </summary>
    public class PublicKey
    {
        public string pubKey;
    }
}
