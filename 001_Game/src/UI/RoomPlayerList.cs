/*
 * A UI list of RoomPlayerListItem rows whose template is the child named RoomPlayerListItem. Awake
 * binds that template and hides it, so only the copies made from it appear.
 */
using BJSYGameCore.UI;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class RoomPlayerList : UIList<RoomPlayerListItem>
    {
        private Main _parent;
        
        [SerializeField] private VerticalLayoutGroup m_as_VerticalLayoutGroup;

        protected override void Awake()
        {
            base.Awake();
            autoBind();
            defaultItem.gameObject.SetActive(false);
        }

        public void autoBind()
        {
            m_as_VerticalLayoutGroup = GetComponent<VerticalLayoutGroup>();
            // Transform.Find returns null if no child has that name, and GetComponent then throws
            // here.
            defaultItem = transform.Find("RoomPlayerListItem").GetComponent<RoomPlayerListItem>();
        }

        /// <summary>
        /// Walks exactly five parents up on every access, without caching. If any of those
        /// ancestors is missing, the access throws.
        /// </summary>
        public Main parent => transform.parent.parent.parent.parent.parent.GetComponent<Main>();
        /// <summary>
        /// Fetched from this object and cached the first time the serialized field is found empty.
        /// </summary>
        public VerticalLayoutGroup asVerticalLayoutGroup
        {
            get
            {
                if (m_as_VerticalLayoutGroup == null)
                {
                    m_as_VerticalLayoutGroup = GetComponent<VerticalLayoutGroup>();
                }

                return m_as_VerticalLayoutGroup;
            }

        }

        protected override RoomPlayerListItem getDefaultItem()
        {
            return transform.Find("RoomPlayerListItem").GetComponent<RoomPlayerListItem>();
        }
    }
}
