using UnityEngine;
using UnityEngine.UI;
using BJSYGameCore.UI;

namespace UI
{
    /// <summary>
    /// The grid of target cards in a battle log row; one InfoCard per target.
    /// </summary>
    public class TargetGridList : UIList<InfoCard>
    {
        [SerializeField]
        private GridLayoutGroup m_as_GridLayoutGroup;

        protected override void Awake()
        {
            base.Awake();
            autoBind();
            defaultItem.gameObject.SetActive(false);
        }

        public void autoBind()
        {
            m_as_GridLayoutGroup = GetComponent<GridLayoutGroup>();
            defaultItem = transform.Find("InfoCard").GetComponent<InfoCard>();
        }

        protected override InfoCard getDefaultItem()
        {
            return transform.Find("InfoCard").GetComponent<InfoCard>();
        }
    }
}
