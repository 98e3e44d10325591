/*
 * Wraps a Card view as an editor list entry. It re-raises the card's hover events, its button
 * click and Unity drag callbacks as events that carry this item, and it can show a used/max
 * counter.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TouhouCardEngine;
using UnityEngine.EventSystems;

namespace UI
{
    public class EditorCardListItem : MonoBehaviour,IBeginDragHandler,IDragHandler,IEndDragHandler
    {
        [SerializeField] Card _card;
        [SerializeField] Button _button;
        [SerializeField] GameObject _countGameObject;
        [SerializeField] Text    _countText;
        public event Action<EditorCardListItem> onClick;
        public event Action<EditorCardListItem> onHoverEnter;
        public event Action<EditorCardListItem> onHoverExit;
        public event Action<EditorCardListItem,PointerEventData> onBeginDrag;
        public event Action<EditorCardListItem,PointerEventData> onDrag;
        public event Action<EditorCardListItem,PointerEventData> onEndDrag;

        public Card card{get{return _card;}}

        /// <summary>
        /// Fills the counter as "count/max", for example 2 and 3 give "2/3". It does nothing if
        /// either counter reference is not assigned.
        /// </summary>
        public void showCount(int count,int max){
            if(_countGameObject == null)return;
            if(_countText == null)return;
            _countGameObject.SetActive(true);
            _countText.text = string.Format("{0}/{1}",count,max);
        }

        public void hideCount(){
            if(_countGameObject == null)return;
            _countGameObject.SetActive(false);
        }

        /// <summary>
        /// The hover lambdas ignore the Card argument and pass this item, so listeners learn which
        /// list entry is hovered.
        /// </summary>
        protected void Awake() {
            _button.onClick.AddListener(onClickCallback);
            _card.onHoverEnter+=(card)=>onHoverEnter?.Invoke(this);
            _card.onHoverExit+=(card)=>onHoverExit?.Invoke(this);
        }
        
        private void onClickCallback(){
            onClick?.Invoke(this);
        }


        /// <summary>
        /// Drag events are raised on every call, with no interactable check and no forwarding to a
        /// parent ScrollRect.
        /// </summary>
        void IBeginDragHandler.OnBeginDrag(PointerEventData eventData)
        {
            onBeginDrag?.Invoke(this,eventData);
        }
        void IDragHandler.OnDrag(PointerEventData eventData)
        {
            onDrag?.Invoke(this,eventData);
        }
        void IEndDragHandler.OnEndDrag(PointerEventData eventData)
        {
            onEndDrag?.Invoke(this,eventData);
        }
    }
}
