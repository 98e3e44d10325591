namespace TouhouCardEngine
{
    /// <summary>
    /// A variable of a happening event is changed.
    /// </summary>
    public class SetEventVarEventDefine : EventDefine
    {
        public const string VAR_EVENT = "事件";
        public const string VAR_VAR_NAME = "事件变量名";
        public const string VAR_VALUE = "值";
        public SetEventVarEventDefine()
        {
            setVariables(var<EventArg>(VAR_EVENT), var<string>(VAR_VAR_NAME), var<object>(VAR_VALUE));
        }
    }
}
