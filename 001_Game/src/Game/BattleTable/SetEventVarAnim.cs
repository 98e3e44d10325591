/*
 * Applies a change to another event's variable on that event's animation. It waits while that
 * animation reports isVarChanged, then sets the named variable to the new value; without such an
 * animation nothing happens.
 */
using System.Collections;
using TouhouCardEngine;
using TouhouHeartstone;

namespace Game.BattleTable
{
    class SetEventVarAnim : EventAnimation<SetEventVarEventDefine>
    {
        public override IEnumerator logicUpdate(BattleTableManager table)
        {
            var triggerEvent = eventArg.getVar<IEventArg>("事件");
            string varName = eventArg.getVar<string>("事件变量名");
            var valueAfter = eventArg.getVar<object>("值");

            var triggerAnim = table.getAnimOfEvent(triggerEvent);
            if(triggerAnim != null)
            {
                while (triggerAnim.isVarChanged())
                    yield return null;
                triggerAnim.setVar(varName, valueAfter);
            }

        }

        public override bool continueNextGroup(AnimationGroup nextGroup) => true;
    }
}
