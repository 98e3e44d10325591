using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Game;
using TouhouCardEngine;

namespace UI
{
    /// <summary>
    /// Conversions between the editor's node value types and the CLR types of node values, and
    /// the default value of each node value type.
    /// </summary>
    public static class NodeValueTypeHelper
    {
        private static readonly Dictionary<Type, ActionNodeValueType> valueTypes = new Dictionary<Type, ActionNodeValueType>
        {
            { typeof(object), ActionNodeValueType.any },
            { typeof(int), ActionNodeValueType.integer },
            { typeof(float), ActionNodeValueType.real },
            { typeof(bool), ActionNodeValueType.boolean },
            { typeof(string), ActionNodeValueType.text },
            { typeof(PileNameCollection), ActionNodeValueType.pileNameCollection },
            { typeof(PileNameRange), ActionNodeValueType.pileNameRange },
            { typeof(EffectTagCollection), ActionNodeValueType.effectTagCollection },
            { typeof(ActionNode), ActionNodeValueType.actionNode },
            { typeof(DefineReference), ActionNodeValueType.cardReference },
            { typeof(CardPoolIDProxy), ActionNodeValueType.cardPoolReference },
            { typeof(KeywordName), ActionNodeValueType.keyword },
            { typeof(CardTagName), ActionNodeValueType.cardTag },
            { typeof(KeywordCollection), ActionNodeValueType.keywordCollection },
            { typeof(TouhouHeartstone.CardTagCollection), ActionNodeValueType.cardTagCollection },
            { typeof(EffectTag), ActionNodeValueType.effectTag },
            { typeof(EventReference), ActionNodeValueType.eventReference },
            { typeof(EventTriggerTime), ActionNodeValueType.eventTriggerTime },
            { typeof(CardPropertySetterName), ActionNodeValueType.cardPropertyNameSet },
            { typeof(CardPropertyGetterName), ActionNodeValueType.cardPropertyNameGet },
            { typeof(CardDefinePropertySetterName), ActionNodeValueType.cardDefinePropertyNameSet },
            { typeof(CardDefinePropertyGetterName), ActionNodeValueType.cardDefinePropertyNameGet },
            { typeof(PileName), ActionNodeValueType.pileName },
            { typeof(EventVarName), ActionNodeValueType.eventVarName },
            { typeof(BuffReference), ActionNodeValueType.buffReference },
            { typeof(TypeName), ActionNodeValueType.type },
            { typeof(CardType), ActionNodeValueType.cardType },
            { typeof(Pair), ActionNodeValueType.pair },
        };
        /// <summary>
        /// What a value of the "any" type may be set to, in the order the type choice lists them.
        /// </summary>
        private static readonly ActionNodeValueType[] anyAssignableTypes =
        {
            ActionNodeValueType.any, ActionNodeValueType.pair, ActionNodeValueType.boolean, ActionNodeValueType.integer,
            ActionNodeValueType.text, ActionNodeValueType.keyword, ActionNodeValueType.cardTag,
            ActionNodeValueType.cardReference, ActionNodeValueType.cardPoolReference, ActionNodeValueType.buffReference,
            ActionNodeValueType.pileNameCollection, ActionNodeValueType.keywordCollection, ActionNodeValueType.cardTagCollection,
        };

        private static Type getClrType(NodeValueType type)
        {
            var elementType = valueTypes.FirstOrDefault(p => p.Value == type.type).Key ?? typeof(object);
            for (int i = 0; i < type.arrayLevel; i++)
                elementType = elementType.MakeArrayType();
            return elementType;
        }
        /// <summary>
        /// The node value type of values of a CLR type; an array type gives one array level more
        /// than its element type.
        /// </summary>
        public static NodeValueType getNodeValueType(Type type)
        {
            tryGetValueTypeByType(type, out var valueType);
            return valueType;
        }

        /// <summary>
        /// Like getNodeValueType, but false for a type with no node value type.
        /// </summary>
        public static bool tryGetValueTypeByType(Type type, out NodeValueType valueType)
        {
            if (type == typeof(Array))
            {
                valueType = new NodeValueType(ActionNodeValueType.any, 1);
                return true;
            }
            if (type.IsArray && tryGetValueTypeByType(type.GetElementType(), out var elementType))
            {
                valueType = new NodeValueType(elementType.type, elementType.arrayLevel + 1);
                return true;
            }
            if (type.IsEnum)
            {
                valueType = new NodeValueType(ActionNodeValueType.enumValue);
                return true;
            }
            var found = valueTypes.TryGetValue(type, out var t);
            valueType = new NodeValueType(t);
            return found;
        }

        /// <summary>
        /// The value a new value of the type starts with (an empty array for array types).
        /// </summary>
        public static object getDefaultValue(this NodeValueType type)
        {
            if (type.isArray())
                return Array.CreateInstance(getClrType(getElementType(type)), 0);
            switch (type.type)
            {
                case ActionNodeValueType.text:
                    return string.Empty;
                case ActionNodeValueType.cardReference:
                    return new DefineReference(0, 0);
                case ActionNodeValueType.buffReference:
                    return new BuffReference(0, 0);
                case ActionNodeValueType.cardPoolReference:
                    return new CardPoolIDProxy(0);
            }
            var clrType = getClrType(type);
            if (clrType.IsValueType)
                return Activator.CreateInstance(clrType);
            if (typeof(NodeConstProxyString).IsAssignableFrom(clrType))
                return Activator.CreateInstance(clrType, string.Empty);
            if (typeof(IList).IsAssignableFrom(clrType))
                return Activator.CreateInstance(clrType);
            return null;
        }

        /// <summary>
        /// The type of the elements of an array type: the same type with one array level less.
        /// </summary>
        public static NodeValueType getElementType(NodeValueType type)
        {
            return new NodeValueType(type.type, Math.Max(0, type.arrayLevel - 1));
        }

        /// <summary>
        /// The type a value is edited as where values of the given type may be assigned: the
        /// value's own type when it is one of the assignable types, else the given type.
        /// </summary>
        public static NodeValueType getAssignableValueTypeByValue(NodeValueType type, object value)
        {
            var types = getAssignableValueTypes(type);
            if (value == null || types == null)
                return type;
            var valueType = getNodeValueType(value.GetType());
            return types.Contains(valueType) ? valueType : type;
        }

        /// <summary>
        /// The types whose values may be assigned where the given type is expected, for the type
        /// choice of a value field; null when there is no choice.
        /// </summary>
        public static NodeValueType[] getAssignableValueTypes(NodeValueType type)
        {
            if (type.isArray() || type.type != ActionNodeValueType.any)
                return null;
            return anyAssignableTypes.Select(t => new NodeValueType(t)).ToArray();
        }
    }
}
