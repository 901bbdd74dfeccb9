/*
 * The user id and call number delivered through onRestSDKUserResponse.
 */
namespace VellaLix.Module.RestAPI
{
    public class SDKUserResponse
    {
        public long userId;
        public string callNumber;
    }
}
