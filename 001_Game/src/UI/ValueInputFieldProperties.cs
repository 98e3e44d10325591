/*
 * Serializable bag of option data for a value input field, kept mostly as paired Names and Values
 * arrays, plus buff trees, card properties and value type maps. Each static factory returns a
 * struct with only its own arguments set. Every other field keeps the struct default, which is
 * null for all arrays and strings, so a consumer sees null for whatever a factory did not set.
 */
using System;
using Game;
using TouhouCardEngine;
using UI;
using UnityEngine;

namespace UI
{
    [Serializable]
    public struct ValueInputFieldProperties
    {
        /// <summary>
        /// Among the factories, only buffReference sets this.
        /// </summary>
        public string backText;

        public string anyPileName;

        public string[] pileNames;
        public string[] pileValues;
        public string[] keywordNames;
        public string[] keywordValues;
        public string[] cardTagNames;
        public string[] cardTagValues;
        public CardPropertyNameItem[] cardProperties;
        public string[] eventNames;
        public EventReference[] eventValues;
        public string[] eventTriggerTimeNames;
        public EventTriggerTime[] eventTriggerTimeValues;
        public string[] eventVarNameNames;
        public EventVarName[] eventVarNameValues;
        public string[] effectTagNames;
        public string[] effectTagValues;
        /// <summary>
        /// Top-level nodes of BuffReferenceRecursion trees; deeper options live in each node's
        /// children.
        /// </summary>
        public BuffReferenceRecursion[] buffValues;
        public string defaultValueTypeName;
        public ValueTypeNameMap[] valueTypeNames;
        public string[] graphTypeNames;
        public string[] graphTypeValues;
        public string[] cardTypeNames;
        public string[] cardTypeValues;

        /// <summary>
        /// The arrays are stored by reference as given, and nothing here checks that their lengths
        /// match.
        /// </summary>
        public static ValueInputFieldProperties eventReference(string[] eventNames, EventReference[] eventValues)
        {
            return new ValueInputFieldProperties
            {
                eventNames = eventNames,
                eventValues = eventValues
            };
        }

        public static ValueInputFieldProperties eventVar(string[] eventVarNameNames, EventVarName[] eventVarNameValues)
        {
             return new ValueInputFieldProperties
             {
                 eventVarNameNames = eventVarNameNames,
                 eventVarNameValues = eventVarNameValues
             };
        }

        public static ValueInputFieldProperties keyword(string[] keywordNames, string[] keywordValues)
        {
            return new ValueInputFieldProperties
            {
                keywordNames = keywordNames,
                keywordValues = keywordValues
            };
        }

        /// <summary>
        /// The only factory that sets backText alongside its values.
        /// </summary>
        public static ValueInputFieldProperties buffReference(string backText, BuffReferenceRecursion[] buffValues)
        {
            return new ValueInputFieldProperties()
            {
                backText = backText,
                buffValues = buffValues
            };
        }

        /// <summary>
        /// Parameter names differ from the fields: tagNames goes to effectTagNames and tagValues to
        /// effectTagValues.
        /// </summary>
        public static ValueInputFieldProperties effectTag(string[] tagNames, string[] tagValues)
        {
            return new ValueInputFieldProperties()
            {
                effectTagNames = tagNames,
                effectTagValues = tagValues
            };
        }
    }
}
