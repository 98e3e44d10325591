/*
 * Registers the value types a node graph can carry: each entry pairs a .NET type with a display
 * name, a colour and a flag saying whether it can be a port type. The lookups all scan one static
 * table in declaration order, so that order decides which colour a type gets and what index each
 * port type has. Name lookups accept a type's short or full name, and `getTypeByName` also accepts
 * the array form. Port-type indices count only flagged entries, so `getPortTypeIndexByName` and
 * `getPortTypeAt` must agree on that order to round-trip.
 */
using System;
using System.Linq;
using TouhouCardEngine;
using UnityEngine;
namespace Game
{
    public static class GraphTypes
    {
        /// <summary>
        /// Shared lookup table; reordering, inserting or flipping `portType` on an entry shifts
        /// every port-type index after it and can change which entry `getColorByType` hits first.
        /// Of the entries shown, sixteen have `portType` true, running from `object` through
        /// `EventArg`; `float`, `char` and `EventRecord` sit among them but are left out of the
        /// port list.
        /// </summary>
        private static GraphTypeInfo[] _graphTypeInfos = new GraphTypeInfo[]
               {
                new GraphTypeInfo() { type=typeof(object),typeName= "任意类型",portType=true,color=new Color(1f,1f,1f,1f)},

                new GraphTypeInfo() { type=typeof(int),typeName= "整数",portType=true,color=new Color(0.2f,1f,0.2f,1f)},
                new GraphTypeInfo() { type=typeof(bool),typeName= "真值",portType=true,color=new Color(0.6f,1f,0.8f,1f)},
                new GraphTypeInfo() { type=typeof(string),typeName= "文本",portType=true,color=new Color(0.7f,0.8f,0.2f,1f)},
                new GraphTypeInfo() { type=typeof(Array),typeName= "集合",portType=true,color=new Color(0.8f,0.8f,0.8f,1f)},
                new GraphTypeInfo() { type=typeof(GraphMap),typeName= "映射集合",portType=true,color=new Color(0.8f,0.6f,0.5f,1f)},
                new GraphTypeInfo() { type=typeof(Pair),typeName= "映射",portType=true,color=new Color(0.8f,0.6f,0.6f,1f)},

                new GraphTypeInfo() { type=typeof(float),typeName= "实数",portType=false,color=new Color(0.4f,1f,0.6f,1f)},
                new GraphTypeInfo() { type=typeof(char),typeName= "字符",portType=false,color=new Color(0.5f,0.8f,0.2f,1f)},
                
                new GraphTypeInfo() { type=typeof(Player),typeName= "玩家",portType=true,color=new Color(0.8f,0.2f,1f,1f)},
                new GraphTypeInfo() { type=typeof(Pile),typeName= "牌堆",portType=true,color=new Color(0.6f,0.2f,1f,1f)},
                new GraphTypeInfo() { type=typeof(CardDefine),typeName= "卡牌定义",portType=true,color=new Color(0.1f,0.4f,0.8f,1f)},
                new GraphTypeInfo() { type=typeof(Card),typeName= "卡牌",portType=true,color=new Color(0.2f,0.6f,1f,1f)},
                new GraphTypeInfo() { type=typeof(CardSnapshot),typeName= "卡牌快照",portType=true,color=new Color(0.5f,0.6f,7f,1f)},
                new GraphTypeInfo() { type=typeof(BuffDefine),typeName= "增益定义",portType=true,color=new Color(0.1f,0.5f,0.6f,1f)},
                new GraphTypeInfo() { type=typeof(Buff),typeName= "增益",portType=true,color=new Color(0.2f,0.8f,1f,1f)},
                new GraphTypeInfo() { type=typeof(Effect),typeName= "效果",portType=true,color=new Color(0.2f,1f,1f,1f)},
                new GraphTypeInfo() { type=typeof(EventArg),typeName= "事件",portType=true,color=new Color(1f,1f,0.2f,1f)},
                new GraphTypeInfo() { type=typeof(EventRecord),typeName= "事件记录",portType=false,color=new Color(0.9f,0.9f,0.4f,1f)},

                new GraphTypeInfo() { type=typeof(CardPropertyGetterName),typeName= "卡牌属性名（获取）",portType=false,color=new Color(0.7f,0.8f,0.2f,1f)},
                new GraphTypeInfo() { type=typeof(CardPropertySetterName),typeName= "卡牌属性名（设置）",portType=false,color=new Color(0.7f,0.8f,0.2f,1f)},
                new GraphTypeInfo() { type=typeof(CardDefinePropertyGetterName),typeName= "卡牌定义属性名（获取）",portType=false,color=new Color(0.7f,0.8f,0.2f,1f)},
                new GraphTypeInfo() { type=typeof(EffectTag),typeName= "效果标签",portType=false,color=new Color(0.7f,0.8f,0.2f,1f)},
                new GraphTypeInfo() { type=typeof(EventVarName),typeName= "事件变量名",portType=false,color=new Color(0.7f,0.8f,0.2f,1f)},
                new GraphTypeInfo() { type=typeof(PileName),typeName= "牌堆名",portType=false,color=new Color(0.7f,0.8f,0.2f,1f)},
                new GraphTypeInfo() { type=typeof(KeywordName),typeName= "关键词",portType=false,color=new Color(0.7f,0.8f,0.2f,1f)},
                new GraphTypeInfo() { type=typeof(CardTagName),typeName= "卡牌标签",portType=false,color=new Color(0.7f,0.8f,0.2f,1f)},
                new GraphTypeInfo() { type=typeof(CardType),typeName= "卡牌类型",portType=false,color=new Color(0.7f,0.8f,0.2f,1f)},
                new GraphTypeInfo() { type=typeof(EventReference),typeName= "事件类型",portType=false,color=new Color(1f,1f,0.2f,1f)},
                new GraphTypeInfo() { type=typeof(CardPoolIDProxy),typeName= "卡池引用",portType=false,color=new Color(0.1f,0.5f,0.1f,1f)},

                new GraphTypeInfo() { type=typeof(Rule),typeName= "规则",portType=false,color=new Color(0.2f,0.2f,0.6f,1f)},
                new GraphTypeInfo() { type=typeof(CardEngine),typeName= "游戏",portType=false,color=new Color(0.2f,0.2f,1f,1f)},
                new GraphTypeInfo() { type=typeof(DefineReference),typeName= "卡牌定义引用",portType=false,color=new Color(0.1f,0.3f,0.6f,1f)},
                new GraphTypeInfo() { type=typeof(PileNameCollection),typeName= "牌堆名集合",portType=false,color=new Color(0.2f,0.1f,0.6f,1f)},
                new GraphTypeInfo() { type=typeof(PileNameRange),typeName= "牌堆名范围",portType=false,color=new Color(0.2f,0.1f,0.6f,1f)},
                new GraphTypeInfo() { type=typeof(EffectTagCollection),typeName= "效果标签集合",portType=false,color=new Color(0.2f,0.5f,0.5f,1f)},

                new GraphTypeInfo() { type=typeof(PropModifier),typeName= "属性修改器",portType=false,color=new Color(1f,0.2f,0.8f,1f)},
                new GraphTypeInfo() { type=typeof(TriggerGraph),typeName= "触发器",portType=false,color=new Color(1f,0.8f,0.2f,1f)},
                new GraphTypeInfo() { type=typeof(TargetChecker),typeName= "目标检测器",portType=false,color=new Color(1f,0.6f,0.2f,1f)},
                new GraphTypeInfo() { type=typeof(NodeValueRef),typeName= "动作值",portType=false,color=new Color(1f,0.4f,0.2f,1f)},
                new GraphTypeInfo() { type=typeof(ActionDefine),typeName= "动作定义",portType=false,color=new Color(0.6f,0.1f,0.1f,1f)},
                new GraphTypeInfo() { type=typeof(ActionNode),typeName= "动作",portType=false,color=new Color(1f,0.2f,0.2f,1f)}
               };

        /// <summary>
        /// Hands out the table itself rather than a copy, so writing into the returned array
        /// changes every later lookup.
        /// </summary>
        public static GraphTypeInfo[] getAllTypeInfos()
        {
            return _graphTypeInfos;
        }

        /// <summary>
        /// Each entry is tried as the element type and then as its one-dimensional array type. For
        /// example, "Int32" matches `int` directly, while "Int32[]" or "System.Int32[]" fails that
        /// test and matches `typeof(int).MakeArrayType()`. Unlike `getPortTypeByName`, this also
        /// searches non-port entries and throws instead of returning null.
        /// </summary>
        public static Type getTypeByName(string name)
        {
            for (int i = 0; i < _graphTypeInfos.Length; ++i)
            {
                var type = _graphTypeInfos[i].type;
                if (type.Name == name || type.FullName == name)
                {
                    return type;
                }
                var arrayType = type.MakeArrayType();
                if (arrayType.Name == name || arrayType.FullName == name)
                {
                    return arrayType;
                }
            }
            throw new ArgumentException($"不存在名为{name}的类型");
        }

        /// <summary>
        /// An exact match or any subtype of a listed type takes that entry's colour, and the first
        /// match in table order wins. For example, `int[]` is not `object`, `int`, `bool` or
        /// `string`, but `Array` is assignable from it, so it gets the `Array` grey. Types with no
        /// match fall back to red.
        /// </summary>
        public static Color getColorByType(Type type)
        {
            for (int i = 0; i < _graphTypeInfos.Length; ++i)
            {
                // `object` only matches exactly, because every type is assignable to `object` and
                // that first entry would otherwise give every type white.
                if (_graphTypeInfos[i].type == type ||
                    (_graphTypeInfos[i].type != typeof(object) && _graphTypeInfos[i].type.IsAssignableFrom(type)))
                {
                    return _graphTypeInfos[i].color;
                }
            }
            return Color.red;
        }

        /// <summary>
        /// LINQ builds a new filtered array on each call, in table order, so its positions are the
        /// indices used by `getPortTypeAt`.
        /// </summary>
        public static GraphTypeInfo[] getAllPortTypeInfos()
        {
            return _graphTypeInfos.Where(i => i.portType).ToArray();
        }

        /// <summary>
        /// Only flagged entries are searched and array names are not expanded, so a non-port type
        /// or a name such as "Int32[]" returns null instead of throwing.
        /// </summary>
        public static Type getPortTypeByName(string typeName)
        {
            for (int i = 0; i < _graphTypeInfos.Length; ++i)
            {
                var graphTypeInfo = _graphTypeInfos[i];
                if (graphTypeInfo.portType)
                {
                    if (graphTypeInfo.type.Name == typeName ||
                        graphTypeInfo.type.FullName == typeName)
                    {
                        return graphTypeInfo.type;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// `i` is raised only for port entries before the name test, so a port type that matches
        /// gets its position in the port-only list. For example, "Player" returns 7, because
        /// `float` and `char` come before it but are not counted.
        /// </summary>
        public static int getPortTypeIndexByName(string typeName)
        {
            int i = -1;
            for (int j = 0; j < _graphTypeInfos.Length; ++j)
            {
                var graphTypeInfo = _graphTypeInfos[j];
                if (graphTypeInfo.portType)
                {
                    i++;
                }
                if (graphTypeInfo.type.Name == typeName || graphTypeInfo.type.FullName == typeName)
                {
                    return i;
                }
            }
            return i;
        }
        /// <summary>
        /// This is the inverse of the index lookup: flagged entries are counted from zero until the
        /// count equals `index`. Index 7 skips `float` and `char` and returns `Player`. An index at
        /// or above the number of port entries, or a negative one, throws.
        /// </summary>
        public static Type getPortTypeAt(int index)
        {
            int i = 0;
            for (int j = 0; j < _graphTypeInfos.Length; ++j)
            {
                var graphTypeInfo = _graphTypeInfos[j];
                if (graphTypeInfo.portType)
                {
                    if (i == index)
                    {
                        return graphTypeInfo.type;
                    }
                    i++;
                }
            }
            throw new IndexOutOfRangeException($"无法找到索引{index}对应变量类型");
        }
    }
}
