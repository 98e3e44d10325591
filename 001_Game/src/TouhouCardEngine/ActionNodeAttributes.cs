/*
 * Attributes that turn static methods into action node defines and describe each parameter or
 * return value as a port. There is also a base attribute for extra editor port data, and an
 * attribute that lists the child event types of an event define class. These attributes hold no
 * logic beyond storing their constructor arguments.
 */
using System;

namespace TouhouCardEngine
{
    /// <summary>
    /// 标记一个静态方法是动作节点，记录节点的ID、分类、编辑器名称、种类和过时的名称。
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = false)]
    public class ActionNodeMethodAttribute : Attribute
    {
        /// <summary>
        /// Any string arguments after type are collected into obsoleteNames. An explicit null is
        /// stored as an empty array, so the property is never null.
        /// </summary>
        public ActionNodeMethodAttribute(int defineId, string category, string editorName, NodeDefineType type, params string[] obsoleteNames)
        {
            this.defineId = defineId;
            this.category = category;
            this.editorName = editorName;
            this.type = type;
            this.obsoleteNames = obsoleteNames ?? Array.Empty<string>();
        }
        public int defineId { get; }
        public string category { get; }
        public string editorName { get; }
        public NodeDefineType type { get; }
        public string[] obsoleteNames { get; }
    }
    /// <summary>
    /// 动作节点方法的参数或返回值对应的端口：显示名称，是否是常量、可变参数（params）、输出端口，
    /// 是否不显示输入端口、是否显示省略号、是否是动态端口。
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue, AllowMultiple = false, Inherited = false)]
    public class ActionNodeParamAttribute : Attribute
    {
        /// <summary>
        /// Only displayName is required and every flag defaults to false. So
        /// [ActionNodeParam("整数A")] describes a plain input port, while isParams marks an array
        /// parameter such as the values of logicOperation.
        /// </summary>
        public ActionNodeParamAttribute(string displayName, bool isConst = false, bool isParams = false, bool isOut = false, bool noInput = false, bool show4Dots = false, bool isDynamicPorts = false)
        {
            this.displayName = displayName;
            this.isConst = isConst;
            this.isParams = isParams;
            this.isOut = isOut;
            this.noInput = noInput;
            this.show4Dots = show4Dots;
            this.isDynamicPorts = isDynamicPorts;
        }
        public string displayName { get; }
        public bool isConst { get; }
        public bool isParams { get; }
        public bool isOut { get; }
        public bool noInput { get; }
        public bool show4Dots { get; }
        public bool isDynamicPorts { get; }
    }
    /// <summary>
    /// 给动作节点方法的参数或返回值附加编辑器使用的端口信息。
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue, AllowMultiple = false, Inherited = false)]
    public abstract class NodeParamMetaAttribute : Attribute
    {
        /// <summary>
        /// IPortMeta declares no members, so what a meta carries depends on the concrete type each
        /// derived attribute returns here.
        /// </summary>
        public abstract IPortMeta toPortMeta();
    }
    /// <summary>
    /// 编辑器使用的端口附加信息。
    /// </summary>
    public interface IPortMeta
    {
    }
    /// <summary>
    /// 事件定义类的子事件：执行该事件时可能引发的事件类型。
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class EventChildrenAttribute : Attribute
    {
        /// <summary>
        /// Because Inherited is true, an inheritance-aware attribute lookup on a derived event
        /// define class also finds its base class's children. A null array is stored as an empty
        /// one.
        /// </summary>
        public EventChildrenAttribute(params Type[] childrenTypes)
        {
            this.childrenTypes = childrenTypes ?? Array.Empty<Type>();
        }
        public Type[] childrenTypes { get; }
    }
}
