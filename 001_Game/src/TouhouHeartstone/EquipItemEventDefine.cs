/*
 * Declares the event of a player equipping an item card, with its log name and the template that
 * describes it.
 */
using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// A player equips an item.
    /// </summary>
    public class EquipItemEventDefine : THHEventDefine
    {
        public EquipItemEventDefine()
        {
            setVariables(var<Player>(VAR_PLAYER), var<Card>(VAR_CARD));
        }
        protected override string template => "{0}装备了{1}";
        protected override string logName => "装备道具";
    }
}
