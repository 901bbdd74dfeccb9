namespace NemoVideoWindow.Util
{
    /// <summary>
    /// Both limits are the engine's 720p limit, so they share its number.
    /// </summary>
    public enum SDKMaxVideoResolution
    {
        SDKMaxRecv720P = 0,
        SDKMaxSend720P = 0
    }
}
