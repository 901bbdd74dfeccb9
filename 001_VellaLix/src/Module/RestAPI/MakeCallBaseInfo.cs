/*
 * The display name and call number delivered through onRestMakeCallBaseInfo.
 */
namespace VellaLix.Module.RestAPI
{
    public class MakeCallBaseInfo
    {
        public string displayName;
        public string callNumber;
    }
}
