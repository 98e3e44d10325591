/*
 * Plays a card's set-define animation after the card's display is refreshed from the event
 * snapshot. The card's UI is looked up as servant, master, item, secret, skill and hand, in that
 * order. The first match supplies both the animation and its animator. When no UI holds the card,
 * or either part is missing, only the refresh happens.
 */
using System.Collections;
using Game.BattleTable.TokenAnim;
using TouhouCardEngine;
using TouhouHeartstone;
using UI;

namespace Game.BattleTable
{
    class SetDefineAnim : EventAnimation<SetCardDefineEventDefine>
    {
        public override IEnumerator logicUpdate(BattleTableManager table)
        {
            var cardShot = table.getEventCardSnapshot(eventArg, "卡牌");
            SimpleAnim anim = null;
            UnityEngine.Animator animator = null;

            if (table.tryGetServant(cardShot, out var servant))
            {
                anim = servant.onSetDefine;
                animator = servant.animator;
            }
            else if(table.tryGetMaster(cardShot,out var master))
            {
                anim = master.onSetDefine;
                animator = master.animator;
            }
            else if(table.tryGetItem(cardShot, out var item))
            {
                anim = item.onSetDefine;
                animator = item.animator;
            }
            else if(table.tryGetSecret(cardShot, out var secret))
            {
                anim = secret.onSetDefine;
                animator = secret.animator;
            }
            else if(table.tryGetSkill(cardShot, out var skill))
            {
                anim = skill.onSetDefine;
                animator = skill.animator;
            }
            else if(table.tryGetHand(cardShot, out var hand))
            {
                anim = hand.onSetDefine;
                animator = hand.animator;
            }

            // The refresh happens before the animation, whether or not one was found.
            table.updateCardBySnapshot(cardShot);

            if(anim != null && animator)
            {
                AnimAnim animAnim = null;
                // Steps the animation once per frame, starting from a null animAnim, until the
                // helper reports it finished.
                while (!SimpleAnimHelper.update(table,ref animAnim, anim, animator, _deltaTime) )
                    yield return null;
            }
        }
    }
}
