using System;

namespace NitoriNetwork.Common
{
    /// <summary>
    /// 一个等待远端回复的操作
    /// </summary>
    public interface IOperation
    {
        int id { get; }
        string name { get; }
        void setResult(object obj);
        void setException(Exception e);
        void setCancel();
    }
}
