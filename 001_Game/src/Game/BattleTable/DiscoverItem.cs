namespace Game.BattleTable
{
    /// <summary>
    /// A card offered in the discover dialog.
    /// </summary>
    public class DiscoverItem : CardUIItem
    {
    }
}
