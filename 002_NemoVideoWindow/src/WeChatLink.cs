/*
 * Plain data holder pairing a link string with an app name.
 */
namespace NemoVideoWindow
{
    public class WeChatLink
    {
        public string wechatLink;
        public string wechatAppName;
    }
}
