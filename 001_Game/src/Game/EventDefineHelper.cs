/*
 * Extension methods that let the editor move between lists of EventDefine or EventTriggerTime and
 * their names, indexes and translated labels. Index lookups return -1 when nothing matches, name
 * lookups also accept a define's obsoleteNames, and the editor labels come from
 * MainManager.eventManager.
 */
using BJSYGameCore;
using MessagePack;
using System;
using System.Collections.Generic;
using System.Linq;
using TouhouCardEngine;
using TouhouCardEngine.Interfaces;

namespace Game
{
    public static class EventDefineHelper
    {
        /// <summary>
        /// Zero-based position of the first define whose eventName matches exactly; obsolete names
        /// are not checked here, unlike FindEventDefine.
        /// </summary>
        public static int getEventTypeIndex(this IEnumerable<EventDefine> list, string eventName)
        {
            int i = 0;
            foreach (var define in list)
            {
                if (define.eventName == eventName)
                {
                    return i;
                }
                i += 1;
            }
            return -1;
        }

        /// <summary>
        /// ElementAt throws for an index outside the sequence, so a -1 from getEventTypeIndex must
        /// not be passed back in.
        /// </summary>
        public static string getEventTypeNameByIndex(this IEnumerable<EventDefine> list, int index)
        {
            return list.ElementAt(index).eventName;
        }

        public static string[] getEventTypeNames(this IEnumerable<EventDefine> list)
        {
            return list.Select(e => e.eventName).ToArray();
        }

        public static EventDefine FindEventDefine(this IEnumerable<EventDefine> list, string eventTypeName)
        {
            // The first define in enumeration order whose current name or any obsolete name equals
            // the argument wins; null when none does.
            return list.FirstOrDefault(e => e.eventName == eventTypeName || (e.obsoleteNames != null && e.obsoleteNames.Contains(eventTypeName)));
        }

        public static EventDefine FindEventDefine(this IEnumerable<EventDefine> list, EventReference eventRef)
        {
            // A current name must match together with cardPoolId, but an obsolete name matches on
            // its own, whatever pool the define belongs to.
            return list.FirstOrDefault(e => (e.cardPoolId == eventRef.cardPoolId && e.eventName == eventRef.eventName) ||
                (e.obsoleteNames != null && e.obsoleteNames.Contains(eventRef.eventName)));
        }

        public static EventTriggerTime getEventTriggerTimeByName(this IEnumerable<EventDefine> list, string triggerTimeName)
        {
            // Both searches run in full, then the before form takes priority: if a name matches
            // one define's before name and another's after name, the before trigger time is
            // returned. Null when neither matches.
            EventDefine eventBefore = list.FirstOrDefault(e => (EventHelper.getNameBefore(e.eventName) == triggerTimeName) || (e.obsoleteNames != null && e.obsoleteNames.Any(n => EventHelper.getNameBefore(n) == triggerTimeName)));
            EventDefine eventAfter = list.FirstOrDefault(e => (EventHelper.getNameAfter(e.eventName) == triggerTimeName) || (e.obsoleteNames != null && e.obsoleteNames.Any(n => EventHelper.getNameAfter(n) == triggerTimeName)));
            if (eventBefore != null)
            {
                return new EventTriggerTime(eventBefore, EventTriggerTimeType.before);
            }
            else if (eventAfter != null)
            {
                return new EventTriggerTime(eventAfter, EventTriggerTimeType.after);
            }
            return null;
        }

        public static EventTriggerTime[] getEventTriggerTimes(this IEnumerable<EventDefine> list)
        {
            // Two entries per define, before then after, so a list of 3 defines gives 6 trigger
            // times in that order.
            var result = new List<EventTriggerTime>();
            foreach (var define in list)
            {
                result.Add(new EventTriggerTime(define, EventTriggerTimeType.before));
                result.Add(new EventTriggerTime(define, EventTriggerTimeType.after));
            }
            return result.ToArray();
        }

        public static string[] getEventTypeNamesForEditor(this IEnumerable<EventDefine> list, MainManager main)
        {
            var eventManager = main.eventManager;
            return list.Select(e => eventManager.translateEventDefineNameForEditor(e)).ToArray();
        }

        /// <summary>
        /// Uses the == operator of EventTriggerTime for the match and returns -1 when no element is
        /// equal.
        /// </summary>
        public static int getEventTriggerTimeIndex(this IEnumerable<EventTriggerTime> list, EventTriggerTime triggerTime)
        {
            int i = 0;
            foreach (var define in list)
            {
                if (define == triggerTime)
                {
                    return i;
                }
                i += 1;
            }
            return -1;
        }

        public static string[] getEventTriggerTimeNames(this IEnumerable<EventTriggerTime> list)
        {
            return list.Select(e => e.getTimeName()).ToArray();
        }

        public static string[] getEventTriggerTimeNamesForEditor(this IEnumerable<EventTriggerTime> list, MainManager main)
        {
            var eventManager = main.eventManager;
            return list.Select(e => eventManager.translateEventTriggerTimeNameForEditor(e)).ToArray();
        }
    }
}
