/*
 * Extension methods that pick recorded events by how many turns back they happened, counting turns
 * by TurnStartEventDefine events while walking the record from newest to oldest.
 */
using BJSYGameCore;
using MessagePack;
using System.Collections.Generic;
using System.Linq;
using TouhouCardEngine;
using TouhouCardEngine.Interfaces;
using TouhouHeartstone;

namespace Game
{
    public static class TriggerManagerHelper
    {
        public static EventArg[] getEventsThisTurn(this ITriggerManager triggers)
        {
            return getEventsInTurnsBefore(triggers, 0, 0);
        }
        /// <summary>
        /// Keeps events whose turn count lies between nearer and farther inclusive, returned oldest
        /// first; entries that are not EventArg are skipped and not counted. With both 0, the walk
        /// keeps everything back to and including the latest turn-start event, then stops at the
        /// event before it.
        /// </summary>
        public static EventArg[] getEventsInTurnsBefore(this ITriggerManager triggers, int farther, int nearer)
        {
            //默认farther和nearer都为0表示这回合内发生的事情
            IEventArg[] events = triggers.getRecordedEvents(false, false);
            var result = new List<EventArg>();
            int turnCounter = 0;
            for (int i = events.Length - 1; i >= 0; i--)
            {
                var evt = events[i] as EventArg;
                if (evt != null)
                {
                    if (turnCounter >= nearer && turnCounter <= farther)
                    {
                        result.Insert(0, evt);
                    }
                    // The first event seen once turnCounter exceeds farther is not kept;
                    // the loop stops at it.
                    if (turnCounter > farther)
                    {
                        break;
                    }
                    if (evt.define is TurnStartEventDefine)
                    {
                        turnCounter += 1;
                    }
                }
            }
            return result.ToArray();
        }
    }

    public class EventRecordNodeConversion
    {
        public int source;
        public int target;
        public string sourceInput;
        public string targetInput;
        public string sourceOutput;
        public string targetOutput;
    }
}
