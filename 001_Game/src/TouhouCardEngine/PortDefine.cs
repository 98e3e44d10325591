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
            throw new NotImplementedException();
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
