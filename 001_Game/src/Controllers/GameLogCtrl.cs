/*
 * Builds the battle log list from card-engine events. setGame attaches cacheEventBefore and
 * cacheEventAfter to the engine's triggers; they pass onEventBefore or onEventAfter, with the
 * event, to gameTriggerEventCache, and pollEvents polls that cache. onEventBefore appends a
 * LogItem for chosen event types, and onEventAfter sets that entry's nesting level from the parent
 * chain. The virtualized LogList calls back to bind each visible row by index into logItems, and
 * hovering a row fills the detail popup with localized text, the event's card and its targets.
 */
using BJSYGameCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Text.RegularExpressions;
using UnityEngine;
using UI;
using Game;
using Game.BattleTable;
using TouhouCardEngine;
using TouhouCardEngine.Interfaces;
using TouhouHeartstone;
using BJSYGameCore.UI;
using UnityEngine.UI;
using UIHelper = Game.UIHelper;

namespace Controllers
{
	public class GameLogCtrl : MonoBehaviour
	{
		public LangManager lang => this._main.lang;
		public BattleTableManager tableManager => this._battleTableManager;


		[SerializeField]
		private LogPanel _logPanel;
		[SerializeField]
		private LogScrollView _logScrollView;

		private MainManager _main;
		private BattleTableManager _battleTableManager;
		private CardEngine _game;
		private Player _localPlayer;
		private ActionEventCache gameTriggerEventCache { get; } = new ActionEventCache();

		/// <summary>
		/// A row index in LogList equals an index here; each add and each reset pushes the new
		/// count to LogList.
		/// </summary>
		private List<LogItem> logItems = new List<LogItem>();

		/// <summary>
		/// Leaves the previous game's events; a null game only detaches.
		/// </summary>
		public void setGame(CardEngine game, MainManager main, BattleTableManager battleTableManager, Player localPlayer)
		{
			// The old game's handlers come off first, so setting the same game again leaves one
			// subscription, not two.
			if (this._game != null)
			{
				this._game.triggers.onEventBefore -= this.cacheEventBefore;
				this._game.triggers.onEventAfter -= this.cacheEventAfter;
			}
			this._game = game;
			this._main = main;
			this._battleTableManager = battleTableManager;
			this._localPlayer = localPlayer;
			if (game != null)
			{
				game.triggers.onEventBefore += this.cacheEventBefore;
				game.triggers.onEventAfter += this.cacheEventAfter;
			}
		}

		void cacheEventBefore(IEventArg t1)
		{
			this.gameTriggerEventCache.cache(this.onEventBefore, t1);
		}

		void cacheEventAfter(IEventArg t1)
		{
			this.gameTriggerEventCache.cache(this.onEventAfter, t1);
		}

		/// <summary>
		/// Clears the entries and sets the row count to 0 together, so no row stays bound to a
		/// removed entry; the game stays attached.
		/// </summary>
		public void reset()
		{
			this.logItems.Clear();
			_logPanel.shrink();
			_logScrollView.LogList.updateLogListCount(0);
		}
		public void pollEvents()
		{
			this.gameTriggerEventCache.poll();
		}

		void Awake()
		{
			this._logScrollView.LogList.onEnableLogListItem += this.onEnableLogListItem;
			this._logScrollView.LogList.onDisableLogListItem += this.onDisableLogListItem;
			this._logScrollView.LogList.onUpdateLogListItem += this.onUpdateLogListItem;
		}

		/// <summary>
		/// Decides which events enter the log when an event starts, so a parent event's entry is
		/// added before the entries of events it causes. A define type not tested here is never
		/// logged.
		/// </summary>
		void onEventBefore(IEventArg obj)
		{
			EventDefine define = obj.define;
			if (define is UseEventDefine)
			{
				this.addLogItem(obj);
			}
			else if (define is BurnEventDefine)
			{
				this.addLogItem(obj);
			}
			else if (define is FatigueEventDefine)
			{
				this.addLogItem(obj);
			}
			else if (define is DiscardEventDefine)
			{
				this.addLogItem(obj);
			}
			else if (define is EnterFieldEventDefine)
			{
				this.addLogItem(obj);
			}
			else if (define is RebornEventDefine)
			{
				this.addLogItem(obj);
			}
			else if (define is AttackEventDefine)
			{
				this.addLogItem(obj);
			}
			else if (define is DamageEventDefine)
			{
				this.addLogItem(obj);
			}
			else if (define is SetArmorEventDefine)
			{
				this.addLogItem(obj);
			}
			else if (define is HealEventDefine)
			{
				this.addLogItem(obj);
			}
			else if (define is SilenceEventDefine)
			{
				this.addLogItem(obj);
			}
			else if (define is ShackleEventDefine)
			{
				this.addLogItem(obj);
			}
			else if (define is DeathEventDefine)
			{
				this.addLogItem(obj);
			}
			else if (define is DrawEventDefine)
			{
				// A draw event is logged only when it is describable and the lang _ call on its
				// template and args returns non-null.
				var de = define as IDescribableEventDefine;
				if (de != null &&
					this.lang._(de.localizeTemplateString(this._game, obj as EventArg, this._localPlayer),
						de.localizeStringArgs(this._game, obj as EventArg, this._localPlayer)) != null)
				{
					this.addLogItem(obj);
				}
			}
			else if (define is RevealEventDefine)
			{
				// A reveal is logged only when getVar returns a card under "卡牌".
				if (obj.getVar<TouhouCardEngine.Card>("卡牌") != null)
				{
					this.addLogItem(obj);
				}
			}
			else if (define is RevealDuelEventDefine)
			{
				this.addLogItem(obj);
			}
			else if (define is RevealCardDefineEventDefine)
			{
				if (obj.getVar<CardDefine>("卡牌定义") != null)
				{
					// The entry is skipped when the Player variable is the local player and
					// "自己不可见" is set, or when it is another player and "对手不可见" is set.
					bool isLocalPlayer = obj.getVar<Player>("玩家") == this._localPlayer;
					if (!(isLocalPlayer && obj.getVar<bool>("自己不可见")) &&
						!(!isLocalPlayer && obj.getVar<bool>("对手不可见")))
					{
						this.addLogItem(obj);
					}
				}
			}
			else if (define is SecretTriggerEventDefine)
			{
				this.addLogItem(obj);
			}
		}
		void onEventAfter(IEventArg obj)
		{
			// Matches by reference; an event that onEventBefore did not log returns here, leaving
			// the level and scroll position unchanged.
			LogItem source = logItems.FirstOrDefault(i => i.arg == obj);
			if (source == null)
			{
				return;
			}
			// Takes the first entry in list order that is an ancestor of the event and uses the
			// number of parent links to it as the level. Example: an unlogged parent with a logged
			// grandparent gives depth 2. With no logged ancestor, the level is left as it was.
			foreach (var item in logItems)
			{
				int depth = 0;
				if (IsParentEventArg(item.arg, source.arg, ref depth))
				{
					source.level = depth;
					break;
				}
			}
			// 0 is the bottom of a ScrollRect, so each finished logged event scrolls the list to
			// the newest entry.
			_logScrollView.asScrollRect.verticalNormalizedPosition = 0;
		}
		/// <summary>
		/// Enable and disable add and remove the same hover handlers, so a row recycled for another
		/// index does not collect duplicate handlers.
		/// </summary>
		void onEnableLogListItem(int index, RectTransform rect)
		{
			LogListItem item = rect.GetComponent<LogListItem>();
			item.onPointerEnter.add(this.onLogListItemEnter);
			item.onPointerExit.add(this.onLogListItemExit);
		}
		void onDisableLogListItem(int index, RectTransform rect)
		{
			LogListItem item = rect.GetComponent<LogListItem>();
			item.onPointerEnter.remove(this.onLogListItemEnter);
			item.onPointerExit.remove(this.onLogListItemExit);
		}
		/// <summary>
		/// Name, icon and border are set at once; the card image is assigned only after its sprite
		/// loads. The name stays empty when the define is not describable or gives no template, and
		/// define types with no case below keep defaultIcon.
		/// </summary>
		async void onUpdateLogListItem(int index, RectTransform rect)
		{
			LogListItem item = rect.GetComponent<LogListItem>();
			LogItem logItem = logItems[index];
			var arg = logItem.arg;
			item.SetLevel(logItem.level);

			//事件名称以及相关主角设置
			Sprite icon = item.defaultIcon;
			string name = string.Empty;
			Player player = null;
			var define = arg.define;
			DescribableCard card = null;

			if (define is IDescribableEventDefine describable)
			{
				card = describable.getCard(this.tableManager.game, arg as EventArg, this._localPlayer);
				player = describable.getPlayer(this.tableManager.game, arg as EventArg);
				string name_t = describable.localizeLogItemNameTemplate(this.tableManager.game, arg as EventArg);
				object[] name_args = describable.localizeLogItemNameArgs(this.tableManager.game, arg as EventArg);
				if (name_t != null)
				{
					if (name_args != null)
					{
						name = this.lang._p("", name_t, name_args);
					}
					else
					{
						name = this.lang._p("", name_t);
					}
				}
			}
			if (define is DrawEventDefine drawEvent)
			{
				icon = item.drawIcon;
			}
			else if (define is BurnEventDefine)
			{
				icon = item.burnIcon;
			}
			else if (define is FatigueEventDefine)
			{
				icon = item.fatigueIcon;
			}
			else if (define is DiscardEventDefine)
			{
				icon = item.discardIcon;
			}
			else if (define is UseEventDefine)
			{
				icon = item.useIcon;
			}
			else if (define is EnterFieldEventDefine)
			{
				icon = item.tokenIcon;
			}
			else if (define is RebornEventDefine)
			{
				icon = item.rebornIcon;
			}
			else if (define is AttackEventDefine)
			{
				icon = item.attackIcon;
			}
			else if (define is DamageEventDefine)
			{
				icon = item.damageIcon;
			}
			else if (define is SetArmorEventDefine)
			{
				icon = item.armorIcon;
			}
			else if (define is HealEventDefine)
			{
				icon = item.healIcon;
			}
			else if (define is SilenceEventDefine)
			{
				icon = item.silenceIcon;
			}
			else if (define is SecretTriggerEventDefine)
			{
				icon = item.secretIcon;
			}
			else if (define is DeathEventDefine)
			{
				icon = item.deathIcon;
			}


			//设置事件
			item.IconImage.sprite = icon;
			item.Text.text = name;
			// A null player gets opposprite unless _localPlayer is null too.
			item.BorderImage.sprite = player == this._localPlayer ? item.selfsprite : item.opposprite;
			item.Image.sprite = await this.getCardImageByEvent(card, arg);
		}
		async void onLogListItemEnter(LogListItem item)
		{
			var index = this._logScrollView.LogList.getLogItemIndex(item.rectTransform);
			LogItem logItem = logItems[index];
			var arg = (logItem.arg as EventArg);
			var define = arg.define;
			var describable = define as IDescribableEventDefine;
			if (describable != null)
			{
				var eventInfo = this._logScrollView.LogInfoHorizantal;
				eventInfo.display();

				string main_str = this.lang._(describable.localizeTemplateString(this._game, arg, this._localPlayer),
					describable.localizeStringArgs(this._game, arg, this._localPlayer));
				main_str = this.processLogInfo(main_str, arg);
				eventInfo.Text.text = main_str;

				var card = describable.getCard(this._game, arg, this._localPlayer);
				if (card != null)
				{
					eventInfo.InfoCard.display();
					await setCardUIByEvent(eventInfo.InfoCard.Card, card, arg);
				}
				else
				{
					eventInfo.InfoCard.hide();
				}


				eventInfo.TargetGridList.clearItems();
				var targets = describable.getTargets(this._game, arg, this._localPlayer);
				if (targets != null && targets.Length > 0)
				{
					eventInfo.TargetGridList.gameObject.SetActive(true);
					// Targets are loaded one after another in order; null targets are skipped and
					// leave no slot.
					for (int i = 0; i < targets.Length; i++)
					{
						var target = targets[i];
						if (target != null)
						{
							var infoCard = eventInfo.TargetGridList.addItem();
							await setCardUIByEvent(infoCard.Card, target, arg);
						}
					}
				}
				else
				{
					eventInfo.TargetGridList.gameObject.SetActive(false);
				}
				// Layouts are rebuilt from the innermost outward: the target grid, then the
				// vertical group, then the whole panel, so each parent measures children that are
				// already resized.
				LayoutRebuilder.ForceRebuildLayoutImmediate(eventInfo.TargetGridList.rectTransform);
				LayoutRebuilder.ForceRebuildLayoutImmediate(eventInfo.LogInfoVerticalVerticalLayoutGroup.GetComponent<RectTransform>());
				LayoutRebuilder.ForceRebuildLayoutImmediate(eventInfo.rectTransform);
			}
		}
		void onLogListItemExit(LogListItem item)
		{
			this._logScrollView.LogInfoHorizantal.hide();
		}

		private void addLogItem(IEventArg arg)
		{
			// level is left unset here; onEventAfter fills it in when the event finishes.
			LogItem item = new LogItem
			{
				arg = arg
			};

			logItems.Add(item);
			this._logScrollView.LogList.updateLogListCount(logItems.Count);
		}
		/// <summary>
		/// Example: {cardDefine:3,105} becomes the name of card define 105 in pool 3, and a value
		/// that fails to parse, such as an id too large for int, gives the unknown-card text.
		/// {card:12} becomes card 12's name from its snapshot, or from its current define if there
		/// is none; a missing card also gives the unknown-card text.
		/// </summary>
		string processLogInfo(string info, EventArg arg)
		{
			///{cardDefine:name} >> {cardDefine:cardPoolId,cardDefineId}
			info = Regex.Replace(info, cardDefinePattern, (m) =>
			{
				if (int.TryParse(m.Groups["id"].Value, out var id) &&
					long.TryParse(m.Groups["poolId"].Value, out var poolId))
				{
					var define = this.tableManager.getCardDefine(poolId, id);
					return this.tableManager.getCardName(define);
				}
				return this._main.lang._("未知卡牌");
			});
			///{card:name} >> {card:id}
			info = Regex.Replace(info, cardPattern, (m) =>
			{
				if (int.TryParse(m.Groups["id"].Value, out var id))
				{
					var card = this.tableManager.game.getCard(id);
					if (card != null)
					{
						var snapshot =
							this.getCardSnapshotOfEvent(card, arg);
						var define = snapshot?.define ?? card.define;
						return this.tableManager.getCardName(define);
					}
				}
				return this._main.lang._("未知卡牌");
			});
			return info;
		}
		/// <summary>
		/// Reads the card's state from before the event, so the log shows the card as it was when
		/// the event happened.
		/// </summary>
		CardSnapshot getCardSnapshotOfEvent(TouhouCardEngine.Card card, IEventArg arg)
		{
			return this._game.getCardSnapshotBeforeEvent(card, arg);
		}

		/// <summary>
		/// A live card with an event uses only the snapshot's define, so no snapshot gives null,
		/// which getCardImageByEvent turns into the default sprite. Without an event, the live
		/// define is used; without a live card, the describable's own define is used.
		/// </summary>
		CardDefine getCardDefineByEvent(DescribableCard card, IEventArg arg)
		{
			if (card is null)
			{
				return null;
			}

			var card_t = card.card;
			if (card_t != null)
			{
				if (arg != null)
				{
					return getCardSnapshotOfEvent(card_t, arg)?.define;
				}
				else
				{
					return card_t.define;
				}
			}

			var define = card.define;
			if (define != null)
			{
				return define;
			}
			return null;
		}



		async Task<Sprite> getCardImageByEvent(DescribableCard card, IEventArg arg)
		{
			var define = getCardDefineByEvent(card, arg);
			if (define == null)
			{
				return this._main.card.getDefaultSprite();
			}
			return await this.tableManager.loadCardImage(define);
		}
		/// <summary>
		/// Unlike getCardDefineByEvent, this falls back to the live card's define when no snapshot
		/// exists; with neither a live card nor a define, the UI is left as it was.
		/// </summary>
		async Task setCardUIByEvent(UI.Card ui, DescribableCard card, IEventArg arg)
		{
			if (ui == null || card is null)
			{
				return;
			}

			var card_t = card.card;
			if (card_t != null)
			{//卡牌可用
				if (arg != null)//查找事件发生时的卡牌快照
				{
					var snapshot = getCardSnapshotOfEvent(card_t, arg);
					if (snapshot != null)
					{
						var cardDescriptor = new CardDescriptor(this._game, snapshot);
						await UIHelper.setCard(ui, cardDescriptor, this.tableManager, true);
						return;
					}
				}

				await UIHelper.setCardDefine(ui, card_t.define, this.tableManager, true);
			}
			else
			{
				var define = card.define;
				if (define != null)
				{
					await UIHelper.setCardDefine(ui, define, this.tableManager, true);
				}
			}
		}

		/// <summary>
		/// Walks up child's parent chain, adding one to depth for each link including the matching
		/// one, and returns true at the first link equal to parent. Example: child.parent.parent ==
		/// parent returns true with depth raised by 2. A depth above 100 throws
		/// StackOverflowException, which bounds the walk on a chain that loops.
		/// </summary>
		internal static bool IsParentEventArg(IEventArg parent, IEventArg child, ref int depth)
		{
			if (depth > 100)
			{
				throw new StackOverflowException();
			}
			if (child == null)
			{
				return false;
			}
			if (parent == null)
			{
				return false;
			}
			if (child.parent == null)
			{
				return false;
			}
			if (child.parent == parent)
			{
				depth++;
				return true;
			}
			depth++;
			return IsParentEventArg(parent, child.parent, ref depth);
		}


		private const string cardDefinePattern = @"{cardDefine:(?<poolId>-?\d+),(?<id>-?\d+)}";
		private const string cardPattern = @"{card:(?<id>-?\d+)}";
	}
}
