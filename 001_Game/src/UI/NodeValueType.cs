/*
 * Pairs an action node value type with how many array levels wrap it, and compares by both fields,
 * so == and hashing treat equal pairs as the same.
 */
using UnityEngine;

namespace UI
{
    public struct NodeValueType
    {
        public ActionNodeValueType type;
        /// <summary>
        /// Zero means a plain value; each step adds one array level, which isArray checks.
        /// </summary>
        public int arrayLevel;

        public NodeValueType(ActionNodeValueType type)
            : this(type, 0)
        {
        }

        public NodeValueType(ActionNodeValueType type, int arrayLevel)
        {
            this.type = type;
            this.arrayLevel = arrayLevel;
        }

        public bool isArray() => arrayLevel > 0;

        public override bool Equals(object obj)
        {
            if (obj is NodeValueType other)
            {
                return type == other.type && arrayLevel == other.arrayLevel;
            }
            else
            {
                return base.Equals(obj);
            }
        }
        public override int GetHashCode()
        {
            // Mixes both fields, so values that Equals treats as equal share a hash.
            return type.GetHashCode() * 31 + arrayLevel.GetHashCode();
        }

        public static bool operator ==(NodeValueType lhs, NodeValueType rhs)
        {
            return lhs.Equals(rhs);
        }
        public static bool operator !=(NodeValueType lhs, NodeValueType rhs)
        {
            return !(lhs == rhs);
        }
    }
}
