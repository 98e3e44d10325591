/*
 * Drives a computer-controlled player by answering, on each update, the first pending engine
 * request addressed to this player and then returning, so one call issues at most one command. On
 * its own free-action turn it tries, in order, to use a card, to attack, and otherwise ends the
 * turn. Targets for a card are chosen one at a time, each choice narrowing the effects that still
 * need one.
 */
using System.Collections.Generic;
using System.Linq;
using TouhouCardEngine;
using TouhouHeartstone;

namespace Game
{
    /// <summary>
    /// 电脑玩家：每次update回答一个问它的询问，只做规则检查允许的事，所以它的回答总会被接受
    /// </summary>
    public class AIPlayer
    {
        public AIPlayer(CardEngine game, Player player)
        {
            this.game = game;
            this.player = player;
        }

        public CardEngine game { get; }
        public Player player { get; }

        /// <summary>
        /// 留下起手牌；发现时选第一项；自己的回合先用卡（随从放在战场最右），再攻击，最后结束回合
        /// </summary>
        public void update()
        {
            if (game.isGameEnd())
                return;
            // Requests of other types, or free-action requests for another player, fall through to
            // the next request.
            foreach (var request in game.answers.getAllRequests().OfType<Request>().Where(r => r.playersId.Contains(player.id)))
            {
                switch (request)
                {
                    case InitReplaceRequest _:
                        player.cmdInitReplace(game);
                        return;
                    case DiscoverRequest discover:
                        // Answers with a card reference when the request offers any, otherwise
                        // with the first card id.
                        game.answers.answer(player.id, discover.cardRefArray != null && discover.cardRefArray.Length > 0 ?
                            new DiscoverResponse { cardDefRef = discover.cardRefArray[0] } :
                            new DiscoverResponse { cardId = discover.cardIdArray[0] });
                        return;
                    case FreeActRequest act when act.currentPlayerId == player.id:
                        // Short-circuit order: attacking is tried only when no card was used, and
                        // the turn ends only when neither happened.
                        if (!tryUseCard() && !tryAttack())
                            player.cmdTurnEnd(game);
                        return;
                }
            }
        }

        bool tryUseCard()
        {
            var cards = player.getHand().ToList();
            // The skill is appended after the hand, so hand cards are tried first.
            if (player.getSkill() != null)
                cards.Add(player.getSkill());
            foreach (var card in cards)
            {
                if (!card.isUsable(game, player, out _))
                    continue;
                var targets = new List<Card>();
                // A card whose targeted effects cannot all be given targets is skipped.
                if (card.hasFullTargetActiveEffect(game) && !chooseTargets(card, targets))
                    continue;
                // Passing the field count as the position puts a minion at the rightmost slot.
                player.cmdUse(game, card, player.getField().count, targets.ToArray());
                return true;
            }
            return false;
        }

        /// <summary>
        /// 像玩家在战场上点选一样依次选目标，优先选对手的卡，直到没有还要目标的效果
        /// </summary>
        bool chooseTargets(Card card, List<Card> targets)
        {
            Player opponent = game.getOpponent(player);
            IEnumerable<BuffEffectPair> effects = card.getFullTargetActiveEffects(game);
            while (effects.Any())
            {
                // Candidates depend on the targets already picked, so the array is rebuilt each
                // pass.
                Card[] candidates = card.getAvaliableTargets(game, effects, targets.ToArray());
                if (candidates.Length == 0)
                    return false;
                targets.Add(candidates.FirstOrDefault(c => c.owner == opponent) ?? candidates[0]);
                // Drops the effects the picked targets now satisfy; the loop ends once none
                // remain.
                effects = card.filterTargetEffects(game, effects, targets.ToArray());
            }
            return true;
        }

        bool tryAttack()
        {
            Player opponent = game.getOpponent(player);
            // The master is prepended, so it is chosen first whenever an attacker may hit it.
            var enemies = opponent.getField().Prepend(opponent.getMaster()).Where(c => c != null).ToArray();
            foreach (var attacker in player.getField().Where(c => c.canAttack(game)))
            {
                Card target = enemies.FirstOrDefault(e => attacker.isAttackable(game, e, out _));
                if (target != null)
                {
                    player.cmdAttack(game, attacker, target);
                    return true;
                }
            }
            return false;
        }
    }
}
