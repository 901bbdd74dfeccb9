/*
 * A scan-login ticket type that declares no fields.
 */
namespace VellaLix.Module.RestAPI
{
    public class ScanLoginTickets
    {
    }
}
