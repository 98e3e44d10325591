/*
 * Shows one servant on the field and turns its pointer input into events. autoBind caches the
 * image, the two numbers, the heal text and the marker objects by child name. Each setter then
 * changes just one of them: it writes an int as text, switches a marker on or off, or sets the
 * animator bools for highlight and target. Other code reads the numbers and the heal effect prefab
 * through read-only properties and removes the view with destroy. The seven explicit handlers only
 * forward Unity's EventSystem calls to the matching events.
 */
using System;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Game.BattleTable
{
    /// <summary>
    /// A servant on the field: image, attack and life numbers and one marker object per keyword
    /// state. Relays pointer and drag events as C# events carrying the servant itself.
    /// </summary>
    public class Servant : TableUnit, IPointerClickHandler, IEventSystemHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerEnterHandler, IPointerExitHandler, IPointerUpHandler
    {
        /// <summary>
        /// These are public fields, not events; this class never plays them itself.
        /// </summary>
        public SimpleAnim onHeal;
        public SimpleAnim onSilenceTrue;
        public SimpleAnim onSilenceFalse;

        [SerializeField]
        private ParticleSystem _healEffectPrefab;

        [SerializeField]
        private MeshRenderer _imageRenderer;

        [SerializeField]
        private PropertyNumber _attackNumber;

        [SerializeField]
        private PropertyNumber _lifeNumber;

        [SerializeField]
        private GameObject _tauntObj;

        [SerializeField]
        private GameObject _shieldObj;

        [SerializeField]
        private GameObject _stealthObj;

        [SerializeField]
        private GameObject _lastwordObj;

        [SerializeField]
        private GameObject _lethalObj;

        [SerializeField]
        private GameObject _lifeDrainObj;

        [SerializeField]
        private GameObject _shackleObj;

        [SerializeField]
        private GameObject _sealedObj;

        [SerializeField]
        private TextMeshPro _healText;

        public ParticleSystem healEffectPrefab => _healEffectPrefab;

        public PropertyNumber attackNumber => _attackNumber;

        public PropertyNumber lifeNumber => _lifeNumber;

        public event Action<Servant, PointerEventData> onClick;

        public event Action<Servant, PointerEventData> onBeginDrag;

        public event Action<Servant, PointerEventData> onDrag;

        public event Action<Servant, PointerEventData> onEndDrag;

        public event Action<Servant, PointerEventData> onPointerEnter;

        public event Action<Servant, PointerEventData> onPointerExit;

        public event Action<Servant, PointerEventData> onPointerUp;

        /// <summary>
        /// TableUnit's binding runs first, then every serialized field is looked up by its child
        /// name. If a child named here is missing, Find returns null and the chained call throws,
        /// so these strings must match the prefab.
        /// </summary>
        public override void autoBind()
        {
            base.autoBind();
            _imageRenderer = transform.Find("Image").GetComponent<MeshRenderer>();
            _attackNumber = transform.Find("AttackNumber").GetComponent<PropertyNumber>();
            _lifeNumber = transform.Find("LifeNumber").GetComponent<PropertyNumber>();
            _tauntObj = transform.Find("Taunt").gameObject;
            _shieldObj = transform.Find("Shield").gameObject;
            _stealthObj = transform.Find("Stealth").gameObject;
            _lastwordObj = transform.Find("Lastword").gameObject;
            _lethalObj = transform.Find("Lethal").gameObject;
            _lifeDrainObj = transform.Find("LifeDrain").gameObject;
            _shackleObj = transform.Find("Shackle").gameObject;
            _sealedObj = transform.Find("Sealed").gameObject;
            _healText = transform.Find("HealText").GetComponent<TextMeshPro>();
        }

        public void setImageSprite(Sprite sprite)
        {
            _imageRenderer.setTableImageSprite(sprite);
        }

        public void setAttack(int value)
        {
            // Adding string.Empty gives the decimal text of the int, so 2 shows as "2".
            _attackNumber.text = value + string.Empty;
        }

        public void setLife(int value)
        {
            _lifeNumber.text = value + string.Empty;
        }

        public void setTaunt(bool value)
        {
            // Each keyword marker works the same way: the flag only activates or deactivates its
            // own child object, so several markers can be shown at once.
            _tauntObj.SetActive(value);
        }

        public void setShield(bool value)
        {
            _shieldObj.SetActive(value);
        }

        public void setStealth(bool value)
        {
            _stealthObj.SetActive(value);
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

        public void setShackle(bool value)
        {
            _shackleObj.SetActive(value);
        }

        public void setSealed(bool value)
        {
            _sealedObj.SetActive(value);
        }

        /// <summary>
        /// highlight marks a servant that can act or be chosen; target marks it as a target of the
        /// current selection.
        /// </summary>
        public void setHighlight(bool highlight, bool target)
        {
            // Unlike Master's version, target has no default, so callers always pass both flags.
            // Both names must exist as bool parameters in the animator controller.
            animator.SetBool("isHighlight", highlight);
            animator.SetBool("isTarget", target);
        }

        /// <summary>
        /// Shows the healed amount over the servant.
        /// </summary>
        public void showHealText(int value)
        {
            // For example, 5 shows as "+5". Nothing in this class hides the text again.
            _healText.text = "+" + value;
            _healText.gameObject.SetActive(true);
        }

        public void destroy()
        {
            // Unity puts off the actual destruction until after the current frame's update, so the
            // object and its components still exist until then.
            UnityEngine.Object.Destroy(base.gameObject);
        }

        void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
        {
            // Each handler forwards the event with this servant as sender. With no subscribers the
            // call is skipped.
            onClick?.Invoke(this, eventData);
        }

        void IBeginDragHandler.OnBeginDrag(PointerEventData eventData)
        {
            onBeginDrag?.Invoke(this, eventData);
        }

        void IDragHandler.OnDrag(PointerEventData eventData)
        {
            onDrag?.Invoke(this, eventData);
        }

        void IEndDragHandler.OnEndDrag(PointerEventData eventData)
        {
            onEndDrag?.Invoke(this, eventData);
        }

        void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
        {
            onPointerEnter?.Invoke(this, eventData);
        }

        void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
        {
            onPointerExit?.Invoke(this, eventData);
        }

        void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
        {
            onPointerUp?.Invoke(this, eventData);
        }
    }
}
