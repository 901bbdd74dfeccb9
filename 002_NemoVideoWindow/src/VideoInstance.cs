/*
 * Small enums for member type, expected audio and video state, screen sharing and full-screen
 * actions, each with explicit numeric values.
 */
namespace NemoVideoWindow
{
    public enum XMemberType : int
    {
        XUNKNOWN = 0,
        Phone = 1,
        Device = 2,
    }

    public enum MemberExpectAudioStatus : int
    {
        /// <summary>
        /// Here 0 means open, the reverse of MemberExpectVideoStatus, where 0 means off.
        /// </summary>
        ExpectAudioOpen = 0,
        ExpectAudioOff = 1,
    }

    public enum MemberExpectVideoStatus
    {
        ExpectVideoOff = 0,
        ExpectVideoOpen = 1,
    }

    public enum MemberScreenShare
    {
        VideoScreenShareClose = 0,
        VideoScreenShareOpen = 1,
    }

    public enum WholeScreenAction
    {
        Invalid = 0,
        EnterFullScreen = 1,
        QuitFullScreen = 2
    }
}
