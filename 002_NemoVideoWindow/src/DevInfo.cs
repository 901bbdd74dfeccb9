namespace NemoVideoWindow
{
    /// <summary>
    /// One entry of a V8DevCombox list: Name is the text shown, Value the key reported to the
    /// selection handler.
    /// </summary>
    public class DevInfo
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
