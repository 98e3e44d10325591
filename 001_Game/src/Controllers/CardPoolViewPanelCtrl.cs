/*
 * Builds a filterable, sortable list of card definitions from a set of loaded card pools and hands
 * the result to the card list controller. display loads the pools, fills every filter row of the
 * UI with its options and starting selections, then calls updateContents. After that, each UI
 * change caught by the Awake handlers replaces one selection array and calls updateContents again.
 * The selection arrays line up by index with their options: pools with _cardPools, characters with
 * _characterRefs shifted by one for the neutral entry, costs with costFilters, and types with
 * cardTypes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Game;
using UnityEngine;
using UnityEngine.EventSystems;
using TouhouCardEngine;
using UI;

namespace Controllers
{
    /// <summary>
    /// 卡池浏览面板Controller：卡池、人物、费用、类型的筛选，排序与搜索（CardPoolViewPanel），
    /// 以及筛选出的卡牌列表（CardListPanelCtrl），列表的事件原样转发。
    /// </summary>
    class CardPoolViewPanelCtrl : GameObjectCtrl<MainSceneCtrl>
    {
        [SerializeField]
        private CardPoolViewPanel _ui;
        [SerializeField]
        private CardListPanelCtrl _list;

        #region 事件
        /// <summary>
        /// Each add and remove goes straight to the same event on _list, so handlers subscribed
        /// here are stored on the list controller, not on this panel.
        /// </summary>
        public event Action<CardDefine> onClickCard
        {
            add { _list.onClickCard += value; }
            remove { _list.onClickCard -= value; }
        }
        public event Func<CardDefine, PointerEventData, Task<bool>> onStartDragCard
        {
            add { _list.onStartDragCard += value; }
            remove { _list.onStartDragCard -= value; }
        }
        public event Func<CardDefine, PointerEventData, Task<bool>> onDragCard
        {
            add { _list.onDragCard += value; }
            remove { _list.onDragCard -= value; }
        }
        public event Func<CardDefine, PointerEventData, Task<bool>> onEndDragCard
        {
            add { _list.onEndDragCard += value; }
            remove { _list.onEndDragCard -= value; }
        }
        public event Action<EditorCardListItem, CardDefine> onCardHoverEnter
        {
            add { _list.onCardHoverEnter += value; }
            remove { _list.onCardHoverEnter -= value; }
        }
        public event Action<EditorCardListItem, CardDefine> onCardHoverExit
        {
            add { _list.onCardHoverExit += value; }
            remove { _list.onCardHoverExit -= value; }
        }
        public event Action<int, EditorCardListItem> onUpdateCardListItem
        {
            add { _list.onUpdateCardListItem += value; }
            remove { _list.onUpdateCardListItem -= value; }
        }
        #endregion

        /// <summary>
        /// 卡牌列表。
        /// </summary>
        public CardListPanelCtrl list => _list;

        /// <summary>
        /// The last label stands for every cost from 7 up. updateContents matches index 7 with cost
        /// &gt;= 7 and every other index with cost equal to the index.
        /// </summary>
        private static readonly string[] costFilters = { "0", "1", "2", "3", "4", "5", "6", "7+" };
        /// <summary>
        /// type is compared with CardDefine.type in updateContents, and name is the string table
        /// key shown through the card-type context. The order of this array fixes the indices of
        /// _typeValues.
        /// </summary>
        private static readonly (string type, string name)[] cardTypes =
        {
            ("Servant", StringTable.CARD_TYPE_SERVANT), ("Spell", StringTable.CARD_TYPE_SPELL), ("Item", StringTable.CARD_TYPE_ITEM),
            ("Master", StringTable.CARD_TYPE_MASTER), ("Skill", StringTable.CARD_TYPE_SKILL),
        };
        /// <summary>
        /// Holds only the pools that loaded. _cardPoolValues[i] tells whether _cardPools[i] is
        /// ticked, so the two must keep the same length.
        /// </summary>
        private readonly List<CardPool> _cardPools = new List<CardPool>();
        private bool[] _cardPoolValues = Array.Empty<bool>();
        /// <summary>
        /// Entry i is option i + 1 of the character filter, because option 0 is the neutral entry.
        /// </summary>
        private DefineReference[] _characterRefs = Array.Empty<DefineReference>();
        /// <summary>
        /// 只列出中立卡与可携带的人物的卡
        /// </summary>
        private bool _onlyCharacters;
        /// <summary>
        /// Its length is _characterRefs.Length + 1, with index 0 for neutral cards.
        /// </summary>
        private bool[] _characterValues = Array.Empty<bool>();
        private bool[] _costValues = Array.Empty<bool>();
        private bool[] _typeValues = Array.Empty<bool>();
        /// <summary>
        /// 0 sorts by cost and then by name; any other value sorts by name and then by cost.
        /// display does not reset this or _search, and writes both back into the UI.
        /// </summary>
        private int _sortType;
        private string _search = string.Empty;
        /// <summary>
        /// An extra test from the caller of display, applied before the UI filters; null lets every
        /// card through.
        /// </summary>
        private Predicate<CardDefine> _filter;

        /// <summary>
        /// 显示面板：卡池filterCardPools中的卡（null为全部本地卡池），按界面上的筛选、排序与搜索，
        /// 以及filterCardDefines（所选卡池）、filterCardDefineRefs（可携带的人物）和filter过滤后列出。
        /// </summary>
        public async Task display(long[] filterCardPools = null, long[] filterCardDefines = null, DefineReference[] filterCardDefineRefs = null, Predicate<CardDefine> filter = null)
        {
            gameObject.SetActive(true);
            _filter = filter;
            _cardPools.Clear();
            // With no pool list given, every local card pool is offered.
            var poolIds = filterCardPools ?? game.card.getLocalCardPoolInfos().Select(i => i.cardPoolId).ToArray();
            var poolNames = new List<string>();
            var poolValues = new List<bool>();
            foreach (var poolId in poolIds)
            {
                // Pools that come back null are skipped, so poolNames and poolValues stay aligned
                // with _cardPools.
                var (info, pool) = await game.card.getOrLoadCardPool(game.card.getLocalCardPoolReference(poolId), true);
                if (pool == null)
                    continue;
                _cardPools.Add(pool);
                poolNames.Add(game.card.getCardPoolName(info));
                // A pool starts ticked when no list was given or when the list holds its id; the
                // ids in filterCardDefines are compared against pool ids.
                poolValues.Add(filterCardDefines == null || filterCardDefines.Contains(poolId));
            }
            // Choosing pools only makes sense when more than one pool loaded.
            _ui.enableCardPoolFilter(_cardPools.Count > 1);
            _ui.setCardPoolOptions(poolNames.ToArray());
            _cardPoolValues = poolValues.ToArray();
            _ui.setCardPoolValues(_cardPoolValues);

            // 可选的人物：给定的人物，否则卡池中所有的英雄；第一项是中立
            _onlyCharacters = filterCardDefineRefs != null;
            // Without given refs, the masters are collected from every loaded pool, including
            // pools that start unticked.
            _characterRefs = filterCardDefineRefs ?? _cardPools.SelectMany(p => p.cardDefineList).Where(c => c.isMaster()).Select(c => c.getDefineRef()).ToArray();
            // Prepending the neutral label shifts each character's option index to its ref index +
            // 1, which the match in updateContents undoes with i - 1.
            _ui.setCharacterFilters(_characterRefs.Select(r => game.card.getCardName(game.card.getLocalCardPoolReference(r.cardPoolId), r.defineId))
                .Prepend(game.lang._(StringTable.CARDVIEW_CHARACTER_NEUTRAL)).ToArray());
            // The character, cost and type filters all start with nothing ticked, which
            // updateContents treats as no restriction.
            _characterValues = new bool[_characterRefs.Length + 1];
            _ui.setCharacterFilter(_characterValues);
            _ui.setCostFilters(costFilters);
            _costValues = new bool[costFilters.Length];
            _ui.setCostFilter(_costValues);
            _ui.setTypeFilters(cardTypes.Select(t => game.lang._p(StringTable.CONTEXT_CARD_TYPE_NAME, t.name)).ToArray());
            _typeValues = new bool[cardTypes.Length];
            _ui.setTypeFilter(_typeValues);
            _ui.setSortTypes(new[] { game.lang._(StringTable.CARDVIEW_SORTTYPE_COST), game.lang._(StringTable.CARDVIEW_SORTTYPE_NAME) });
            _ui.setSortType(_sortType);
            _ui.setSearchInputField(_search);
            updateContents();
        }

        public Task hide()
        {
            gameObject.SetActive(false);
            return Task.CompletedTask;
        }

        /// <summary>
        /// 按当前的卡池与筛选重新列出卡牌。
        /// </summary>
        public void updateContents()
        {
            // 未勾选任何选项的筛选不起作用
            bool pass(bool[] values, Func<int, bool> match) => !values.Any(v => v) || values.Select((v, i) => v && match(i)).Any(v => v);
            // The index passed to Where is the pool's position in _cardPools, which is the same as
            // its slot in _cardPoolValues.
            var cards = _cardPools.Where((p, i) => _cardPoolValues[i]).SelectMany(p => p.cardDefineList).Where(card =>
            {
                var charRef = card.getCharacterRef();
                // A card with no character ref, or with DefineReference.Empty, counts as neutral.
                bool neutral = charRef == null || charRef == DefineReference.Empty;
                // When display was given character refs, cards of any other character are dropped
                // whatever the ticks are; neutral cards stay.
                if (!neutral && _onlyCharacters && !_characterRefs.Contains(charRef))
                    return false;
                var cost = card.getCost();
                // Every test must pass. The search is a case-insensitive substring match against
                // the card's display name; an empty search matches all.
                return (_filter == null || _filter(card)) &&
                    pass(_characterValues, i => i == 0 ? neutral : _characterRefs[i - 1] == charRef) &&
                    pass(_costValues, i => i == costFilters.Length - 1 ? cost >= i : cost == i) &&
                    pass(_typeValues, i => card.type == cardTypes[i].type) &&
                    (string.IsNullOrEmpty(_search) || game.card.getCardName(card).IndexOf(_search, StringComparison.OrdinalIgnoreCase) >= 0);
            });
            // Fetches each display name once, so the sort keys below read from the dictionary
            // instead of calling getCardName on every comparison.
            var names = cards.ToDictionary(c => c, c => game.card.getCardName(c));
            cards = _sortType == 0 ?
                cards.OrderBy(c => c.getCost()).ThenBy(c => names[c], GBStringComparer.Default) :
                cards.OrderBy(c => names[c], GBStringComparer.Default).ThenBy(c => c.getCost());
            _list.updateCards(cards.ToArray());
        }

        protected void Awake()
        {
            // Each handler replaces the stored selection with the array the UI reports and
            // rebuilds the list at once.
            _ui.onCardPoolsValueChanged += v => { _cardPoolValues = v; updateContents(); };
            _ui.onCharacterFilterValueChanged += v => { _characterValues = v; updateContents(); };
            _ui.onCostFilterValueChanged += v => { _costValues = v; updateContents(); };
            _ui.onTypeFilterValueChanged += v => { _typeValues = v; updateContents(); };
            _ui.onSortTypeValueChanged += v => { _sortType = v; updateContents(); };
            _ui.onSearchInputFieldValueChanged += v => { _search = v; updateContents(); };
        }

        public void enableCount(bool value)
        {
            _list.enableCount(value);
        }

        public CardDefine getCardDefineAt(int index)
        {
            return _list.getCardDefineAt(index);
        }
    }
}
