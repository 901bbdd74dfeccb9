namespace VellaLix.Service.Types
{
    /// <summary>
    /// 
    /// 设备类型。
    /// 
    /// @since 3.0.3。
    /// 
    /// </summary> 
    public enum WinDeviceType
    {
        /// <summary>
        /// 
        /// 小白板
        /// 
        /// </summary>
        BRUCE,

        /// <summary>
        /// 
        /// 大黑板
        /// 
        /// </summary>
        MATRIX,

        /// <summary>
        /// 
        /// 视频客户端
        /// 
        /// </summary>
        PC_CLIENT,

        /// <summary>
        /// 
        /// 调度台（已经弃用）
        /// 
        /// </summary>
        DISPATCHER_CLIENT,

        /// <summary>
        /// 
        /// AppSDK
        /// 
        /// </summary>
        APPSDK,

        /// <summary>
        /// 
        /// PC助手
        /// 
        /// </summary>
        PC_ASSISTANT,

        /// <summary>
        /// 
        /// 其它
        /// 
        /// </summary>
        UNKNOWN
    }
}
