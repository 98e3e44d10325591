namespace NitoriNetwork.Common
{
    /// <summary>
    /// 一个等待远端回复的操作
    /// </summary>
    public interface IOperation
    {
    }
}
