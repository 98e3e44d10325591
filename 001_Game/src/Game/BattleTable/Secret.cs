using UI;
using UnityEngine;

namespace Game.BattleTable
{
    /// <summary>
    /// A secret or mission in a master's head slots, shown as a table card.
    /// </summary>
    public class Secret : TableUnit
    {
        public SimpleAnim onSecretTrigger;
        public SimpleAnim onSecretExit;
        public SimpleAnim onMissionCompleted;

        [SerializeField]
        private TableCard _card;

        [SerializeField]
        private Transform _dummyTarget;

        public TableCard card => _card;

        /// <summary>
        /// The point the card flies to when the secret is revealed.
        /// </summary>
        public Transform dummyTarget => _dummyTarget;

        public override void autoBind()
        {
            base.autoBind();
            _card = transform.Find("Card").GetComponent<TableCard>();
            _dummyTarget = transform.Find("DummyTarget");
        }

        /// <summary>
        /// An open secret shows its face to the viewer.
        /// </summary>
        public void setSecretOpen(bool value)
        {
            animator.SetBool("isOpen", value);
        }

        /// <summary>
        /// Shows the secret as a mission.
        /// </summary>
        public void setMission(bool value)
        {
            animator.SetBool("isMission", value);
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
