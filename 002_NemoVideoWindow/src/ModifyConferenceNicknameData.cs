/*
 * Plain data holder carrying a single nickname string, with no behaviour.
 */
namespace NemoVideoWindow
{
    public class ModifyConferenceNicknameData
    {
        public string nickName;
    }
}
