namespace VellaLix.Service.Types
{
    /// <summary> 
    /// 
    /// 视频WS的错误码。
    /// 
    /// @since 3.0.3。
    /// 
    /// </summary>
    public enum WSError
    {
        /// <summary>
        /// 
        /// 无错误。
        /// 
        /// </summary>
        E_NOERROR,

        /// <summary>
        /// 
        /// 初始化失败。
        /// 
        /// </summary>
        E_INIT = -1,

        /// <summary>
        /// 
        /// 保活超时。
        /// 
        /// </summary>
        E_KEEPALIVE_TIMEOUT = -2,

        /// <summary>
        /// 
        /// 没有网络。
        /// 
        /// </summary>
        E_NO_NEWTWORK = -3,

        /// <summary>
        /// 
        /// 无效签名码。
        /// 
        /// </summary>
        E_INVALIDATE_SECURITY_KEY = 1,

        /// <summary>
        /// 
        /// 本设备在其他地方登录。
        /// 
        /// </summary>
        E_LOGIN_FROM_OTHER_DEVICE = 2,

        /// <summary>
        /// 
        /// 单机被管理员锁定。
        /// 
        /// </summary>
        E_LOCKED_DEVICE = 3,

        /// <summary>
        /// 
        /// 本设备新发起了一次邀请。
        /// 
        /// </summary>
        E_REINVITE = 4,

        /// <summary>
        /// 
        /// 其他错误。
        /// 
        /// </summary>
        E_UNKOWN = 99
    }
}
