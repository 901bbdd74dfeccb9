namespace VellaLix.Utils.Common
{
    /// <summary>
    /// The hosts that are not the login server: the zone host (where the shared entry address
    /// resolves each account's own domain) and the business host that answers zone and version
    /// lookups. Both can be set by the program; the business host defaults to the zone host.
    /// </summary>
    public class ServerManager
    {
        private static readonly ServerManager gManager = new ServerManager();

        public static ServerManager GetManager()
        {
            return gManager;
        }

        /// <summary>
        /// A customised app shows its own folder page in place of the configured share centre.
        /// </summary>
        public static bool IsCustomApp()
        {
            return !string.IsNullOrEmpty(VersionUtil.CustomerizedKey);
        }

        public string ZoneHost = "zone.torrera.com";

        public string BusinessHost = null;

        public string UpgradeType = "release";

        public string MyFolderUrl = string.Empty;

        public string ScheduleMeetingUrl = string.Empty;

        public string GetBusinessHost()
        {
            return string.IsNullOrEmpty(BusinessHost) ? ZoneHost : BusinessHost;
        }
    }
}
