namespace VellaLix.Module.RestAPI
{
    /// <summary>
    /// The device record of a login.
    /// </summary>
    public class UserDevice
    {
        public long id;
        public string enterpriseId;
    }
}
