using System;

namespace UI
{
    /// <summary>
    /// The shown name of a node value type. A struct, so a failed lookup gives a default map whose
    /// name is null.
    /// </summary>
    [Serializable]
    public struct ValueTypeNameMap
    {
        public ActionNodeValueType type;
        public string name;

        public ValueTypeNameMap(ActionNodeValueType type, string name)
        {
            this.type = type;
            this.name = name;
        }
    }
}
