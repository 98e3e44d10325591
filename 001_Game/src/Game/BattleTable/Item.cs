/*
 * Shows a player's item on the table. autoBind finds its child objects by name, the setters write
 * numbers as text or switch marker objects on and off, and the animator holds its open state.
 * Unity's EventSystem calls the pointer enter and exit handlers, which pass the call on as events,
 * so listeners subscribe instead of calling the handlers.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Game.BattleTable
{
    /// <summary>
    /// A player's item (weapon) slot with attack and durability numbers. Relays pointer enter and
    /// exit as C# events carrying the item itself.
    /// </summary>
    public class Item : TableUnit, IPointerEnterHandler, IEventSystemHandler, IPointerExitHandler
    {
        [SerializeField]
        private MeshRenderer _imageRenderer;

        [SerializeField]
        private PropertyNumber _attackNumber;

        [SerializeField]
        private PropertyNumber _durabilityNumber;

        [SerializeField]
        private GameObject _lastwordObj;

        [SerializeField]
        private GameObject _lethalObj;

        [SerializeField]
        private GameObject _lifeDrainObj;

        public PropertyNumber attackNumber => _attackNumber;

        public PropertyNumber durabilityNumber => _durabilityNumber;

        public event Action<Item, PointerEventData> onPointerEnter;

        public event Action<Item, PointerEventData> onPointerExit;

        /// <summary>
        /// TableUnit's own binding runs first. Each child is then found by its exact name, so the
        /// prefab's child names must match these strings; if one is missing, Find returns null and
        /// the chained call throws.
        /// </summary>
        public override void autoBind()
        {
            base.autoBind();
            _imageRenderer = transform.Find("Image").GetComponent<MeshRenderer>();
            _attackNumber = transform.Find("AttackNumber").GetComponent<PropertyNumber>();
            _durabilityNumber = transform.Find("DurabilityNumber").GetComponent<PropertyNumber>();
            _lastwordObj = transform.Find("Lastword").gameObject;
            _lethalObj = transform.Find("Lethal").gameObject;
            _lifeDrainObj = transform.Find("LifeDrain").gameObject;
        }

        /// <summary>
        /// Shows or hides the whole item.
        /// </summary>
        public void setExist(bool value)
        {
            // An inactive object gets no pointer events, so a hidden item also stops raising
            // onPointerEnter and onPointerExit.
            base.gameObject.SetActive(value);
        }

        public void setImageSprite(Sprite sprite)
        {
            _imageRenderer.setTableImageSprite(sprite);
        }

        public void setAttack(int value)
        {
            // Adding string.Empty turns the int into its decimal text, so 3 shows as "3" and -1 as
            // "-1".
            _attackNumber.text = value + string.Empty;
        }

        public void setAttackColor(PropertyNumberColor color)
        {
            _attackNumber.setTextColor(color);
        }

        public void setLife(int value)
        {
            _durabilityNumber.text = value + string.Empty;
        }

        public void setLifeColor(PropertyNumberColor color)
        {
            _durabilityNumber.setTextColor(color);
        }

        public void setLastword(bool value)
        {
            _lastwordObj.SetActive(value);
        }

        public void setLethal(bool value)
        {
            _lethalObj.SetActive(value);
        }

        public void setLifeDrain(bool value)
        {
            _lifeDrainObj.SetActive(value);
        }

        /// <summary>
        /// An open item is shown ready, during its owner's turn.
        /// </summary>
        public void setOpen(bool value)
        {
            // The animator controller must define a bool parameter named isOpen; the value is not
            // stored in this class.
            animator.SetBool("isOpen", value);
        }

        void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
        {
            // With no subscribers the null-conditional call does nothing. Each handler gets this
            // item as sender, so one handler can serve many items.
            this.onPointerEnter?.Invoke(this, eventData);
        }

        void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
        {
            this.onPointerExit?.Invoke(this, eventData);
        }
    }
}
