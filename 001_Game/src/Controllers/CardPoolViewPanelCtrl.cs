using System;
using System.Threading.Tasks;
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
        /// 显示面板：卡池filterCardPools中的卡（null为全部本地卡池），按界面上的筛选、排序与搜索，
        /// 以及filterCardDefines（所选卡池）、filterCardDefineRefs（可携带的人物）和filter过滤后列出。
        /// </summary>
        public Task display(long[] filterCardPools = null, long[] filterCardDefines = null, DefineReference[] filterCardDefineRefs = null, Predicate<CardDefine> filter = null)
        {
            throw new NotImplementedException();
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
            throw new NotImplementedException();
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
