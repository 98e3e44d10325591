using System;

namespace TouhouCardEngine
{
    /// <summary>
    /// 按类型名找到类型，找不到时返回null。
    /// </summary>
    public delegate Type TypeFinder(string typeName);
}
