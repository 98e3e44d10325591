/*
 * Defines PileName and TypeName as string-valued wrappers over NodeConstProxyString, each with an
 * explicit cast from string.
 */
using BJSYGameCore;
using NitoriNetwork.Common;
using System;
using TouhouCardEngine;
using UnityEngine;

namespace Game
{
    #region PileName
    public class PileName : NodeConstProxyString
    {
        /// <summary>
        /// Each cast creates a new instance around the given string.
        /// </summary>
        public static explicit operator PileName(string str) => new PileName(str);
        public PileName(string name) : base(name)
        {
        }
    }
    #endregion
    #region TypeName
    //CardInfo中的typeName应当由脚本ScriptMachine的宿主给出，并非由脚本决定
    [Serializable]
    public class TypeName : NodeConstProxyString
    {
        public static explicit operator TypeName(string str) => new TypeName(str);

        public TypeName(string value) : base(value)
        {
        }
    }
    #endregion
}
