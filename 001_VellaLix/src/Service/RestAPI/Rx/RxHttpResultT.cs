namespace VellaLix.Service.RestAPI.Rx
{
    /// <summary>
    /// A request result with the parsed body.
    /// </summary>
    public class RxHttpResult<T> : RxHttpResult
    {
        public T Data { get; set; }
    }
}
