namespace VellaLix.Module.WebSocket
{
    /// <summary>
    /// The answer to a line this client drew on a drawing board.
    /// </summary>
    public class DrawLineResponseData
    {
        public string id;
        public int seq;
        public string cid;
        public WhiteboardPoint[] p;
    }

    public class WhiteboardPoint
    {
        public double x;
        public double y;
        public int w;
        public string c;
    }
}
