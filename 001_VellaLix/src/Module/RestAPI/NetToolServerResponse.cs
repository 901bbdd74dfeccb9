/*
 * An answer that carries only a netToolServer string.
 */
namespace VellaLix.Module.RestAPI
{
    public class NetToolServerResponse
    {
        public string netToolServer;
    }
}
