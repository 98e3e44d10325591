/*
 * List view of RoomListItem entries built on UIList, whose template item is the child named
 * RoomListItem. Awake binds the layout group and the template, then hides the template so only the
 * copies made from it show.
 */
using TouhouCardEngine;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using BJSYGameCore;
using BJSYGameCore.UI;
using BJSYGameCore.AutoCompo;
using UnityUIExtensions;
using DG.Tweening;

namespace UI
{
    public class RoomList : UIList<RoomListItem>
    {
        Main _parent;

        [UnityEngine.SerializeField]
        private VerticalLayoutGroup m_as_VerticalLayoutGroup;

        protected override void Awake()
        {
            //必须首先调用base.Awake() 用于完成必要的初始化
            base.Awake();

            //绑定ui
            autoBind();

            //默认是不显示的item
            defaultItem.gameObject.SetActive(false);
        }
        public void autoBind()
        {
            m_as_VerticalLayoutGroup = GetComponent<VerticalLayoutGroup>();
            defaultItem = transform.Find("RoomListItem").GetComponent<RoomListItem>();
        }
        
        /// <summary>
        /// Walks seven parents up to reach Main, so the list must sit at exactly that depth; with
        /// fewer ancestors a null parent throws, and an ancestor without Main returns null.
        /// </summary>
        public Main parent{get{return transform.parent.parent.parent.parent.parent.parent.parent.GetComponent<Main>();}}
        public VerticalLayoutGroup asVerticalLayoutGroup{get{if(m_as_VerticalLayoutGroup == null){m_as_VerticalLayoutGroup = GetComponent<VerticalLayoutGroup>();}return m_as_VerticalLayoutGroup;}}

        protected override RoomListItem getDefaultItem()
        {
            return transform.Find("RoomListItem").GetComponent<RoomListItem>();
        }
    }
}
