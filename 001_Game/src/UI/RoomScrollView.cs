/*
 * Binds the parts of a scroll view: the Image and ScrollRect on this object, the Mask on its
 * Viewport child, the RoomList inside Viewport and the vertical scrollbar. Awake runs autoBind
 * after base.Awake so all five fields are set on load, and each getter looks its part up again
 * while its field is null.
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
    public class RoomScrollView : UIObject
    {
        [SerializeField] private Image m_as_Image;
        [SerializeField] private ScrollRect m_as_ScrollRect;
        [SerializeField] private Mask _ViewportMask;
        [SerializeField] private RoomList _RoomList;
        [SerializeField] private ScrollbarVertical _Scrollbar_VerticalScrollbarVertical;

        protected override void Awake()
        {
            base.Awake();
            autoBind();
        }
        public void autoBind()
        {
            m_as_Image = GetComponent<Image>();
            m_as_ScrollRect = GetComponent<ScrollRect>();
            _ViewportMask = transform.Find("Viewport").GetComponent<Mask>();
            _RoomList = transform.Find("Viewport").Find("RoomList").GetComponent<RoomList>();
            // Child names are matched exactly, including the space in "Scrollbar Vertical"; if any
            // child is missing, Find returns null and GetComponent throws, stopping autoBind
            // partway.
            _Scrollbar_VerticalScrollbarVertical = transform.Find("Scrollbar Vertical").GetComponent<ScrollbarVertical>();
        }
        public Image asImage{get{if(m_as_Image == null){m_as_Image = GetComponent<Image>();}return m_as_Image;}}
        public ScrollRect asScrollRect{get{if(m_as_ScrollRect == null){m_as_ScrollRect = GetComponent<ScrollRect>();}return m_as_ScrollRect;}}
        public Mask ViewportMask{get{if(_ViewportMask == null){_ViewportMask = transform.Find("Viewport").GetComponent<Mask>();}return _ViewportMask;}}
        /// <summary>
        /// RoomList is two levels down, Viewport then RoomList, so renaming either child makes this
        /// lookup throw.
        /// </summary>
        public RoomList RoomList{get{if(_RoomList == null){_RoomList = transform.Find("Viewport").Find("RoomList").GetComponent<RoomList>();}return _RoomList;}}
        public ScrollbarVertical Scrollbar_VerticalScrollbarVertical{get{if(_Scrollbar_VerticalScrollbarVertical == null){_Scrollbar_VerticalScrollbarVertical = transform.Find("Scrollbar Vertical").GetComponent<ScrollbarVertical>();}return _Scrollbar_VerticalScrollbarVertical;}}

    }
}
