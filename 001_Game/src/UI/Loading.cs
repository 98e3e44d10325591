/*
 * Binds a loading screen: its own background Image, a Logo image, three Text children named
 * LoadingText, Text and Logger, and a ProgressBar slider. Awake runs base.Awake and then autoBind,
 * which resolves all six references by exact child name and overwrites the serialized fields.
 * Every getter repeats its single lookup when the cached field is null, so callers can use the
 * properties before Awake or after a reference was destroyed.
 */
using System.Collections;       	// C#集合包
using System.Collections.Generic;	// C#泛型集合包
using UnityEngine;                  // Unity主包
using UnityEngine.UI;               // Unity界面包
using BJSYGameCore.UI;          // BJSY游戏核心界面包
using MukioI18n;					// Mukio国际化

namespace UI
{
    public class Loading : UIObject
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
        private Image  _LogoImage;
        public Image LogoImage
        {
            get
            {
                if (_LogoImage == null)
                {
                    // The child is named Logo, while the property is LogoImage.
                    _LogoImage = this.transform.Find("Logo").GetComponent<Image>();
                }
                return _LogoImage;
            }
        }
        
        [SerializeField]
        private Text  _LoadingText;
        public Text LoadingText
        {
            get
            {
                if (_LoadingText == null)
                {
                    _LoadingText = this.transform.Find("LoadingText").GetComponent<Text>();
                }
                return _LoadingText;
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
                    _Text = this.transform.Find("Text").GetComponent<Text>();
                }
                return _Text;
            }
        }
        
        [SerializeField]
        private Text  _LoggerText;
        public Text LoggerText
        {
            get
            {
                if (_LoggerText == null)
                {
                    // The child named Logger feeds LoggerText, while the child named Text feeds
                    // the Text property; both are looked up directly under this transform.
                    _LoggerText = this.transform.Find("Logger").GetComponent<Text>();
                }
                return _LoggerText;
            }
        }
        
        [SerializeField]
        private Slider  _ProgressBarSlider;
        public Slider ProgressBarSlider
        {
            get
            {
                if (_ProgressBarSlider == null)
                {
                    // The ProgressBar child must carry a Slider component; otherwise GetComponent
                    // returns null and the getter retries on each later access.
                    _ProgressBarSlider = this.transform.Find("ProgressBar").GetComponent<Slider>();
                }
                return _ProgressBarSlider;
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
            _LogoImage = this.transform.Find("Logo").GetComponent<Image>();
            _LoadingText = this.transform.Find("LoadingText").GetComponent<Text>();
            _Text = this.transform.Find("Text").GetComponent<Text>();
            _LoggerText = this.transform.Find("Logger").GetComponent<Text>();
            _ProgressBarSlider = this.transform.Find("ProgressBar").GetComponent<Slider>();
        }
	}
}
