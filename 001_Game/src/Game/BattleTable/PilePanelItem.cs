namespace Game.BattleTable
{
    /// <summary>
    /// A card listed in the pile panel.
    /// </summary>
    public class PilePanelItem : CardUIItem
    {
    }
}
