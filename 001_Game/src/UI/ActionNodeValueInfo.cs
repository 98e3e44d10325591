using System;

namespace UI
{
    /// <summary>
    /// A value shown by a value field: its label, the port it belongs to, its type, the value
    /// itself, the type whose values may be assigned to it, and, for enumerations, the names and
    /// values to choose from.
    /// </summary>
    [Serializable]
    public struct ActionNodeValueInfo
    {
        public string name;
        public string portName;
        public NodeValueType type;
        public object value;
        /// <summary>
        /// The type the field lets the value's type be chosen from (see
        /// NodeValueTypeHelper.getAssignableValueTypes).
        /// </summary>
        public NodeValueType assignType;
        public string[] optionalNames;
        public object[] optionalValues;

        public ActionNodeValueInfo(string name, NodeValueType type, object value)
            : this(name, null, type, value, type)
        {
        }

        public ActionNodeValueInfo(string name, NodeValueType type, object value, NodeValueType assignType)
            : this(name, null, type, value, assignType)
        {
        }

        public ActionNodeValueInfo(string name, string portName, NodeValueType type, object value, NodeValueType assignType)
        {
            this.name = name;
            this.portName = portName;
            this.type = type;
            this.value = value;
            this.assignType = assignType;
            optionalNames = null;
            optionalValues = null;
        }

        /// <summary>
        /// An enumeration value, chosen among optionalValues shown as optionalNames.
        /// </summary>
        public ActionNodeValueInfo(string name, string portName, NodeValueType type, object value, string[] optionalNames, object[] optionalValues)
            : this(name, portName, type, value, type)
        {
            this.optionalNames = optionalNames;
            this.optionalValues = optionalValues;
        }
    }
}
