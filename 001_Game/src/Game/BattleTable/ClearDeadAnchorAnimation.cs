namespace Game.BattleTable
{
    /// <summary>
    /// Clears the dead-card anchors once the animations queued before it have played.
    /// </summary>
    public class ClearDeadAnchorAnimation : TableAnimation
    {
    }
}
