namespace VellaLix.Module.RestAPI
{
    /// <summary>
    /// Client base info.
    /// </summary>
    public class BaseInfo
    {
        public bool virtualCellPhone;
    }
}
