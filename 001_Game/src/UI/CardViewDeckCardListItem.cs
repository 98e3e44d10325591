/*
 * Shows one card row in a deck list, with a name, an image and an optional count badge. It turns
 * Unity pointer, drag and deselect callbacks into C# events that carry the item itself, so one
 * listener can serve many rows. Drag events that no listener consumes are passed on to the
 * enclosing ScrollRect, so the list still scrolls.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace UI
{
    public class CardViewDeckCardListItem :MonoBehaviour , IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler, IDeselectHandler
    {
        [SerializeField] Text _nameText;
        [SerializeField] Image _image;
        [SerializeField] Text _numberText;
        public event Action<CardViewDeckCardListItem,PointerEventData> onBeginDrag;
        public event Action<CardViewDeckCardListItem,PointerEventData> onDrag;
        public event Action<CardViewDeckCardListItem,PointerEventData> onEndDrag;
        public event Action<CardViewDeckCardListItem,PointerEventData> onClick;
        public event Action<CardViewDeckCardListItem,PointerEventData> onPointerEnter;
        public event Action<CardViewDeckCardListItem,PointerEventData> onPointerExit;
        public event Action<CardViewDeckCardListItem> onDeselect;

        /// <summary>
        /// When false, the drag and click events are suppressed. Hover and deselect events are
        /// still raised.
        /// </summary>
        public bool interactable{get;set;} = true;

        /// <summary>
        /// Passes a count of 0, which hides the badge.
        /// </summary>
        public void updateView(string name,Sprite sprite){
            updateView(name,sprite,0);
        }

        /// <summary>
        /// The badge is optional. A count of 0 or less hides it, and a count such as 3 shows "3".
        /// </summary>
        public void updateView(string name,Sprite sprite,int count){
            _nameText.text = name;
            _image.sprite = sprite;
            if(_numberText != null){
                if(count > 0){
                    _numberText.gameObject.SetActive(true);
                    _numberText.text = count.ToString();
                } else{
                    _numberText.gameObject.SetActive(false);
                }
            }

            
        }

        /// <summary>
        /// Because this item handles drag itself, the event system does not deliver the drag to the
        /// parent ScrollRect. If no listener called Use on eventData, the call is forwarded by hand
        /// so the list scrolls instead. The same pattern repeats for OnDrag and OnEndDrag.
        /// </summary>
        void IBeginDragHandler.OnBeginDrag(PointerEventData eventData)
        {
            if (interactable)
            {
                onBeginDrag?.Invoke(this, eventData);
            }
            if (!eventData.used)
            {
                GetComponentInParent<ScrollRect>()?.SendMessage("OnBeginDrag", eventData, SendMessageOptions.DontRequireReceiver);
            }
        }

        /// <summary>
        /// If the begin-drag was forwarded, this must be forwarded too, so the ScrollRect gets a
        /// complete drag sequence.
        /// </summary>
        void IDragHandler.OnDrag(PointerEventData eventData)
        {
            if (interactable)
            {
                onDrag?.Invoke(this, eventData);
            }
            if (!eventData.used)
            {
                GetComponentInParent<ScrollRect>()?.SendMessage("OnDrag", eventData, SendMessageOptions.DontRequireReceiver);
            }
        }

        void IEndDragHandler.OnEndDrag(PointerEventData eventData)
        {
            if (interactable)
            {
                onEndDrag?.Invoke(this, eventData);
            }
            if (!eventData.used)
            {
                GetComponentInParent<ScrollRect>()?.SendMessage("OnEndDrag", eventData, SendMessageOptions.DontRequireReceiver);
            }
        }

        void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
        {
            if (interactable)
            {
                onClick?.Invoke(this, eventData);
            }
        }
        void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
        {
            onPointerEnter?.Invoke(this, eventData);
        }

        void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
        {
            onPointerExit?.Invoke(this, eventData);
        }

        void IDeselectHandler.OnDeselect(BaseEventData eventData)
        {
            onDeselect?.Invoke(this);
        }
    }
}
