namespace VellaLix.Module.Log
{
    /// <summary>
    /// Uploader of the client's logs, handed to the access manager's notification handling.
    /// </summary>
    public class LogUploader
    {
    }
}
