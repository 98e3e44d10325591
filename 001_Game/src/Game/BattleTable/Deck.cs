using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Game.BattleTable
{
    /// <summary>
    /// The pile of a deck or a grave on the table (Game.Deck is the deck data). Relays click and
    /// pointer enter and exit as C# events carrying the pile itself.
    /// </summary>
    public class Deck : MonoBehaviour, IPointerClickHandler, IEventSystemHandler, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField]
        private Transform _hoverTransform;

        [SerializeField]
        private float _cardHeight = 3;

        /// <summary>
        /// The point above the pile where cards leave and enter it.
        /// </summary>
        public Transform HoverTransform
        {
            get
            {
                if (_hoverTransform == null)
                    _hoverTransform = transform.Find("Hover");
                return _hoverTransform;
            }
        }

        public event Action<Deck, PointerEventData> onClick;

        public event Action<Deck, PointerEventData> onPointerEnter;

        public event Action<Deck, PointerEventData> onPointerExit;

        /// <summary>
        /// Height of a card lying on the pile, in the pile's local units.
        /// </summary>
        public float getCardHeight()
        {
            return _cardHeight;
        }

        void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
        {
            this.onClick?.Invoke(this, eventData);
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
