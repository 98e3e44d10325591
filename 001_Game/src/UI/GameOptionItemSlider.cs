/*
 * Binds an option row holding a background Image on itself plus Title, Slider and Desc children.
 * Awake runs base.Awake and then autoBind, which looks every reference up by child name and
 * overwrites the serialized fields. Each getter falls back to the same lookup when its field is
 * null, so it also works if called before Awake.
 */
using System.Collections;       	// C#集合包
using System.Collections.Generic;	// C#泛型集合包
using UnityEngine;                  // Unity主包
using UnityEngine.UI;               // Unity界面包
using BJSYGameCore.UI;          // BJSY游戏核心界面包
using MukioI18n;					// Mukio国际化

namespace UI
{
    public class GameOptionItemSlider : UIObject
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
        private Text  _TitleText;
        public Text TitleText
        {
            get
            {
                if (_TitleText == null)
                {
                    _TitleText = this.transform.Find("Title").GetComponent<Text>();
                }
                return _TitleText;
            }
        }
        
        [SerializeField]
        private Slider  _Slider;
        public Slider Slider
        {
            get
            {
                if (_Slider == null)
                {
                    // The property and the type share the name Slider, but the generic argument
                    // here still names the UnityEngine.UI type.
                    _Slider = this.transform.Find("Slider").GetComponent<Slider>();
                }
                return _Slider;
            }
        }
        
        [SerializeField]
        private Text  _DescText;
        public Text DescText
        {
            get
            {
                if (_DescText == null)
                {
                    // The child is named Desc while the property is DescText, so a child renamed
                    // to DescText would not be found.
                    _DescText = this.transform.Find("Desc").GetComponent<Text>();
                }
                return _DescText;
            }
        }
        
        protected override void Awake()
		{
            base.Awake();
			autoBind();
		}

        public void autoBind()
        { 
            m_as_Image = this.GetComponent<Image>();
            _TitleText = this.transform.Find("Title").GetComponent<Text>();
            _Slider = this.transform.Find("Slider").GetComponent<Slider>();
            _DescText = this.transform.Find("Desc").GetComponent<Text>();
        }
	}
}
