/*
 * The route choices: the site path in use, then a list of sites, each with its own list of paths.
 * RoutePath repeats AutonetTestServer's sitePathId and netToolServer pair.
 */
using System.Collections.Generic;

namespace VellaLix.Module.RestAPI
{
    public class RouteOptionsResponse
    {
        public string currentSitePathId;
        public List<RouteSite> siteList;
    }

    public class RouteSite
    {
        public string enterpriseId;
        public string displayName;
        public List<RoutePath> pathList;
    }

    public class RoutePath
    {
        public string sitePathId;
        public string networkType;
        public string netToolServer;
    }
}
