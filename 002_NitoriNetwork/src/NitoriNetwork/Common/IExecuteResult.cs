namespace NitoriNetwork.Common
{
    /// <summary>
    /// 操作结果
    /// </summary>
    public interface IExecuteResult
    {
        ResultCode code { get; set; }
        string message { get; set; }
    }
    public enum ResultCode
    {
        Success
    }
}
