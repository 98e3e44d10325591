using System;
using UI;

namespace TouhouCardEngineEditor
{
    /// <summary>
    /// Helpers of the editor collecting the value types of node ports.
    /// </summary>
    public static class ValueTypeCollectorUtility
    {
        /// <summary>
        /// The node value type of values of a CLR type (see NodeValueTypeHelper.getNodeValueType).
        /// </summary>
        public static NodeValueType getNodeValueType(this Type type)
        {
            return NodeValueTypeHelper.getNodeValueType(type);
        }
    }
}
