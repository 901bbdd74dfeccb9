/*
 * Holds a named server host with separate HTTP and HTTPS ports.
 */
namespace VellaLix.Utils
{
    public class CustomServer
    {
        public string Name { get; set; }
        public string Host { get; set; }
        public int HttpPort { get; set; }
        public int HttpsPort { get; set; }
    }
}
