/*
 * The current user's id and display name, as delivered in LoginResponse.userProfile.
 */
namespace VellaLix.Module.RestAPI
{
    /// <summary>
    /// 当前用户的信息.
    /// </summary>
    public class UserProfile
    {
        public long id;
        public string displayName;
    }
}
