namespace NemoVideoWindow.Util
{
    /// <summary>
    /// Why this side ends a call; passed to the engine's Hangup by number.
    /// </summary>
    public enum EmVideoConfByeCode
    {
        Referuscallclear = 0
    }
}
