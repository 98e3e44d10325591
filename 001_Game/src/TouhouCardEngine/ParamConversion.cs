/*
 * Subclasses say which type pairs they handle, then convert a value to the target type.
 */
using System;

namespace TouhouCardEngine
{
    /// <summary>
    /// 节点参数的类型转换，流程在参数类型与端口类型不同时用它转换值。
    /// </summary>
    public abstract class ParamConversion
    {
        public abstract bool canConvert(Type from, Type to);
        public abstract object convert(Flow flow, object input, Type to);
    }
}
