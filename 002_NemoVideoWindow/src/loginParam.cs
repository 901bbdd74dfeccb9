/*
 * Plain data holder: three public string fields, with no logic or checks.
 */
namespace NemoVideoWindow
{
    public class loginParam
    {
        public string extID;
        public string extUserId;
        public string displayName;
    }
}
