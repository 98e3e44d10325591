using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace TouhouCardEngine
{
    /// <summary>
    /// 动作定义：节点的ID、名称、分类、种类和端口，以及节点执行时做的事。
    /// cardPoolId为0的是内置动作。
    /// </summary>
    public abstract class ActionDefine
    {
        protected ActionDefine(int defineId, string editorName, params string[] obsoleteNames)
        {
            this.defineId = defineId;
            this.editorName = editorName;
            this.obsoleteNames = obsoleteNames ?? Array.Empty<string>();
        }
        /// <summary>
        /// Runs the node in the flow and returns the control output the flow goes on from (null
        /// ends it).
        /// </summary>
        public abstract Task<ControlOutput> run(Flow flow, Node node);
        public ActionReference getReference()
        {
            return new ActionReference(cardPoolId, defineId);
        }
        /// <summary>
        /// The built-in actions of the assemblies: one for every static method marked with an
        /// ActionNodeMethodAttribute, and one instance of every concrete ActionDefine subclass that
        /// has a parameterless constructor.
        /// </summary>
        public static List<ActionDefine> loadDefinesFromAssemblies(Assembly[] assemblies)
        {
            var defines = new List<ActionDefine>();
            foreach (var assembly in assemblies.Distinct())
            {
                foreach (var type in assembly.GetTypes())
                {
                    foreach (var method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        var attribute = method.GetCustomAttribute<ActionNodeMethodAttribute>();
                        if (attribute != null)
                            defines.Add(new MethodActionDefine(method, attribute));
                    }
                    if (!type.IsAbstract && typeof(ActionDefine).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null)
                        defines.Add((ActionDefine)Activator.CreateInstance(type));
                }
            }
            return defines;
        }
        /// <summary>
        /// The enter and exit ports of an action that the control flow runs.
        /// </summary>
        internal static readonly PortDefine enterPortDefine = PortDefine.Value(typeof(ControlInput), "enter");
        internal static readonly PortDefine exitPortDefine = PortDefine.Value(typeof(ControlOutput), "exit");
        public override string ToString() => $"{editorName}{{{cardPoolId},{defineId}}}";
        public abstract IEnumerable<PortDefine> inputDefines { get; }
        public abstract IEnumerable<PortDefine> outputDefines { get; }
        public long cardPoolId { get; set; }
        public int defineId { get; protected set; }
        public string editorName { get; protected set; }
        public string category { get; protected set; }
        public NodeDefineType type { get; protected set; }
        /// <summary>
        /// Null for an action that is not obsolete; otherwise the message shown for it (may be empty).
        /// </summary>
        public string obsoleteMsg { get; protected set; }
        public string[] obsoleteNames { get; protected set; }
    }
}
