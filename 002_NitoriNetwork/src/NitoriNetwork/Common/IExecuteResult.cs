/*
 * Marker interface for operation results, plus a two-value result code.
 */
namespace NitoriNetwork.Common
{
    /// <summary>
    /// 操作结果
    /// </summary>
    public interface IExecuteResult
    {
    }
    public enum ResultCode
    {
        Success,
        Failed
    }
}
