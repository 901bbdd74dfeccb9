/*
 * The call URL and display name delivered through onRestCallUrlInfo.
 */
namespace VellaLix.Module.RestAPI
{
    public class CallUrlInfoResponse
    {
        public string callUrl;
        public string displayName;
    }
}
