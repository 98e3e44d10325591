/*
 * Stores a target checker as its target type and error tip, copied out by the constructor and
 * rebuilt by toTargetChecker.
 */
using System;
using MessagePack;
using TouhouCardEngine;

namespace Game
{
    /// <summary>
    /// 可序列化目标检测器。condition is the older layout, read only from old json files.
    /// </summary>
    [Serializable]
    [MessagePackObject]
    public class SerializableTargetChecker
    {
        [Key(0)]
        public string targetType;
        [Key(1)]
        public string errorTip;
        /// <summary>
        /// IgnoreMember keeps this field out of MessagePack data, and neither conversion reads or
        /// writes it.
        /// </summary>
        [IgnoreMember, Obsolete]
        public SerializableActionValueRef condition;

        public SerializableTargetChecker()
        {
        }

        public SerializableTargetChecker(TargetChecker checker)
        {
            targetType = checker.targetType;
            errorTip = checker.errorTip;
        }

        public TargetChecker toTargetChecker()
        {
            return new TargetChecker(targetType, errorTip);
        }
    }
}
