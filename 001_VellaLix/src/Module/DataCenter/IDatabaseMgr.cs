namespace VellaLix.Module.DataCenter
{
    /// <summary>
    /// The library's local store: string values by key, and the floor (the last real-time
    /// notification handled).
    /// </summary>
    public interface IDatabaseMgr
    {
        string getCommonStringInfo(string key, bool global);

        void updateCommonStringInfo(string key, string value, bool global);

        long getNotificationFloor();

        void updateNotificationFloor(long floor);
    }
}
