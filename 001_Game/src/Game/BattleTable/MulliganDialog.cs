using UnityEngine;

namespace Game.BattleTable
{
    /// <summary>
    /// The starting hand to choose replacements from; shows a waiting mark once the choice is sent.
    /// </summary>
    public class MulliganDialog : CardUIList<MulliganCardItem>
    {
        [SerializeField]
        private GameObject _waitingObj;

        private void Awake()
        {
            autoBind();
        }

        public void autoBind()
        {
            _waitingObj = transform.Find("Waiting").gameObject;
        }

        public MulliganCardItem addChoice()
        {
            return add();
        }

        public void setWaiting(bool waiting)
        {
            _waitingObj.SetActive(waiting);
        }
    }
}
