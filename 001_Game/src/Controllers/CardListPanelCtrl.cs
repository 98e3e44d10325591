/*
 * Connects a card list view to a list of card definitions and turns input on list cells into
 * events about cards. The view reports cells being enabled, disabled and updated by index. The
 * controller adds each cell's input handlers when the cell is enabled and removes them when it is
 * disabled. On update it fills the cell's card from the stored list. For every pointer event it
 * looks up the cell's current index in the view and passes the matching definition to subscribers.
 * Drag events go to subscribers first, and any drag that no subscriber handles goes to the scroll
 * rect so the list still scrolls. `updateCards` supplies the data, and `Awake` wires the view
 * callbacks once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using BJSYGameCore;
using Game;
using UI;

namespace Controllers
{
    /// <summary>
    /// 卡牌列表面板Controller。
    /// </summary>
    class CardListPanelCtrl : MonoBehaviour
    {
        #region 事件
        /// <summary>
        /// 卡牌被点击时。
        /// </summary>
        public event Action<TouhouCardEngine.CardDefine> onClickCard;
        /// <summary>
        /// 卡牌被拖动开始时。
        /// 返回true表示已经处理了dragStart，则其它位置将不会处理。
        /// </summary>
        public event Func<TouhouCardEngine.CardDefine, PointerEventData, Task<bool>> onStartDragCard;
        /// <summary>
        /// Raised for each drag move, with the same contract as start: true means handled, and
        /// false or no subscriber sends the move to the scroll rect.
        /// </summary>
        public event Func<TouhouCardEngine.CardDefine, PointerEventData, Task<bool>> onDragCard;
        /// <summary>
        /// 卡牌被拖动结束时。
        /// </summary>
        public event Func<TouhouCardEngine.CardDefine, PointerEventData, Task<bool>> onEndDragCard;
        /// <summary>
        /// 卡牌Hover进入时触发。
        /// </summary>
        public event Action<EditorCardListItem, TouhouCardEngine.CardDefine> onCardHoverEnter;
        /// <summary>
        /// 卡牌Hover退出时触发。
        /// </summary>
        public event Action<EditorCardListItem, TouhouCardEngine.CardDefine> onCardHoverExit;
        #endregion

        public ScrollRect cardListScrollRect { get { return _ui.cardListScrollRect; } }

        /// <summary>
        /// 是否隐藏当前卡表数量。
        /// </summary>
        [SerializeField]
        private bool _hideCount = true;

        /// <summary>
        /// Holds data in the same positions the view reports, so view indices are used directly as
        /// indexes into this list.
        /// </summary>
        private List<TouhouCardEngine.CardDefine> _cardDefineList = new();

        /// <summary>
        /// Unity组建管理器。
        /// 用于加载预制体等。
        /// </summary>
        private Game.MainManager game;

        /// <summary>
        /// 卡列表面板。
        /// </summary>
        [SerializeField]
        private CardListPanel _ui = default;

        /// <summary>
        /// 更新卡牌。
        /// </summary>
        /// <param name="cardDefines"></param>
        public void updateCards(IEnumerable<TouhouCardEngine.CardDefine> cardDefines)
        {
            _cardDefineList.Clear();
            _cardDefineList.AddRange(cardDefines);
            // Only the count goes to the view here; each cell's content is filled later, per
            // index, through `onUpdateCardListItemCallback`.
            _ui.updateCardListCount(_cardDefineList.Count);
        }

        /// <summary>
        /// 设置是否展示卡牌数量。
        /// </summary>
        /// <param name="value"></param>
        public void enableCount(bool value)
        {
            // Stored inverted, and read only when a cell is next updated.
            _hideCount = !value;
        }

        /// <summary>
        /// 获取指定索引位置的卡牌。
        /// </summary>
        /// <param name="index"></param>
        public TouhouCardEngine.CardDefine getCardDefineAt(int index)
        {
            // Uses the List indexer, so an index outside 0..Count-1 throws
            // `ArgumentOutOfRangeException`.
            return _cardDefineList[index];
        }

        /// <summary>
        /// 获取指定卡牌item的索引。
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public int getCardListItemIndex(EditorCardListItem item)
        {
            return _ui.getCardItemIndex(item.transform as RectTransform);
        }

        protected void Awake()
        {
            // Looked up in this object's own scene; its `card` member is passed when loading card
            // visuals for cells.
            game = TransformHelper.findComponentInScene<MainManager>(gameObject.scene);

            // Subscribed once for the component's lifetime; nothing in this class unsubscribes
            // these three.
            _ui.onEnableCardListItem += onEnableCardListItemCallback;
            _ui.onDisableCardListItem += onDisableCardListItemCallback;
            _ui.onUpdateCardListItem += onUpdateCardListItemCallback;
        }

        #region 卡牌列表格子

        private void onEnableCardListItemCallback(int index, RectTransform itemRect)
        {
            EditorCardListItem item = itemRect.GetComponent<EditorCardListItem>();

            // Each handler added here is removed by the disable callback, so a cell enabled again
            // does not deliver each event twice.
            item.onClick += onClickCardListItem;

            item.onHoverEnter += onCardListItemHoverEnterCallback;
            item.onHoverExit += onCardListItemHoverExitCallback;

            item.onBeginDrag += onStartDragCardListItemCallback;
            item.onDrag += onDragCardListItemCallback;
            item.onEndDrag += onEndDragCardListItemCallback;
        }

        private void onDisableCardListItemCallback(int index, RectTransform itemRect)
        {
            EditorCardListItem item = itemRect.GetComponent<EditorCardListItem>();

            item.onClick -= onClickCardListItem;

            item.onHoverEnter -= onCardListItemHoverEnterCallback;
            item.onHoverExit -= onCardListItemHoverExitCallback;

            item.onBeginDrag -= onStartDragCardListItemCallback;
            item.onDrag -= onDragCardListItemCallback;
            item.onEndDrag -= onEndDragCardListItemCallback;
        }

        /// <summary>
        /// 更新指定序号的卡牌item。
        /// </summary>
        /// <param name="index"></param>
        private async void onUpdateCardListItemCallback(int index, RectTransform itemRect)
        {
            // The view may ask for an index the current data does not cover, for example after
            // `updateCards` got a shorter list; the cell is then left untouched.
            if (index < 0 || index >= _cardDefineList.Count)
                return;

            EditorCardListItem item = itemRect.GetComponent<EditorCardListItem>();

            if (_hideCount)
                item.hideCount();

            TouhouCardEngine.CardDefine cardDefine = _cardDefineList[index];
            // The update event is raised only after this await finishes, so listeners see the cell
            // with its card already set.
            await UIHelper.setCardDefine(item.card, cardDefine, game.card, useDefaultIfNotInCacheAndNotLoaded: true);

            onUpdateCardListItem?.Invoke(index, item);
        }
        /// <summary>
        /// 更新指定序号的卡牌item发生后触发。
        /// </summary>
        public event Action<int, EditorCardListItem> onUpdateCardListItem;

        #endregion

        #region 卡牌列表事件处理

        private void onClickCardListItem(EditorCardListItem item)
        {
            // The index is resolved from the cell's transform when the event fires, so it reflects
            // whatever position the view currently gives this cell.
            int index = _ui.getCardItemIndex(item.transform as RectTransform);
            TouhouCardEngine.CardDefine cardDefine = _cardDefineList[index];

            onClickCard?.Invoke(cardDefine);
        }

        private void onCardListItemHoverEnterCallback(EditorCardListItem item)
        {
            int index = _ui.getCardItemIndex(item.transform as RectTransform);
            TouhouCardEngine.CardDefine cardDefine = _cardDefineList[index];

            onCardHoverEnter?.Invoke(item, cardDefine);
        }
        private void onCardListItemHoverExitCallback(EditorCardListItem item)
        {
            int index = _ui.getCardItemIndex(item.transform as RectTransform);
            // A negative index means the view has no position for this item, so the exit event is
            // dropped.
            if (index < 0) return;
            TouhouCardEngine.CardDefine cardDefine = _cardDefineList[index];

            onCardHoverExit?.Invoke(item, cardDefine);
        }

        private async void onStartDragCardListItemCallback(EditorCardListItem item, PointerEventData eventData)
        {
            int index = _ui.getCardItemIndex(item.transform as RectTransform);
            // A cell without a position still lets the user scroll the list by dragging it.
            if (index < 0)
            {
                _ui.cardListScrollRect.OnBeginDrag(eventData);
                return;
            }

            TouhouCardEngine.CardDefine cardDefine = _cardDefineList[index];

            // With no subscriber the result is false. With several subscribers, a multicast Func
            // yields only the last one's task. For example, if that task yields true nothing more
            // happens, and if it yields false the scroll rect receives `OnBeginDrag`.
            bool handled = await (onStartDragCard?.Invoke(cardDefine, eventData) ?? Task.FromResult(false));
            if (!handled)
            {
                _ui.cardListScrollRect.OnBeginDrag(eventData);
                return;
            }
        }
        private async void onDragCardListItemCallback(EditorCardListItem item, PointerEventData eventData)
        {
            int index = _ui.getCardItemIndex(item.transform as RectTransform);
            if (index < 0)
            {
                _ui.cardListScrollRect.OnDrag(eventData);
                return;
            }

            TouhouCardEngine.CardDefine cardDefine = _cardDefineList[index];

            // Each move is forwarded to the scroll rect only after the subscriber's task
            // completes.
            bool handled = await (onDragCard?.Invoke(cardDefine, eventData) ?? Task.FromResult(false));
            if (!handled)
            {
                _ui.cardListScrollRect.OnDrag(eventData);
                return;
            }
        }
        private async void onEndDragCardListItemCallback(EditorCardListItem item, PointerEventData eventData)
        {
            int index = _ui.getCardItemIndex(item.transform as RectTransform);
            if (index < 0)
            {
                _ui.cardListScrollRect.OnEndDrag(eventData);
                return;
            }

            TouhouCardEngine.CardDefine cardDefine = _cardDefineList[index];

            // Same rule on release: an unhandled end goes to the scroll rect so it can finish its
            // own drag.
            bool handled = await (onEndDragCard?.Invoke(cardDefine, eventData) ?? Task.FromResult(false));
            if (!handled)
            {
                _ui.cardListScrollRect.OnEndDrag(eventData);
                return;
            }
        }

        #endregion
    }
}
