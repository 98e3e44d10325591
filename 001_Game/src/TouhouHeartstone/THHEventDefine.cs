using System.Linq;
using Game;
using TouhouCardEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// An event of the rules about one card (its variable "卡牌") and one player (its variable
    /// "玩家", else the card's owner), which the game log describes with a text template: {0} is
    /// the player ("你" or "对手" to the viewer), {1} the card, {2} the targets, {3} the value.
    /// </summary>
    public abstract class THHEventDefine : EventDefine, ICardEventDefine, IDescribableEventDefine
    {
        public const string VAR_CARD = "卡牌";
        public const string VAR_PLAYER = "玩家";
        public const string VAR_TARGET = "目标卡牌";
        public const string VAR_TARGETS = "目标";
        public const string VAR_VALUE = "值";
        public const string VAR_SOURCE = "来源";
        /// <summary>
        /// The text the log shows for the event, or null when the log does not show it.
        /// </summary>
        protected virtual string template => null;
        /// <summary>
        /// The short name of the event in the log.
        /// </summary>
        protected virtual string logName => eventName;
        /// <summary>
        /// Whether the viewer may see the event's card.
        /// </summary>
        protected virtual bool isCardVisibleTo(EventArg eventArg, Player viewer) => true;
        protected virtual object getValue(EventArg eventArg) => eventArg?.getVar(VAR_VALUE);

        public Card getCard(IEventArg eventArg) => eventArg.getVar<Card>(VAR_CARD) ?? eventArg.getVar<Card[]>(VAR_CARD)?.FirstOrDefault();
        public virtual string localizeTemplateString(CardEngine game, EventArg eventArg, Player viewer) => template;
        public virtual object[] localizeStringArgs(CardEngine game, EventArg eventArg, Player viewer)
        {
            var player = getPlayer(game, eventArg);
            var card = getCard(game, eventArg, viewer);
            var targets = getTargets(game, eventArg, viewer) ?? new DescribableCard[0];
            return new object[]
            {
                player == null ? "" : player == viewer ? "你" : "对手",
                describe(card),
                string.Join("、", targets.Select(describe)),
                getValue(eventArg),
            };
        }
        static string describe(DescribableCard card)
        {
            if (card?.card != null)
                return $"{{card:{card.card.id}}}";
            if (card?.define != null)
                return $"{{cardDefine:{card.define.cardPoolId},{card.define.id}}}";
            return "?";
        }
        public virtual string localizeLogItemNameTemplate(CardEngine game, EventArg eventArg) => logName;
        public virtual object[] localizeLogItemNameArgs(CardEngine game, EventArg eventArg) => null;
        public virtual DescribableCard getCard(CardEngine game, EventArg eventArg, Player viewer)
        {
            var card = eventArg == null ? null : getCard(eventArg);
            if (card == null || !isCardVisibleTo(eventArg, viewer))
                return null;
            return new DescribableCard(card);
        }
        public virtual Player getPlayer(CardEngine game, EventArg eventArg)
        {
            return eventArg?.getVar<Player>(VAR_PLAYER) ?? (eventArg == null ? null : getCard(eventArg))?.owner;
        }
        public virtual DescribableCard[] getTargets(CardEngine game, EventArg eventArg, Player viewer)
        {
            var targets = eventArg?.getVar<Card[]>(VAR_TARGETS) ?? eventArg?.getVar<Card[]>(VAR_TARGET);
            if (targets == null && eventArg?.getVar<Card>(VAR_TARGET) is Card target)
                targets = new[] { target };
            return targets?.Where(t => t != null).Select(t => new DescribableCard(t)).ToArray() ?? new DescribableCard[0];
        }
    }
}
