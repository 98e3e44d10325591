/*
 * Graph action nodes for an effect editor that draw, create, clone and move cards between a
 * player's zones, test a card's type or keyword, and read or write card properties, each
 * delegating the real work to THHCard, THHPlayer or THHPile. The async nodes that yield an event
 * cannot use out parameters, so they take the event as a plain argument and publish it through
 * setOutParam on the running Flow and ActionNode. Every exit of those nodes writes the "outEvent"
 * slot, null on early exits, and the batch movers return the cards read back from the event under
 * "移动的卡牌". Null inputs never throw: they end in null, an empty array, false or 0.
 */
using System;
using System.Threading.Tasks;
using TouhouCardEngine;
using TouhouHeartstone;
using TouhouCardEngine.Interfaces;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.UI.Extensions;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using TouhouCardEngine.EffectDescriptions;

namespace Game
{
	public static partial class EffectEditorLibrary
	{
		#region 20 卡牌创建

		/// <summary>
		/// Synchronous node, so it can use real out parameters instead of setOutParam. The drawn
		/// card is read from the draw event under the key "卡牌"; when no draw event comes back, the
		/// result is null.
		/// </summary>
		[EventNode(typeof(DrawEventDefine), typeof(BurnEventDefine))]
		[ObsoletedKeyMethod(210001, "行动", "简单抽牌")]
		[return: ActionNodeParam("抽到的卡")]
		public static Card simpleDrawCard(CardEngine game,
			[ActionNodeParam("玩家")] Player player,
			[NodeParamEventType(typeof(DrawEventDefine))][ActionNodeParam("抽牌事件")] out EventArg outEventDraw,
			[NodeParamEventType(typeof(BurnEventDefine))][ActionNodeParam("爆牌事件")] out EventArg outEventBurn)
		{
			// Both outs are cleared first because C# requires out parameters to be assigned before
			// any return, including the early return for a null player.
			outEventDraw = null; outEventBurn = null;
			if (player == null) return null;
			THHPlayer.draw(player, game, out outEventDraw, out outEventBurn);
			return outEventDraw?.getVar<Card>("卡牌");
		}

		/// <summary>
		/// Moves a batch of cards onto the player's field. A null array gives an empty array. A
		/// null player hands back the input array unmoved. Otherwise the result is the card list
		/// carried by the event, which may differ from the input, and is an empty array when the
		/// event is null.
		/// </summary>
		[EventNode(typeof(MassEnterFieldEventDefine))]
		[ObsoletedKeyMethod(210002, "行动", "卡牌置入战场")]
		[return: ActionNodeParam("卡牌")]
		public static async Task<Card[]> moveToField(CardEngine game, Flow flow, ActionNode node,
			[ActionNodeParam("玩家")] Player player,
			[ActionNodeParam("移动的卡牌")] Card[] cards,
			[ActionNodeParam("群体入场事件", false, false, true)][NodeParamEventType(typeof(MassEnterFieldEventDefine))] EventArg outEvent)
		{
			if (cards == null) { setOutParam(flow, node, "outEvent", null); return Array.Empty<Card>(); }
			if (player == null) { setOutParam(flow, node, "outEvent", null); return cards; }
			// Assigning the parameter changes only the local copy. The flow only sees the value
			// through the setOutParam call that follows.
			outEvent = await THHCard.moveToField(cards, game, player);
			setOutParam(flow, node, "outEvent", outEvent);
			return outEvent?.getVar<Card[]>("移动的卡牌") ?? Array.Empty<Card>();
		}
		/// <summary>
		/// Same flow as moveToField, but the cards are returned to the player's hand through
		/// THHCard.returnToHand.
		/// </summary>
		[EventNode(typeof(MassReturnHandEventDefine))]
		[ObsoletedKeyMethod(210003, "行动", "卡牌移回手牌")]
		[return: ActionNodeParam("卡牌")]
		public static async Task<Card[]> moveToHand(CardEngine game, Flow flow, ActionNode node,
			[ActionNodeParam("玩家")] Player player,
			[ActionNodeParam("移动的卡牌")] Card[] cards,
			[ActionNodeParam("群体进入手牌事件", false, false, true)][NodeParamEventType(typeof(MassReturnHandEventDefine))] EventArg outEvent)
		{
			if (cards == null) { setOutParam(flow, node, "outEvent", null); return Array.Empty<Card>(); }
			if (player == null) { setOutParam(flow, node, "outEvent", null); return cards; }
			outEvent = await THHCard.returnToHand(cards, game, player);
			setOutParam(flow, node, "outEvent", outEvent);
			return outEvent?.getVar<Card[]>("移动的卡牌") ?? Array.Empty<Card>();
		}
		/// <summary>
		/// Same flow as moveToField. The top flag is passed on to THHCard.moveToDeck unchanged, and
		/// the cards are read back from the event.
		/// </summary>
		[EventNode(typeof(MassShuffleToDeckEventDefine))]
		[ObsoletedKeyMethod(210004, "行动", "卡牌洗入牌库")]
		[return: ActionNodeParam("卡牌")]
		public static async Task<Card[]> moveToDeck(CardEngine game, Flow flow, ActionNode node,
			[ActionNodeParam("玩家")] Player player,
			[ActionNodeParam("移动的卡牌")] Card[] cards,
			[ActionNodeParam("是否置于牌库顶")] bool top,
			[ActionNodeParam("群体洗入牌库事件", false, false, true)][NodeParamEventType(typeof(MassShuffleToDeckEventDefine))] EventArg outEvent)
		{
			if (cards == null) { setOutParam(flow, node, "outEvent", null); return Array.Empty<Card>(); }
			if (player == null) { setOutParam(flow, node, "outEvent", null); return cards; }
			outEvent = await THHCard.moveToDeck(cards, game, player,top);
			setOutParam(flow, node, "outEvent", outEvent);
			return outEvent?.getVar<Card[]>("移动的卡牌") ?? Array.Empty<Card>();
		}
		/// <summary>
		/// Same flow as moveToField, moving the batch through THHCard.moveToGrave.
		/// </summary>
		[EventNode(typeof(MassMoveCardEventDefine))]
		[ObsoletedKeyMethod(210005, "行动", "卡牌置入墓地")]
		[return: ActionNodeParam("卡牌")]
		public static async Task<Card[]> moveToGrave(CardEngine game, Flow flow, ActionNode node,
			[ActionNodeParam("玩家")] Player player,
			[ActionNodeParam("移动的卡牌")] Card[] cards,
			[ActionNodeParam("群体移动卡牌事件", false, false, true)][NodeParamEventType(typeof(MassMoveCardEventDefine))] EventArg outEvent)
		{
			if (cards == null) { setOutParam(flow, node, "outEvent", null); return Array.Empty<Card>(); }
			if (player == null) { setOutParam(flow, node, "outEvent", null); return cards; }
			outEvent = await THHCard.moveToGrave(cards, game, player);
			setOutParam(flow, node, "outEvent", outEvent);
			return outEvent?.getVar<Card[]>("移动的卡牌") ?? Array.Empty<Card>();
		}
		/// <summary>
		/// Same flow as moveToField, moving the batch through THHCard.moveToHead.
		/// </summary>
		[EventNode(typeof(MassMoveToHeadEventDefine))]
		[ObsoletedKeyMethod(210006, "行动", "卡牌置入延迟区")]
		[return: ActionNodeParam("卡牌")]
		public static async Task<Card[]> moveToHead(CardEngine game, Flow flow, ActionNode node,
			[ActionNodeParam("玩家")] Player player,
			[ActionNodeParam("移动的卡牌")] Card[] cards,
			[ActionNodeParam("群体置入延迟区事件", false, false, true)][NodeParamEventType(typeof(MassMoveToHeadEventDefine))] EventArg outEvent)
		{
			if (cards == null) { setOutParam(flow, node, "outEvent", null); return Array.Empty<Card>(); }
			if (player == null) { setOutParam(flow, node, "outEvent", null); return cards; }
			outEvent = await THHCard.moveToHead(cards, game, player);
			setOutParam(flow, node, "outEvent", outEvent);
			return outEvent?.getVar<Card[]>("移动的卡牌") ?? Array.Empty<Card>();
		}
		/// <summary>
		/// Unlike the batch movers, this node returns the equip event as its own result instead of
		/// writing an out slot. It yields null for a null card or player.
		/// </summary>
		[EventNode(typeof(EquipItemEventDefine))]
		[ObsoletedKeyMethod(210007, "行动", "卡牌装备到道具栏")]
		[return: ActionNodeParam("装备事件")][return: NodeParamEventType(typeof(EquipItemEventDefine))]
		public static async Task<EventArg> moveToItem(CardEngine game,
			[ActionNodeParam("玩家")] Player player,
			[ActionNodeParam("移动的卡牌")] Card card)
		{
			if (card == null) return null;
			if (player == null) return null;
			// The card's current pile is passed as the source, so the card is taken from wherever
			// it sits now.
			return await THHPlayer.equip(player, game, card.pile, card);
		}
		/// <summary>
		/// Same flow as moveToField, moving the batch through THHCard.moveToWarp.
		/// </summary>
		[EventNode(typeof(MassMoveCardEventDefine))]
		[ObsoletedKeyMethod(210008, "行动", "卡牌移动到暂存区")]
		[return: ActionNodeParam("卡牌")]
		public static async Task<Card[]> moveToWARP(CardEngine game, Flow flow, ActionNode node,
			[ActionNodeParam("玩家")] Player player,
			[ActionNodeParam("移动的卡牌")] Card[] cards,
			[ActionNodeParam("群体移动卡牌事件", false, false, true)][NodeParamEventType(typeof(MassMoveCardEventDefine))] EventArg outEvent)
		{
			if (cards == null) { setOutParam(flow, node, "outEvent", null); return Array.Empty<Card>(); }
			if (player == null) { setOutParam(flow, node, "outEvent", null); return cards; }
			outEvent = await THHCard.moveToWarp(cards, game, player);
			setOutParam(flow, node, "outEvent", outEvent);
			return outEvent?.getVar<Card[]>("移动的卡牌") ?? Array.Empty<Card>();
		}

		/// <summary>
		/// Maps the enum choice to a THHCard predicate and returns false for a null card.
		/// </summary>
		[Obsolete]
		[ObsoletedKeyMethod(102002, "卡牌", "卡牌类型判断")]
		[return: ActionNodeParam("真值")]
		public static bool IsCardDefineObsolete(
			[ActionNodeParam("卡牌")] Card card,
			[ActionNodeParam("卡牌类型", true)] CardDefineSelect select)
		{
			if (card == null) return false;
			switch (select)
			{
				case CardDefineSelect.Spell: return THHCard.isSpell(card);
				case CardDefineSelect.Servant: return THHCard.isServant(card);
				case CardDefineSelect.Master: return THHCard.isMaster(card);
				case CardDefineSelect.Skill: return THHCard.isSkill(card);
				// Item shares the default branch, so any value not listed above is also tested
				// with isItem.
				case CardDefineSelect.Item:
				default: return THHCard.isItem(card);
			}
		}
		[THHActionMethod(102032, "卡牌", "卡牌类型判断")]
		[return: ActionNodeParam("真值")]
		public static bool IsCardOfType(
			[ActionNodeParam("卡牌")] Card card,
			[ActionNodeParam("卡牌类型")] CardType type)
		{
			// The type argument is converted to NodeConstProxyString only to test it for null. A
			// null card or a null result gives false, and otherwise the card define's type is
			// compared with type.value.
			if (card == null || (NodeConstProxyString)type == null) return false;
			return card.define.type == type.value;
		}
		[ObsoletedKeyMethod(102003, "卡牌", "卡牌关键词判断")]
		[return: ActionNodeParam("真值")]
		public static bool IsKeywords(CardEngine game,
			[ActionNodeParam("卡牌")] Card card,
			[ActionNodeParam("关键词")] KeywordName select)
		{
			// A null card gives false without calling hasKeyword.
			if (card == null) return false;
			return THHCard.hasKeyword(card, game, select);
		}

		[ObsoletedKeyMethod(-9, "卡牌", "获取随机卡牌")]
		[Obsolete]
		[return: ActionNodeParam("卡牌")]
		public static Card getRandomCard(CardEngine game,
			[ActionNodeParam("卡牌")] Card[] cards)
		{
			// Returns null for a null array. Otherwise it picks one element with the game's random
			// source through the random extension.
			if (cards == null) return null;
			return cards.random(game);
		}

		[EventNode(typeof(EnterFieldEventDefine))]
		[ObsoletedKeyMethod(202003, "卡牌", "创建衍生卡并置入战场")]
		[return: ActionNodeParam("卡牌")]
		public static async Task<Card> createTokenCardToField(CardEngine game, Flow flow, ActionNode node,
			[ActionNodeParam("玩家")] Player player,
			[ActionNodeParam("卡牌定义")] CardDefine cardDefine,
			[ActionNodeParam("入场事件", false, false, true)][NodeParamEventType(typeof(EnterFieldEventDefine))] EventArg outEvent)
		{
			// A missing player or definition gives null and clears the out slot without creating a
			// card. The -1 is passed as the position argument to createToken.
			if (player == null || cardDefine == null) { setOutParam(flow, node, "outEvent", null); return null; }
			outEvent = await THHPlayer.createToken(player, game, cardDefine, -1);
			setOutParam(flow, node, "outEvent", outEvent);
			return outEvent?.getVar<Card>("卡牌");
		}
		[EventNode(typeof(MoveCardEventDefine))]
		[ObsoletedKeyMethod(202004, "卡牌", "创建衍生卡并置入手牌")]
		[return: ActionNodeParam("卡牌")]
		public static async Task<Card> createTokenCardToHand(CardEngine game, Flow flow, ActionNode node,
			[ActionNodeParam("玩家")] Player player,
			[ActionNodeParam("卡牌定义")] CardDefine cardDefine,
			[ActionNodeParam("卡牌移动事件", false, false, true)][NodeParamEventType(typeof(MoveCardEventDefine))] EventArg outEvent)
		{
			// The full-hand check runs before createCard, so no card is created when the hand
			// cannot take one. For example, with a full hand the node returns null and writes a
			// null event.
			if (player == null || cardDefine == null || THHPlayer.getHand(player).isFull) { setOutParam(flow, node, "outEvent", null); return null; }
			var createdCard = game.createCard(cardDefine);
			outEvent = await THHPile.add(THHPlayer.getHand(player), game, createdCard);
			setOutParam(flow, node, "outEvent", outEvent);
			// Returns the created card itself rather than reading it back from the event, so the
			// card is returned whatever event THHPile.add produced.
			return createdCard;
		}
		[EventNode(typeof(MoveCardEventDefine))]
		[ObsoletedKeyMethod(202005, "卡牌", "创建衍生卡并洗入牌库")]
		[return: ActionNodeParam("卡牌")]
		public static async Task<Card> createTokenCardShuffleToDeck(CardEngine game, Flow flow, ActionNode node,
			[ActionNodeParam("玩家")] Player player,
			[ActionNodeParam("卡牌定义")] CardDefine cardDefine,
			[ActionNodeParam("卡牌移动事件", false, false, true)][NodeParamEventType(typeof(MoveCardEventDefine))] EventArg outEvent)
		{
			if (player == null || cardDefine == null) { setOutParam(flow, node, "outEvent", null); return null; }
			var createdCard = game.createCard(cardDefine);
			// The insert index is drawn with game.randomInt between 0 and the deck's current
			// count. For example, a 5-card deck calls randomInt(0, 5), so the new card lands at a
			// random place rather than on top.
			outEvent = await THHPile.insert(THHPlayer.getDeck(player), game, createdCard, game.randomInt(0, THHPlayer.getDeck(player).count));
			setOutParam(flow, node, "outEvent", outEvent);
			return createdCard;
		}
		[EventNode(typeof(EquipItemEventDefine))]
		[ObsoletedKeyMethod(202006, "卡牌", "创建衍生卡并装备到道具栏")]
		[return: ActionNodeParam("卡牌")]
		public static async Task<Card> createTokenCardEquipToItem(CardEngine game, Flow flow, ActionNode node,
			[ActionNodeParam("玩家")] Player player,
			[ActionNodeParam("卡牌定义")] CardDefine cardDefine,
			[ActionNodeParam("装备事件", false, false, true)][NodeParamEventType(typeof(EquipItemEventDefine))] EventArg outEvent)
		{
			if (player == null || cardDefine == null) { setOutParam(flow, node, "outEvent", null); return null; }
			var createdCard = game.createCard(cardDefine);
			// The new card belongs to no pile yet, so the source pile is null. The cast fixes the
			// argument's type for overload resolution.
			outEvent = await THHPlayer.equip(player, game, (Pile)null, createdCard);
			setOutParam(flow, node, "outEvent", outEvent);
			return createdCard;
		}
		[EventNode(typeof(MoveCardEventDefine))]
		[ObsoletedKeyMethod(202045, "卡牌", "创建衍生卡并置入延迟区")]
		[return: ActionNodeParam("卡牌")]
		public static async Task<Card> createTokenCardToHead(CardEngine game, Flow flow, ActionNode node,
			[ActionNodeParam("玩家")] Player player,
			[ActionNodeParam("卡牌定义")] CardDefine cardDefine,
			[ActionNodeParam("卡牌移动事件", false, false, true)][NodeParamEventType(typeof(MoveCardEventDefine))] EventArg outEvent)
		{
			if (player == null || cardDefine == null) { setOutParam(flow, node, "outEvent", null); return null; }
			// The card is created inline, and the result is the card the move event reports under
			// "卡牌", which is null when the event is null.
			outEvent = await THHCard.moveToHead(game.createCard(cardDefine), game, player, -1);
			setOutParam(flow, node, "outEvent", outEvent);
			return outEvent?.getVar<Card>("卡牌");
		}
		[EventNode(typeof(MoveCardEventDefine))]
		[ObsoletedKeyMethod(202046, "卡牌", "创建衍生卡并置入牌堆")]
		[return: ActionNodeParam("卡牌")]
		public static async Task<Card> createTokenCardToPile(CardEngine game, Flow flow, ActionNode node,
			[ActionNodeParam("卡牌定义")] CardDefine cardDefine,
			[ActionNodeParam("牌堆")] Pile pile,
			[ActionNodeParam("卡牌移动事件", false, false, true)][NodeParamEventType(typeof(MoveCardEventDefine))] EventArg outEvent,
			[ActionNodeParam("位置")] int position = -1)
		{
			// A missing definition gives null before any card is created.
			if (cardDefine == null) { setOutParam(flow, node, "outEvent", null); return null; }
			var newCard = game.createCard(cardDefine);
			// The card has already been created when pile is null, so the caller gets a new card
			// that was never placed in any pile, with a null event.
			if (pile == null) { setOutParam(flow, node, "outEvent", null); return newCard; }
			// The null source pile means the card enters the target pile from nowhere. The
			// position defaults to -1 and is passed through unchanged.
			outEvent = await THHCard.moveCardFromPileToPile(newCard, game, (Pile)null, pile, position);
			setOutParam(flow, node, "outEvent", outEvent);
			return newCard;
		}
		[EventNode(typeof(MoveCardEventDefine),typeof(TouhouCardEngine.SetCardPropEventDefine),typeof(TouhouCardEngine.AddBuffEventDefine))]
		[THHActionMethod(202044, "卡牌", "复制卡牌")]
		[return: ActionNodeParam("卡牌")]
		public static Task<Card> cloneCard(CardEngine game,
			[ActionNodeParam("卡牌")] Card card,
			[ActionNodeParam("目标牌堆")] Pile targetPile,
			[ActionNodeParam("位置")] int position = -1)
		{
			// The method is not async, so it returns an already completed task holding null for a
			// null card and otherwise returns THHCard.cloneCardTo's task directly.
			if (card == null) return Task.FromResult<Card>(null);
			return THHCard.cloneCardTo(card, game, targetPile, position);
		}

		[ObsoletedKeyMethod(102001, "卡牌", "这张卡牌")]
		[return: ActionNodeParam("卡牌")]
		public static Card thisCard(Card card)
		{
			// Returns the card it is given unchanged, which lets a graph refer to the card bound
			// to this slot.
			return card;
		}
		[THHActionMethod(102027, "卡牌", "获取卡牌属性")]
		[return: ActionNodeParam("值")]
		public static object getCardProp(CardEngine game,
			[ActionNodeParam("卡牌")] Card card,
			[ActionNodeParam("属性名称")] CardPropertyGetterName propName)
		{
			// The null-conditional call gives null for a null card, and otherwise returns the
			// property value as an untyped object.
			return card?.getProp(game, propName);
		}
		[EventNode(typeof(TouhouCardEngine.SetCardPropEventDefine))]
		[THHActionMethod(202037, "卡牌", "设置卡牌属性")]
		[return: ActionNodeParam("属性更改事件")]
		public static async Task setCardProp(CardEngine game, Flow flow, ActionNode node,
			[ActionNodeParam("卡牌")] Card card,
			[ActionNodeParam("属性名称")] CardPropertySetterName propName,
			[ActionNodeParam("值")] object value,
			[NodeParamEventType(typeof(TouhouCardEngine.SetCardPropEventDefine))][ActionNodeParam("卡牌属性更改事件", false, false, true)] EventArg outEvent)
		{
			// With a null card no property is set, and the out slot is still cleared so that it
			// holds null.
			if (card == null) { setOutParam(flow, node, "outEvent", null); return; }
			outEvent = await THHCard.setProp(card, game, propName, value);
			setOutParam(flow, node, "outEvent", outEvent);
		}
		[THHActionMethod(102035, "卡牌", "获取卡牌属性名")]
		[return: ActionNodeParam("值")]
		public static string getCardPropName(
			[ActionNodeParam("属性名称", true)] CardPropertyGetterName propName)
		{
			// Returns the property-name argument as a string through its conversion to string,
			// with no lookup on any card.
			return propName;
		}
		[Obsolete]
		[ObsoletedKeyMethod(102004, "卡牌", "获取属性", "GetProperty")]
		[return: ActionNodeParam("值")]
		public static object getPropObsolete(CardEngine game,
			[ActionNodeParam("卡牌")] Card card,
			[ActionNodeParam("属性名称")] string propName)
		{
			// Same as getCardProp but takes the property name as a raw string.
			return card?.getProp(game, propName);
		}
		[Obsolete]
		[ObsoletedKeyMethod(202007, "卡牌", "设置属性", "SetProperty")]
		[return: ActionNodeParam("属性更改事件")][return: NodeParamEventType(typeof(TouhouCardEngine.SetCardPropEventDefine))]
		public static Task<EventArg> setPropObsolete(CardEngine game,
			[ActionNodeParam("卡牌")] Card card,
			[ActionNodeParam("属性名称")] string propName,
			[ActionNodeParam("值")] object value)
		{
			// Returns the setProp task directly. A null card gives a completed task holding null.
			if (card != null) return THHCard.setProp(card, game, propName, value);
			return Task.FromResult<EventArg>(null);
		}
		[ObsoletedKeyMethod(102005, "卡牌", "获取花费")]
		[return: ActionNodeParam("值")]
		public static int getCost(CardEngine game,
			[ActionNodeParam("卡牌")] Card card)
		{
			// A null card reads as a cost of 0 instead of throwing.
			if (card == null) return 0;
			return THHCard.getCost(card, game);
		}
		[ObsoletedKeyMethod(102006, "卡牌", "获取攻击力")]
		[return: ActionNodeParam("值")]
		public static int getAttack(CardEngine game,
			[ActionNodeParam("卡牌")] Card card)
		{
			// A null card reads as an attack of 0, the same as getCost.
			if (card == null) return 0;
			return THHCard.getAttack(card, game);
		}

		#endregion
	}
}
