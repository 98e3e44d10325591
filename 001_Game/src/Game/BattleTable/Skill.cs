/*
 * Shows a player's skill. autoBind caches its image and cost number by child name. The setters
 * write the cost as text or show and hide it, and three animator bools hold the open, usable and
 * highlight states. Six explicit EventSystem handlers pass each pointer or drag event on to the
 * matching C# event, with the skill as sender.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Game.BattleTable
{
    /// <summary>
    /// A player's skill with its cost number. Relays pointer and drag events as C# events carrying
    /// the skill itself.
    /// </summary>
    public class Skill : TableUnit, IPointerClickHandler, IEventSystemHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField]
        private MeshRenderer _imageRenderer;

        [SerializeField]
        private PropertyNumber _costNumber;

        public PropertyNumber costNumber => _costNumber;

        public event Action<Skill, PointerEventData> onClick;

        public event Action<Skill, PointerEventData> onBeginDrag;

        public event Action<Skill, PointerEventData> onDrag;

        public event Action<Skill, PointerEventData> onEndDrag;

        public event Action<Skill, PointerEventData> onPointerEnter;

        public event Action<Skill, PointerEventData> onPointerExit;

        /// <summary>
        /// TableUnit's binding runs first. A missing "Image" or "CostNumber" child makes Find
        /// return null, and the chained GetComponent then throws.
        /// </summary>
        public override void autoBind()
        {
            base.autoBind();
            _imageRenderer = transform.Find("Image").GetComponent<MeshRenderer>();
            _costNumber = transform.Find("CostNumber").GetComponent<PropertyNumber>();
        }

        public void setImageSprite(Sprite sprite)
        {
            _imageRenderer.setTableImageSprite(sprite);
        }

        public void setCost(int value)
        {
            // The int becomes its decimal text, so a cost of 0 shows as "0".
            _costNumber.text = value + string.Empty;
        }

        public void setCostVisible(bool value)
        {
            // Only the number's object is switched; setCost still writes the text while it is
            // hidden.
            _costNumber.gameObject.SetActive(value);
        }

        /// <summary>
        /// An open skill can still be used this turn.
        /// </summary>
        public void setOpen(bool value)
        {
            // isOpen, isCanUse and isHighlight are separate bools, and the animator controller
            // must define each name.
            animator.SetBool("isOpen", value);
        }

        public void setUsable(bool value)
        {
            animator.SetBool("isCanUse", value);
        }

        public void setHighlight(bool value)
        {
            animator.SetBool("isHighlight", value);
        }

        void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
        {
            // With no subscribers nothing happens; otherwise listeners get this skill and the raw
            // event data.
            this.onClick?.Invoke(this, eventData);
        }

        void IBeginDragHandler.OnBeginDrag(PointerEventData eventData)
        {
            this.onBeginDrag?.Invoke(this, eventData);
        }

        void IDragHandler.OnDrag(PointerEventData eventData)
        {
            this.onDrag?.Invoke(this, eventData);
        }

        void IEndDragHandler.OnEndDrag(PointerEventData eventData)
        {
            this.onEndDrag?.Invoke(this, eventData);
        }

        void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
        {
            this.onPointerEnter?.Invoke(this, eventData);
        }

        void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
        {
            this.onPointerExit?.Invoke(this, eventData);
        }
    }
}
