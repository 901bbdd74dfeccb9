namespace VellaLix.Module.RestAPI
{
    /// <summary>
    /// The user part of a register-and-login body.
    /// </summary>
    public class PhoneRegisterAndLoginUser
    {
        public string cellPhone;
        public string displayName;
    }
}
