/*
 * Plays the heal feedback for a healed card. If the card is a servant on the table, or else a
 * master, it shows the healed amount, plays the heal animator state when one exists and spawns a
 * heal effect under the effects parent. It then waits 1.5 seconds and removes the effect.
 * continueNextGroup lets later groups go ahead without waiting unless they hold a request or turn
 * end animation.
 */
using System;
using System.Collections;
using System.Linq;
using TouhouCardEngine;
using TouhouCardEngine.Interfaces;
using TouhouHeartstone;
using UnityEngine;

namespace Game.BattleTable
{
    class HealAnimation : EventAnimation<HealEventDefine>
    {
        public override IEnumerator logicUpdate(BattleTableManager table)
        {
            int id = eventArg.getVar<Card>("卡牌").id;
            int healValue = eventArg.getVar<int>("实际治疗值");
            ParticleSystem healEffect = null;
            // Servants are checked before masters; if the id matches neither, nothing is shown,
            // but the 1.5 second wait still runs.
            if (table.tryGetServant(id, out var servant))
            {
                servant.showHealText(healValue);
                // hasAnim guards against animators that lack the heal state, and the layer index
                // it finds is passed to Play.
                if (AnimHelper.hasAnim(servant.animator, servant.onHeal.animName, out var index))
                    servant.animator.Play(servant.onHeal.animName, index);
                healEffect = GameObject.Instantiate(servant.healEffectPrefab, servant.transform.position, Quaternion.identity, table.table.EffectsParent);
            }
            else if (table.tryGetMaster(id, out var master))
            {
                master.showHealText(healValue);
                if (AnimHelper.hasAnim(master.animator, master.onHeal.animName, out var index))
                    master.animator.Play(master.onHeal.animName, index);
                healEffect = GameObject.Instantiate(master.healEffectPrefab, master.transform.position, Quaternion.identity, table.table.EffectsParent);
            }
            yield return new WaitForSeconds(1.5f);
            // Unity's bool test on an object is false for null, so when no unit matched, Destroy
            // is skipped.
            if (healEffect)
                UnityEngine.Object.Destroy(healEffect.gameObject);
        }

        public override bool continueNextGroup(AnimationGroup nextGroup)
        {
            if (!nextGroup.Any(a => a is RequestAnimation || a is TurnEndAnimation)) //若没有RequestAnim，则无需等待
                return true;
            return base.continueNextGroup(nextGroup);
        }
    }
}
