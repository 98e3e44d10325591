using System;
using UnityEngine;

namespace Game.BattleTable
{
    /// <summary>
    /// A card in a hand list. The list lays its items out unless ignoreAlign is set, e.g. while the
    /// card is dragged.
    /// </summary>
    public class HandItem : TableUnit
    {
        [SerializeField]
        private TableCard _card;

        public TableCard card => _card;

        public bool isDraggable { get; set; }

        public bool ignoreAlign { get; set; }

        public override void autoBind()
        {
            base.autoBind();
            _card = transform.Find("Card").GetComponent<TableCard>();
        }

        /// <summary>
        /// Shows the card as a spell that is about to be cast while its target is chosen.
        /// </summary>
        public void setSpellReady(bool value)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Raises the hovered card; the flag is passed on by the caller as it is.
        /// </summary>
        public void startHovered(bool isSelf)
        {
            throw new NotImplementedException();
        }

        public void stopHovered()
        {
            throw new NotImplementedException();
        }

        public void destroy()
        {
            UnityEngine.Object.Destroy(base.gameObject);
        }
    }
}
