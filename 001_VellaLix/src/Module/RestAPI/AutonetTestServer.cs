/*
 * A site path id with its network-tool server, the same pair that RoutePath holds.
 */
namespace VellaLix.Module.RestAPI
{
    public class AutonetTestServer
    {
        public string sitePathId;
        public string netToolServer;
    }
}
