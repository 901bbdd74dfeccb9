/*
 * A login request type that declares no fields.
 */
namespace VellaLix.Module.RestAPI
{
    public class ThirdLoginRequest
    {
    }
}
