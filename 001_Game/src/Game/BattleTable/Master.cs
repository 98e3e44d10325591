/*
 * Shows a player's master and turns its pointer input into events. autoBind caches its child
 * objects by name. The setters then write numbers as text, or switch marker and number objects on
 * and off, while highlight and target state go to the animator. The HeadSlots property finds its
 * slots lazily, so reset can clear the secrets even when the serialized field was never filled.
 * Each explicit EventSystem handler only forwards its call to the matching event.
 */
using System;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Game.BattleTable
{
    /// <summary>
    /// A player's master (hero) with its life, attack and armor numbers and its head slots. Relays
    /// pointer and drag events as C# events carrying the master itself.
    /// </summary>
    public class Master : TableUnit, IPointerClickHandler, IEventSystemHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerUpHandler
    {
        public SimpleAnim onHeal;

        [SerializeField]
        private ParticleSystem _healEffectPrefab;

        [SerializeField]
        private MeshRenderer _imageRenderer;

        [SerializeField]
        private PropertyNumber _attackNumber;

        [SerializeField]
        private PropertyNumber _lifeNumber;

        [SerializeField]
        private PropertyNumber _armorNumber;

        [SerializeField]
        private GameObject _shieldObj;

        [SerializeField]
        private GameObject _stealthObj;

        [SerializeField]
        private GameObject _shackleObj;

        [SerializeField]
        private HeadSlots _headSlots;

        [SerializeField]
        private TextMeshPro _healText;

        public ParticleSystem healEffectPrefab => _healEffectPrefab;

        public PropertyNumber attackNumber => _attackNumber;

        public PropertyNumber lifeNumber => _lifeNumber;

        /// <summary>
        /// Returns the serialized slots. On first use with an empty field, it finds the child named
        /// HeadSlots and keeps it, so later reads skip the lookup.
        /// </summary>
        public HeadSlots HeadSlots
        {
            get
            {
                if (_headSlots == null)
                    _headSlots = transform.Find("HeadSlots").GetComponent<HeadSlots>();
                return _headSlots;
            }
        }

        public event Action<Master, PointerEventData> onClick;

        public event Action<Master, PointerEventData> onBeginDrag;

        public event Action<Master, PointerEventData> onDrag;

        public event Action<Master, PointerEventData> onEndDrag;

        public event Action<Master, PointerEventData> onPointerUp;

        /// <summary>
        /// Fills every serialized field from child names after TableUnit's own binding, so a
        /// missing child makes Find return null and this throws. _headSlots is set here too, which
        /// leaves the lazy getter nothing to look up.
        /// </summary>
        public override void autoBind()
        {
            base.autoBind();
            _imageRenderer = transform.Find("Image").GetComponent<MeshRenderer>();
            _attackNumber = transform.Find("AttackNumber").GetComponent<PropertyNumber>();
            _lifeNumber = transform.Find("LifeNumber").GetComponent<PropertyNumber>();
            _armorNumber = transform.Find("ArmorNumber").GetComponent<PropertyNumber>();
            _shieldObj = transform.Find("Shield").gameObject;
            _stealthObj = transform.Find("Stealth").gameObject;
            _shackleObj = transform.Find("Shackle").gameObject;
            _headSlots = transform.Find("HeadSlots").GetComponent<HeadSlots>();
            _healText = transform.Find("HealText").GetComponent<TextMeshPro>();
        }

        public void setImageSprite(Sprite sprite)
        {
            _imageRenderer.setTableImageSprite(sprite);
        }

        public void setLife(int value)
        {
            // The int becomes its decimal text, so 30 shows as "30".
            _lifeNumber.text = value + string.Empty;
        }

        public void setLifeColor(PropertyNumberColor color)
        {
            _lifeNumber.setTextColor(color);
        }

        public void setAttack(int value)
        {
            _attackNumber.text = value + string.Empty;
        }

        public void setAttackColor(PropertyNumberColor color)
        {
            _attackNumber.setTextColor(color);
        }

        /// <summary>
        /// Only the number's object is switched. setAttack still writes the text, so the last value
        /// appears again when the number is shown.
        /// </summary>
        public void setAttackDisplay(bool value)
        {
            _attackNumber.gameObject.SetActive(value);
        }

        public void setArmor(int value)
        {
            _armorNumber.text = value + string.Empty;
        }

        /// <summary>
        /// Works like setAttackDisplay: the armor text keeps being updated while hidden and shows
        /// its latest value when turned back on.
        /// </summary>
        public void setArmorDisplay(bool value)
        {
            _armorNumber.gameObject.SetActive(value);
        }

        public void setShield(bool value)
        {
            _shieldObj.SetActive(value);
        }

        public void setStealth(bool value)
        {
            _stealthObj.SetActive(value);
        }

        public void setShackle(bool value)
        {
            _shackleObj.SetActive(value);
        }

        /// <summary>
        /// highlight marks a master that can act or be chosen; target marks it as a target of the
        /// current selection.
        /// </summary>
        public void setHighlight(bool highlight, bool target = false)
        {
            // Both names must be bool parameters in the animator controller. target defaults to
            // false, so a call with one argument also clears the target mark.
            animator.SetBool("isHighlight", highlight);
            animator.SetBool("isTarget", target);
        }

        /// <summary>
        /// Shows the healed amount over the master.
        /// </summary>
        public void showHealText(int value)
        {
            // A plus sign goes before the amount, so 4 becomes "+4". Within this class, only reset
            // hides the text again.
            _healText.text = "+" + value;
            _healText.gameObject.SetActive(true);
        }

        /// <summary>
        /// Returns the master to its state at the start of a match: no secrets, no markers, no heal
        /// text, its animator at its first state.
        /// </summary>
        public void reset()
        {
            // Goes through the HeadSlots property rather than the field, so the slots are found
            // even if autoBind never ran. clear destroys each secret view.
            HeadSlots.clear();
            setShield(false);
            _healText.gameObject.SetActive(false);
            // Rebind restarts the animator from its default state, so states set earlier through
            // setHighlight do not carry over.
            animator.Rebind();
        }

        void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
        {
            // Each event passes this master with the raw event data and does nothing when no one
            // has subscribed.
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

        void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
        {
            this.onPointerUp?.Invoke(this, eventData);
        }
    }
}
