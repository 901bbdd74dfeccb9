/*
 * Plain data holder with three public string fields and no behavior.
 */
namespace VellaLix.Module.RestAPI
{
    public class CloudMeetingNum
    {
        public string number;
        public string jdUrl;
        public string attribute;
    }
}
