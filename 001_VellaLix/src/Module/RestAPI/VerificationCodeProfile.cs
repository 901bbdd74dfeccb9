namespace VellaLix.Module.RestAPI
{
    /// <summary>
    /// SMS verification-code request body.
    /// </summary>
    public class VerificationCodeProfile
    {
        public string phone;
        public string deviceSn;
    }
}
