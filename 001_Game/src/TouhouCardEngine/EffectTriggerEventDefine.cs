using System.Threading.Tasks;

namespace TouhouCardEngine
{
    /// <summary>
    /// An effect of a card or of a buff is used.
    /// </summary>
    public class EffectTriggerEventDefine : EventDefine, IEffectEventDefine
    {
        public const string VAR_CARD = "卡牌";
        public const string VAR_BUFF = "增益";
        public const string VAR_EFFECT = "效果";
        public const string VAR_EVENT = "事件";
        public const string VAR_TARGETS = "目标卡牌";
        public EffectTriggerEventDefine()
        {
            setVariables(var<Card>(VAR_CARD), var<Buff>(VAR_BUFF), var<Effect>(VAR_EFFECT), var<EventArg>(VAR_EVENT), var<Card[]>(VAR_TARGETS));
        }
        public Card getCard(EventArg eventArg) => eventArg.getVar<Card>(VAR_CARD);
        public Effect getEffect(EventArg eventArg) => eventArg.getVar<Effect>(VAR_EFFECT);
        /// <summary>
        /// Uses the effect without checking its trigger conditions.
        /// </summary>
        public static Task<EventArg> doEvent(CardEngine game, Card card, Buff buff, Effect effect, EventArg eventArg, Card[] targets)
        {
            return game.doEvent<EffectTriggerEventDefine>(arg => EffectRunner.run(game, arg.getVar<Card>(VAR_CARD), buff, effect, eventArg, arg.getVar<Card[]>(VAR_TARGETS)),
                (VAR_CARD, card), (VAR_BUFF, buff), (VAR_EFFECT, effect), (VAR_EVENT, eventArg), (VAR_TARGETS, targets ?? new Card[0]));
        }
        /// <summary>
        /// Uses the effect when its trigger conditions are met; null otherwise.
        /// </summary>
        public static async Task<EventArg> doEventIfValid(CardEngine game, Card card, Buff buff, Effect effect, EventArg eventArg, Card[] targets)
        {
            if (!await EffectRunner.checkCondition(game, card, buff, effect, eventArg))
                return null;
            return await doEvent(game, card, buff, effect, eventArg, targets);
        }
    }
}
