namespace VellaLix.Module.RestAPI
{
    /// <summary>
    /// Per-account status kept in the database.
    /// </summary>
    public class AccountStatus
    {
        public string account;
        public bool retryLogin;
        public long updateTimeMillis;
    }
}
