/*
 * Holds the data for one property row: key name, optional label, value type and value, which
 * neither constructor sets.
 */
namespace UI
{
    public class PropertyItemInfo
    {
        public string propertyName;
        public string displayName;
        public NodeValueType type;
        public object value;

        public PropertyItemInfo(string name, NodeValueType type)
        {
            propertyName = name;
            this.type = type;
        }

        public PropertyItemInfo(string name, string displayName, NodeValueType type)
        {
            propertyName = name;
            this.displayName = displayName;
            this.type = type;
        }

        public string getDisplayName()
        {
            // Null or empty display names fall back to the key, so ("hp", "", type) shows "hp".
            if (string.IsNullOrEmpty(displayName))
            {
                return propertyName;
            }

            return displayName;
        }
    }
}
