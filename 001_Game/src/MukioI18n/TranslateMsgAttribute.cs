using System;

namespace MukioI18n
{
    /// <summary>
    /// Marks a const string as a message to translate: comment tells translators what it is,
    /// context tells apart equal texts that translate differently. Metadata only.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class TranslateMsgAttribute : Attribute
    {
        public string comment { get; }
        public string context { get; }

        public TranslateMsgAttribute(string comment = null, string context = null)
        {
            this.comment = comment;
            this.context = context;
        }
    }
}
