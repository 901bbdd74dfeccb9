namespace VellaLix.Module.WebSocket
{
    /// <summary>
    /// A drawing command received from another participant of a drawing board.
    /// </summary>
    public class NotifyRecvedCommandMetaData
    {
        public string cid;
    }
}
