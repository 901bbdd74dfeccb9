namespace VellaLix.Service.Types
{
    /// <summary> 
    /// 
    /// 视频WS的状态码。
    /// 
    /// @since 3.0.3。
    /// 
    /// </summary>
    public enum WSStateCode 
    {
        /// <summary>
        /// 
        /// 正常关闭。
        /// 
        /// </summary>
        NORMAL_CLOSE = 1000,

        /// <summary>
        /// 
        /// 协议错误（握手包发送错误）。
        /// 
        /// </summary>
        PROTOCOL_ERROR = 1002,

        /// <summary>
        /// 
        /// 连接异常关闭。
        /// 
        /// </summary>
        CONNECT_EXCEPTION_CLOSE = 1006,

        /// <summary>
        /// 
        /// 新链路从一样的设备发起。
        /// 
        /// </summary>
        NEW_CONNECTION_FROM_SAME_DEVICE = 4000,

        /// <summary>
        /// 
        /// 新链路从另一个设备发起。
        /// 
        /// </summary>
        NEW_CONNECTION_FROM_ANOTHER_DEVICE = 4001,

        /// <summary>
        /// 
        /// 信令消息超时。
        /// 
        /// </summary>
        SIGNAL_MSG_TIMEOUT = 4002,

        /// <summary>
        /// 
        /// 信息签名验证失败。
        /// 
        /// </summary>
        INVALID_SECURITY_KEY = 4003,

        /// <summary>
        /// 
        /// 无效设备SN。
        /// 
        /// </summary>
        INVALID_DEVICE_SN = 4004,

        /// <summary>
        /// 
        /// 向信令交换服务器发送消息失败。
        /// 
        /// </summary>
        IO_ERROR = 4005,

        /// <summary>
        /// 
        /// 链路乱序。
        /// 
        /// </summary>
        /// <remarks>
        /// 
        /// 旧的收到的close call，比启动新连接的时间还晚。
        /// 
        /// </remarks>
        DISORDER_CONNECTIONS = 4006,

        /// <summary>
        /// 
        /// 单机被管理员锁定。
        /// 
        /// </summary>
        LOCKED_DEVICE = 4010,

        /// <summary>
        /// 
        /// 非法IP。
        /// 
        /// </summary>
        INVALID_IP = 4011,

        /// <summary>
        /// 
        /// 重复发出邀请。
        /// 
        /// </summary>
        REINVITE=4020,

        /// <summary>
        /// 
        /// 无效的客户端类型。
        /// 
        /// </summary>
        INVALID_CLIENT_TYPE = 4021,

        /// <summary>
        /// 
        /// 信号服务器重试次数过多。
        /// 
        /// </summary>
        CONNECTION_REFUSED_FOR_RETRY_MAX_COUNT = 4022
    }
}
