using System;

namespace UI
{
    /// <summary>
    /// Conversions between the editor's node value types and the CLR types of node values, and
    /// the default value of each node value type.
    /// </summary>
    public static class NodeValueTypeHelper
    {
        /// <summary>
        /// The node value type of values of a CLR type; an array type gives one array level more
        /// than its element type.
        /// </summary>
        public static NodeValueType getNodeValueType(Type type)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Like getNodeValueType, but false for a type with no node value type.
        /// </summary>
        public static bool tryGetValueTypeByType(Type type, out NodeValueType valueType)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The value a new value of the type starts with (an empty array for array types).
        /// </summary>
        public static object getDefaultValue(this NodeValueType type)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The type of the elements of an array type: the same type with one array level less.
        /// </summary>
        public static NodeValueType getElementType(NodeValueType type)
        {
            return new NodeValueType(type.type, Math.Max(0, type.arrayLevel - 1));
        }

        /// <summary>
        /// The type a value is edited as where values of the given type may be assigned: the
        /// value's own type when it is one of the assignable types, else the given type.
        /// </summary>
        public static NodeValueType getAssignableValueTypeByValue(NodeValueType type, object value)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The types whose values may be assigned where the given type is expected, for the type
        /// choice of a value field; null when there is no choice.
        /// </summary>
        public static NodeValueType[] getAssignableValueTypes(NodeValueType type)
        {
            throw new NotImplementedException();
        }
    }
}
