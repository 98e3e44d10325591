/*
 * Wraps a dictionary with object keys so action graphs can hold a map as a value. Keys are matched
 * by their Equals and GetHashCode; a null key throws, as Dictionary does. SetMap overwrites an
 * existing key instead of failing, and the key and value arrays are snapshots taken at call time.
 */
using System.Collections.Generic;
using System.Linq;

namespace TouhouCardEngine
{
    /// <summary>
    /// 动作图中的映射集合：键到值的字典。
    /// </summary>
    public class GraphMap
    {
        public void SetMap(object key, object value)
        {
            _dict[key] = value;
        }
        public bool RemoveMap(object key)
        {
            return _dict.Remove(key);
        }
        public bool HasMap(object key)
        {
            return _dict.ContainsKey(key);
        }
        /// <summary>
        /// Null for a key that is not in the map.
        /// </summary>
        public object GetMapValue(object key)
        {
            // Null also comes back for a key stored with a null value; HasMap tells the two cases
            // apart.
            return _dict.TryGetValue(key, out var value) ? value : null;
        }
        public object[] GetMapKeys()
        {
            return _dict.Keys.ToArray();
        }
        public object[] GetMapValues()
        {
            return _dict.Values.ToArray();
        }
        private Dictionary<object, object> _dict = new Dictionary<object, object>();
    }
}
