/*
 * An event define for a buff property change. Its variables are the buff, the property name and
 * the new value.
 */
namespace TouhouCardEngine
{
    /// <summary>
    /// A property of a buff changes.
    /// </summary>
    public class BuffPropertyChangeEventDefine : EventDefine
    {
        public const string VAR_BUFF = "增益";
        public const string VAR_PROP_NAME = "属性名称";
        public const string VAR_VALUE = "值";
        public BuffPropertyChangeEventDefine()
        {
            // The value is declared as object, so a property of any type can travel through this
            // event.
            setVariables(var<Buff>(VAR_BUFF), var<string>(VAR_PROP_NAME), var<object>(VAR_VALUE));
        }
    }
}
