namespace VellaLix.Module.RestAPI
{
    /// <summary>
    /// Assistant login body.
    /// </summary>
    public class LoginAssistantRequest
    {
        public string deviceSn;
    }
}
