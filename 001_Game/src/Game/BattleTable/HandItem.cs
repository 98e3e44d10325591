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
            animator.SetBool("isSpellReady", value);
        }

        /// <summary>
        /// Raises the hovered card; the flag is passed on by the caller as it is.
        /// </summary>
        public void startHovered(bool isSelf)
        {
            animator.SetBool("isSelf", isSelf);
            animator.SetBool("isHovered", true);
        }

        public void stopHovered()
        {
            animator.SetBool("isHovered", false);
        }

        public override float getHeight()
        {
            return _card.height;
        }

        public void destroy()
        {
            UnityEngine.Object.Destroy(base.gameObject);
        }
    }
}
