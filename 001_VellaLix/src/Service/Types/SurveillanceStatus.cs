namespace VellaLix.Service.Types
{
    /// <summary>
    /// 
    /// 监控状态
    /// 
    /// 用于获取码流的状态。
    /// 
    /// </summary>
    public enum SurveillanceStatus
    {
        /// <summary>
        /// 
        /// 未知状态。
        /// 
        /// </summary>
        SURVEILLANCE_STATUS_UNKNOWN,

        /// <summary>
        /// 
        /// 正在连接中。
        /// 
        /// </summary>
        SURVEILLANCE_STATUS_CONNECTING,

        /// <summary>
        /// 
        /// 连接失败。
        /// 
        /// </summary>
        SURVEILLANCE_STATUS_CONNECT_FAIL,

        /// <summary>
        /// 
        /// 本地已经连接到视频服务器。
        /// 
        /// </summary>
        SURVEILLANCE_STATUS_CONNECTED,

        /// <summary>
        /// 
        /// 已经向服务器请求码流。
        /// 
        /// </summary>
        SURVEILLANCE_STATUS_STREAM_REQUESTING,

        /// <summary>
        /// 
        /// 已经接收到服务器返回的码流。
        /// 
        /// </summary>
        SURVEILLANCE_STATUS_STREAM_RECEIVED,
    }
}
