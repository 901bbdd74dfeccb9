namespace NemoVideoWindow
{
    /// <summary>
    /// The account and app the parent client runs this window for; the key of its ConfigInfo.
    /// </summary>
    public class AppInfo
    {
        public string oid;
        public string appOid;
        public string appId;
        public string serverurl;
    }
}
