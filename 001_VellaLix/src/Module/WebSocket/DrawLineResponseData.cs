namespace VellaLix.Module.WebSocket
{
    /// <summary>
    /// The answer to a line this client drew on a drawing board.
    /// </summary>
    public class DrawLineResponseData
    {
    }
}
