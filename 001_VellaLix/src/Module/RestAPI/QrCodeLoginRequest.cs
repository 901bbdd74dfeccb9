/*
 * A QR-code login request type that declares no fields.
 */
namespace VellaLix.Module.RestAPI
{
    public class QrCodeLoginRequest
    {
    }
}
