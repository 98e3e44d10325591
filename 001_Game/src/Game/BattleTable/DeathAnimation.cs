using System.Collections;
using TouhouHeartstone;
using UnityEngine;

namespace Game.BattleTable
{
    /// <summary>
    /// A servant or item dies: its death sound plays and it leaves the table, a dead-card anchor
    /// keeping its place for the animations of what its death sets off (cleared after the deaths
    /// of the update). Its move to the grave has no animation of its own.
    /// </summary>
    class DeathAnimation : EventAnimation<DeathEventDefine>
    {
        public override IEnumerator logicUpdate(BattleTableManager table)
        {
            var card = table.getEventCardSnapshot(eventArg, DeathEventDefine.VAR_CARD);
            if (card == null)
                yield break;
            Vector3 position;
            if (table.tryGetServant(card.id, out var servant))
                position = servant.positionLerp.transform.position;
            else if (table.tryGetItem(card.id, out var item))
                position = item.positionLerp.transform.position;
            else
                yield break;
            _ = table.playCustomSound(card.define, "OnDeath");
            table.createDeadCardAnchor(card.id, position);
            if (!table.removeServant(card.id))
                table.removeItem(card.id);
        }
    }
}
