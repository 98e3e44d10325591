using System;

namespace UI
{
    /// <summary>
    /// What the create port dialog reports: a new input or output port of an action define.
    /// </summary>
    public struct ActionPortDefineItem
    {
        public ActionPortDefineType portType;
        public string propertyName;
        public Type type;
        public bool isArray;
        /// <summary>
        /// A variable-length input, which must be the last input.
        /// </summary>
        public bool isParams;
    }
}
