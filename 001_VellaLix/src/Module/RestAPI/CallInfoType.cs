/*
 * The kind of number passed with onRestCallUrlInfo: normal or anonymous.
 */
namespace VellaLix.Module.RestAPI
{
    /// <summary>
    /// 要呼叫的号码类型：普通、匿名
    /// </summary>
    public enum CallInfoType
    {
        NORMAL,
        ANONYMOUS
    }
}
