using System;
using System.Collections;
using TouhouCardEngine;
using TouhouHeartstone;

namespace Game.BattleTable
{
    /// <summary>
    /// Animation of a player using a card.
    /// </summary>
    class UseAnimation : EventAnimation<UseEventDefine>
    {
        public override IEnumerator logicUpdate(BattleTableManager table)
        {
            throw new NotImplementedException();
        }
    }
}
