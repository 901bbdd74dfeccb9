namespace VellaLix.Utils.http
{
    /// <summary>
    /// 
    /// HTTP请求接口。
    /// 
    /// @since 3.0.3。
    /// 
    /// </summary>
    internal interface Request
    {
        /// <summary>
        /// 
        /// 获取HTTP请求的数据。
        /// 
        /// </summary>
        /// <returns>
        /// 
        /// HTTP请求的数据。
        /// 
        /// </returns>
        byte[] getData();

        /// <summary>
        /// 
        /// 是否包含所需发送的数据。
        /// 
        /// </summary>
        /// <returns>
        /// 
        /// true：存在数据；
        /// false：不存在数据。
        /// 
        /// </returns>
        bool hasData();
    }
}
