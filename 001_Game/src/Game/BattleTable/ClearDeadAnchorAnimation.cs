using System.Collections;

namespace Game.BattleTable
{
    /// <summary>
    /// Clears the dead-card anchors once the animations queued before it have played.
    /// </summary>
    public class ClearDeadAnchorAnimation : TableAnimation
    {
        protected override IEnumerator play(BattleTableManager table)
        {
            table.clearDeadCardAnchors();
            yield break;
        }
    }
}
