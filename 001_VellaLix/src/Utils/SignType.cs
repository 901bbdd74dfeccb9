namespace VellaLix.Utils
{
    /// <summary> 
    /// 
    /// 签名方式。
    /// 
    /// @since 3.0.3。
    /// 
    /// </summary>
    public enum SignType
    {
        /// <summary>
        /// 
        /// md5签名方式
        /// 
        /// </summary>
        MD5,

        /// <summary>
        /// 
        /// sha256原文签名方式
        /// 
        /// </summary>
        SHA256,

        /// <summary>
        /// 
        /// sha256+hmac签名方式
        /// 
        /// </summary>
        HMAC_SHA256
    }
}
