/*
 * Plain data shapes that let parts of an action graph be written either with MessagePack (the
 * classes with integer Key members) or as plain serializable fields, and several of them nest one
 * another: a return reference wraps a value reference, and lists of SerializableActionNode sit
 * inside value references, function nodes, graph info and triggers. Most classes only hold fields.
 * Input default values and port definitions also convert to and from engine types. The value of an
 * input default goes through ObjectProxy in both directions, and a port keeps only the short name
 * of its type and needs a TypeFinder to get it back.
 */
using MessagePack;
using MongoDB.Bson.Serialization.Attributes;
using MukioI18n;
using System;
using System.Collections.Generic;
using Tags;
using TouhouCardEngine;
using static Tags.PropNameTag;
using static Tags.TriggerTag;
using UnityEngine;
using Controllers;
using TouhouCardEngine.Interfaces;

namespace Game
{
    [MessagePackObject]
    [System.Obsolete]
    public class SerializableActionValueRef
    {
        /// <summary>
        /// The Key numbers fix where each member sits in the MessagePack array, so renumbering or
        /// reusing one changes how data that was already written is read.
        /// </summary>
        [Key(0)]
        public int actionNodeId;
        [Key(1)]
        public int index;
        [Key(2)]
        public string eventVarName;
        [Key(3)]
        public int argIndex;
        [Key(4)]
        public List<SerializableActionNode> actionNodeList;
    }
    [System.Serializable]
    [System.Obsolete]
    public class SerializableActionNodeGraphInfo
    {
        public int cardId;
        public int buffId;
        public int effectIndex;
        public string entryType;
        /// <summary>
        /// 所属触发器的index
        /// </summary>
        public int triggerIndex;
        /// <summary>
        /// 自身的actionid与actionphasedefine的id对应，下标为actionid
        /// </summary>
        public int actionDefineId;
        /// <summary>
        /// Both collections start empty instead of null; freeActionNodeList below has no
        /// initializer and, through BsonIgnoreIfNull, is left out of BSON documents while it is
        /// null.
        /// </summary>
        public Dictionary<string, ActionNodeGraphNodeInfo> actionInfoDict = new Dictionary<string, ActionNodeGraphNodeInfo>();
        public List<SerializableActionNode> freeNodeList = new List<SerializableActionNode>();
        [BsonIgnoreIfNull]
        public List<SerializableFreeNode> freeActionNodeList;
    }
    [System.Serializable]
    [MessagePackObject]
    public sealed class SerializableFunctionNode
    {
        [Key(0)]
        public int actionNodeId;
        [Key(1)]
        public SerializableReturnValueRef[] returns;
        [Key(2)]
        public string functionName;
        [Key(3)]
        public object[] consts;
        [Key(4)]
        public List<SerializableActionNode> actionNodeList;
    }
    [System.Serializable]
    [MessagePackObject]
    public class SerializableInputDefaultValue
    {
        [Key(0)]
        public string name;
        [Key(1)]
        public int paramIndex;
        [Key(2)]
        public object value;
        public SerializableInputDefaultValue() { }
        /// <summary>
        /// Name and index are copied as they are, but the value is stored through
        /// ObjectProxy.TryProxy; deserialize undoes this with ObjectProxy.TryConvertBack, so the
        /// two calls must stay paired.
        /// </summary>
        public SerializableInputDefaultValue(InputDefaultValue value)
        {
            name = value.name;
            paramIndex = value.paramIndex;
            this.value = ObjectProxy.TryProxy(value.value);
        }
        public InputDefaultValue deserialize()
        {
            return new InputDefaultValue(name, paramIndex, ObjectProxy.TryConvertBack(value));
        }
    }
    [System.Serializable]
    [MessagePackObject]
    public class SerializablePortDefine
    {
        [Key(0)]
        public string typeName;
        [Key(1)]
        public string name;
        [Key(2)]
        public string displayName;
        [Key(3)]
        public bool isParams;
        public SerializablePortDefine() { }
        /// <summary>
        /// Only Type.Name is kept, without namespace or assembly, and a PortDefine whose type is
        /// null makes this throw a NullReferenceException.
        /// </summary>
        public SerializablePortDefine(PortDefine portDefine)
        {
            typeName = portDefine.type.Name;
            name = portDefine.name;
            displayName = portDefine.displayName;
            isParams = portDefine.isParams;
        }
        /// <summary>
        /// The type is looked up only when typeName is non-empty and a finder is given; otherwise
        /// the port gets a null type, e.g. typeName "Int32" with no finder gives a null type. The
        /// last argument is always false.
        /// </summary>
        public PortDefine ToPortDefine(TypeFinder typeFinder = null)
        {
            return new PortDefine(!string.IsNullOrEmpty(typeName) && typeFinder != null ? typeFinder(typeName) : null, name, displayName, isParams, false);
        }
    }
    [System.Serializable]
    [MessagePackObject]
    [System.Obsolete]
    public class SerializableReturnValueRef
    {
        [Key(0)]
        public SerializableActionValueRef valueRef;
        [Key(1)]
        public int returnIndex;
    }
    [System.Serializable]
    [System.Obsolete]
    public class SerializableTrigger
    {
        public string eventName;
        public SerializableActionValueRef condition;
        public int actionId;
        public List<SerializableTargetChecker> targetCheckerList = new List<SerializableTargetChecker>();
        public List<SerializableActionNode> actionList = new List<SerializableActionNode>();
    }
}
