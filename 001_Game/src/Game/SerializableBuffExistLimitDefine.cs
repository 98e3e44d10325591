/*
 * Serializable form of a buff exist-limit definition, holding a trigger time and a count,
 * converted to and from BuffExistLimitDefine.
 */
using MessagePack;
using System;
using TouhouCardEngine;

namespace Game
{
    [Serializable]
    [MessagePackObject(false)]
    public class SerializableBuffExistLimitDefine
    {
        [IgnoreMember, Obsolete]
        public string eventName;
        [Key(0)]
        public EventTriggerTime triggerTime;
        [Key(1)]
        public int count;


        public SerializableBuffExistLimitDefine()
        {
        }

        public SerializableBuffExistLimitDefine(BuffExistLimitDefine define)
        {
            triggerTime = define.triggerTime;
            count = define.count;
        }

        public BuffExistLimitDefine toDefine()
        {
            // When triggerTime is null, this falls back to building one from the obsolete
            // eventName. IgnoreMember keeps eventName out of MessagePack data, so only other
            // serializers can fill it.
            var time = triggerTime == null ? EventTriggerTime.fromName(0, eventName) : triggerTime;
            return new BuffExistLimitDefine()
            {
                triggerTime = time,
                count = count,
            };
        }
    }
}
