/*
 * Converts a flow value to T and reports success: null succeeds and gives default(T), and a flow
 * conversion counts only when its result really is a T.
 */
namespace TouhouCardEngine
{
    /// <summary>
    /// 把流程中的值转换为需要的类型
    /// </summary>
    public static class FlowConvert
    {
        /// <summary>
        /// 值为空、已是该类型，或流程的转换能把它转为该类型时成功
        /// </summary>
        public static bool tryConvertType<T>(Flow flow, object value, out T result)
        {
            result = default;
            if (value == null)
                return true;
            if (value is T t)
            {
                result = t;
                return true;
            }
            if (flow.tryConvert(value, typeof(T), out var converted) && converted is T c)
            {
                result = c;
                return true;
            }
            return false;
        }
    }
}
