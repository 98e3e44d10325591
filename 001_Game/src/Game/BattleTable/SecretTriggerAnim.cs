/*
 * Plays a secret's trigger. The secret's card is revealed at the center, and its trigger and exit
 * animations run together on its animator with their before and after callbacks. The secret UI is
 * then replaced by a dead card anchor at its old position. A card with no secret UI plays nothing.
 */
using System.Collections;
using TouhouCardEngine;
using TouhouHeartstone;
using UI;

namespace Game.BattleTable
{
    public class SecretTriggerAnim : EventAnimation<SecretTriggerEventDefine>
    {
        public override IEnumerator logicUpdate(BattleTableManager table)
        {
            var cardShot = table.getEventCardSnapshot(eventArg, "卡牌");
            // The world position is read before the reveal and the animations, so the anchor is
            // created where the secret originally stood.
            if (table.tryGetSecret(cardShot, out var secret))
            {
                //暂存位置
                var secretPos = secret.transform.position;
                //揭示卡牌
                secret.dummyTarget.position = table.table.CenterDisplayTransform.position;
                table.setCard(secret.card, cardShot);
                secret.card.setFaceup(true, true);
                //播放触发动画
                var triggerAnim = new AnimAnim(secret.animator, secret.onSecretTrigger.animName);
                //播放卡牌远离动画
                var exitAnim = new AnimAnim(secret.animator, secret.onSecretExit.animName);

                //播放特效
                secret.onSecretTrigger.invokeBeforeAnim();
                secret.onSecretExit.invokeBeforeAnim();
                // The loop runs until neither animation is still updating, so the longer of the
                // two sets the wait.
                while (AnimHelper.isAnyAnimUpdating(table, _deltaTime, triggerAnim, exitAnim))
                    yield return null;

                secret.onSecretTrigger.invokeAfterAnim();
                secret.onSecretExit.invokeAfterAnim();

                //销毁UI
                table.removeSecret(cardShot.id);

                //创建残留卡槽
                table.createDeadCardAnchor(cardShot.id, secretPos);
            }
        }
    }
}
