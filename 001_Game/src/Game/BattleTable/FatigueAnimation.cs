/*
 * Shows the fatigue indicator for a fatigue event. It reads the player and damage from the event,
 * places the indicator over that player's deck, plays its fatigue animator state frame by frame
 * until it finishes, then hides it again.
 */
using System.Collections;
using TouhouCardEngine;
using TouhouCardEngine.Interfaces;
using TouhouHeartstone;
using UnityEngine;

namespace Game.BattleTable
{
    class FatigueAnimation : EventAnimation<FatigueEventDefine>
    {
        AnimAnim _anim;

        public override IEnumerator logicUpdate(BattleTableManager table)
        {
            stopWhenCanceled(table);

            Player player = eventArg.getVar<Player>("玩家");
            int damage = eventArg.getVar<int>("伤害值");
            var ui = table.table.Fatigue;
            ui.setDamage(damage, table.lang);
            Deck deck = (player == table.player) ? table.table.SelfDeck : table.table.EnemyDeck;
            ui.transform.position = deck.HoverTransform.position;
            ui.setActive(true);
            // Called after the move to the deck, so the recorded start position is the deck's
            // hover point.
            ui.positionLerp.setStartPositionToCurrent();
            _anim = new AnimAnim(ui.animator, ui.onFatigue.animName);

            // update returns true once the animator state is done; until then the coroutine yields
            // one frame per loop.
            while (!_anim.update(table, _deltaTime))
                yield return null;
            ui.setActive(false);
        }
    }
}
