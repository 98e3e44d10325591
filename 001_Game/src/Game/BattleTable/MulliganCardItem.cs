using UnityEngine;

namespace Game.BattleTable
{
    /// <summary>
    /// A starting hand card in the mulligan dialog; its mark shows it is chosen to be replaced.
    /// </summary>
    public class MulliganCardItem : CardUIItem
    {
        [SerializeField]
        private GameObject _markObj;

        protected override void Awake()
        {
            base.Awake();
            autoBind();
        }

        public void autoBind()
        {
            _markObj = transform.Find("Mark").gameObject;
        }

        public void setMarkVisible(bool visible)
        {
            _markObj.SetActive(visible);
        }
    }
}
