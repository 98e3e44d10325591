/*
 * Binds a log entry laid out horizontally: its own Image and HorizontalLayoutGroup, an InfoCard
 * child, and a LogInfoVertical child that holds a Text and a TargetGridList. Awake runs base.Awake
 * and then autoBind, which resolves all six references. Each getter performs the same lookup on
 * demand while its field is null. The two entries under LogInfoVertical are reached with chained
 * Find calls, so they depend on that intermediate child existing.
 */
using System.Collections;       	// C#集合包
using System.Collections.Generic;	// C#泛型集合包
using UnityEngine;                  // Unity主包
using UnityEngine.UI;               // Unity界面包
using BJSYGameCore.UI;          // BJSY游戏核心界面包
using MukioI18n;					// Mukio国际化

namespace UI
{
    public class LogInfoHorizantal : UIObject
    {
        [SerializeField]
        private Image  m_as_Image;
        public Image asImage
        {
            get
            {
                if (m_as_Image == null)
                {
                    m_as_Image = this.GetComponent<Image>();
                }
                return m_as_Image;
            }
        }
        
        [SerializeField]
        private HorizontalLayoutGroup  m_as_HorizontalLayoutGroup;
        public HorizontalLayoutGroup asHorizontalLayoutGroup
        {
            get
            {
                if (m_as_HorizontalLayoutGroup == null)
                {
                    m_as_HorizontalLayoutGroup = this.GetComponent<HorizontalLayoutGroup>();
                }
                return m_as_HorizontalLayoutGroup;
            }
        }
        
        [SerializeField]
        private InfoCard  _InfoCard;
        public InfoCard InfoCard
        {
            get
            {
                if (_InfoCard == null)
                {
                    // InfoCard is itself a UIObject that binds its own Card child in its Awake, so
                    // this class holds only the InfoCard reference.
                    _InfoCard = this.transform.Find("InfoCard").GetComponent<InfoCard>();
                }
                return _InfoCard;
            }
        }
        
        [SerializeField]
        private VerticalLayoutGroup  _LogInfoVerticalVerticalLayoutGroup;
        public VerticalLayoutGroup LogInfoVerticalVerticalLayoutGroup
        {
            get
            {
                if (_LogInfoVerticalVerticalLayoutGroup == null)
                {
                    // The VerticalLayoutGroup sits on LogInfoVertical itself, the same child that
                    // parents Text and TargetGridList.
                    _LogInfoVerticalVerticalLayoutGroup = this.transform.Find("LogInfoVertical").GetComponent<VerticalLayoutGroup>();
                }
                return _LogInfoVerticalVerticalLayoutGroup;
            }
        }
        
        [SerializeField]
        private Text  _Text;
        public Text Text
        {
            get
            {
                if (_Text == null)
                {
                    // Find searches only direct children, so Text is reached through
                    // LogInfoVertical; a Text placed directly under this object is not found.
                    _Text = this.transform.Find("LogInfoVertical").Find("Text").GetComponent<Text>();
                }
                return _Text;
            }
        }
        
        [SerializeField]
        private TargetGridList  _TargetGridList;
        public TargetGridList TargetGridList
        {
            get
            {
                if (_TargetGridList == null)
                {
                    _TargetGridList = this.transform.Find("LogInfoVertical").Find("TargetGridList").GetComponent<TargetGridList>();
                }
                return _TargetGridList;
            }
        }
        
        protected override void Awake()
		{
            base.Awake();
			autoBind();
		}

        public void autoBind()
        { 
            // autoBind runs every lookup in order with no null checks, so the first missing child
            // throws and the later fields keep their previous values.
            m_as_Image = this.GetComponent<Image>();
            m_as_HorizontalLayoutGroup = this.GetComponent<HorizontalLayoutGroup>();
            _InfoCard = this.transform.Find("InfoCard").GetComponent<InfoCard>();
            _LogInfoVerticalVerticalLayoutGroup = this.transform.Find("LogInfoVertical").GetComponent<VerticalLayoutGroup>();
            _Text = this.transform.Find("LogInfoVertical").Find("Text").GetComponent<Text>();
            _TargetGridList = this.transform.Find("LogInfoVertical").Find("TargetGridList").GetComponent<TargetGridList>();
        }
	}
}
