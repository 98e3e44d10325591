using System;

namespace TouhouCardEngine
{
    /// <summary>
    /// 端口的定义：类型、名称、显示名称，以及是否是可变参数（params）和常量。
    /// 控制端口的类型是ControlInput或ControlOutput。
    /// </summary>
    public class PortDefine
    {
        public PortDefine(Type type, string name, string displayName, bool isParams, bool isConst, string[] displayNameArgs = null, IPortMeta[] metas = null)
        {
            this.type = type;
            this.name = name;
            this.displayName = displayName;
            this.isParams = isParams;
            this.isConst = isConst;
            this.displayNameArgs = displayNameArgs;
            this.metas = metas;
        }
        public static PortDefine Value(Type type, string name, string displayName = null, bool isParams = false)
        {
            return new PortDefine(type, name, displayName, isParams, false);
        }
        /// <summary>
        /// The display name, or the name when there is none.
        /// </summary>
        public string getDisplayName()
        {
            return string.IsNullOrEmpty(displayName) ? name : displayName;
        }
        /// <summary>
        /// Whether a value of type from can be given to a port of type to, directly or through a
        /// registered conversion.
        /// </summary>
        public static bool CanTypeConvert(Type from, Type to)
        {
            if (from == null || to == null)
                return false;
            // A control output leads to a control input.
            if (typeof(ControlOutput).IsAssignableFrom(from) && typeof(ControlInput).IsAssignableFrom(to))
                return true;
            // A port that takes a value reference connects to outputs of the referenced type.
            from = NodeValueRef.getValueType(from) ?? from;
            to = NodeValueRef.getValueType(to) ?? to;
            // An object or a base type may hold a value of the other type when the graph runs.
            if (to.IsAssignableFrom(from) || from.IsAssignableFrom(to))
                return true;
            if (to.IsArray && (from.IsArray || from == typeof(Array)))
                return from == typeof(Array) || CanTypeConvert(from.GetElementType(), to.GetElementType());
            if (isNumber(from) && isNumber(to))
                return true;
            return Flow.canConvert(from, to);
        }
        private static bool isNumber(Type type)
        {
            return type.IsEnum || (type.IsPrimitive && type != typeof(bool) && type != typeof(char));
        }
        /// <summary>
        /// The arguments that fill the display name's format; never null.
        /// </summary>
        public string[] getDisplayNameArgs()
        {
            return displayNameArgs ?? Array.Empty<string>();
        }
        /// <summary>
        /// Control ports (of type ControlInput or ControlOutput) are Control, the others Value.
        /// </summary>
        public PortType GetPortType()
        {
            if (type != null && (typeof(ControlInput).IsAssignableFrom(type) || typeof(ControlOutput).IsAssignableFrom(type)))
                return PortType.Control;
            return PortType.Value;
        }
        public override string ToString() => $"{name}({type?.Name})";
        public Type type { get; }
        public string name { get; }
        public string displayName { get; }
        public bool isParams { get; }
        public bool isConst { get; }
        /// <summary>
        /// Extra information for the editor (e.g. the event type of an event port); may be null.
        /// </summary>
        public IPortMeta[] metas { get; }
        private string[] displayNameArgs;
    }
}
