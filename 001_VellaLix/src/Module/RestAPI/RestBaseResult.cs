namespace VellaLix.Module.RestAPI
{
    /// <summary>
    /// An answer that wraps its payload in "data".
    /// </summary>
    public class RestBaseResult<T>
    {
        public T data;
    }
}
