using System;

namespace BJSYGameCore.AutoCompo
{
    /// <summary>
    /// Marks a UI class or a field bound to a part of it: id names the part, path is the child
    /// path the field is found at (as TransformHelper.findByPath reads it).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Field, AllowMultiple = false)]
    public class AutoCompoAttribute : Attribute
    {
        public int id { get; }
        public string path { get; }

        public AutoCompoAttribute(int id, string path = null)
        {
            this.id = id;
            this.path = path;
        }
    }
}
