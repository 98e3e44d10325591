using UnityEngine;

namespace Game.BattleTable
{
    /// <summary>
    /// The banner shown when a turn starts, for the local player or for the opponent.
    /// </summary>
    public class TurnTipImage : MonoBehaviour
    {
        [SerializeField]
        private GameObject _friendlyObj;

        [SerializeField]
        private GameObject _enemyObj;

        private void Awake()
        {
            autoBind();
        }

        public void autoBind()
        {
            _friendlyObj = transform.Find("Friendly").gameObject;
            _enemyObj = transform.Find("Enemy").gameObject;
        }

        public void setActive(bool value)
        {
            base.gameObject.SetActive(value);
        }

        public void setFriendly(bool friendly)
        {
            _friendlyObj.SetActive(friendly);
            _enemyObj.SetActive(!friendly);
        }

        /// <summary>
        /// Shows the banner and plays its animation.
        /// </summary>
        public void play()
        {
            setActive(true);
            Animator animator = GetComponent<Animator>();
            if (animator)
                animator.Rebind();
        }
    }
}
