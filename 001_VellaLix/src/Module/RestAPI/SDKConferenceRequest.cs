/*
 * A request body whose only field is the conference display name.
 */
namespace VellaLix.Module.RestAPI
{
    public class SDKConferenceRequest
    {
        public string displayName;
    }
}
