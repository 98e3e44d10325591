/*
 * When a mission completes, finds the secret shown for the event's card, moves its dummy target to
 * the center display point and plays its mission completed animation. On each frame until that
 * finishes, the secret's card view is refreshed from the snapshot and kept face up.
 */
using System.Collections;
using TouhouCardEngine;
using TouhouCardEngine.Interfaces;
using TouhouCardEngine.Shared;
using TouhouHeartstone;
using UnityEngine;

namespace Game.BattleTable
{
    public class MissionTriggerAnim : EventAnimation<MissionCompleteEventDefine>
    {
        public override IEnumerator logicUpdate(BattleTableManager table)
        {
            var card = table.getEventCardSnapshot(eventArg, "卡牌");
            // If no secret matches the card, the coroutine ends at once and nothing plays.
            if (table.tryGetSecret(card, out var secret))
            {
                secret.dummyTarget.position = table.table.CenterDisplayTransform.position;

                AnimAnim anim = null;
                while (!SimpleAnimHelper.update(table, ref anim, secret.onMissionCompleted, secret.animator, _deltaTime))
                {
                    table.setCard(secret.card, card);
                    secret.card.setFaceup(true, true);
                    yield return null;
                }
            }
        }

        public MissionTriggerAnim()
        {

        }
    }
}
