/*
 * Binds an option row made of its own Image, a Title text and an InputField child for free text
 * entry. autoBind runs from Awake after base.Awake and fills the three cached fields by name. Each
 * getter repeats its lookup while its field is null.
 */
using System.Collections;       	// C#集合包
using System.Collections.Generic;	// C#泛型集合包
using UnityEngine;                  // Unity主包
using UnityEngine.UI;               // Unity界面包
using BJSYGameCore.UI;          // BJSY游戏核心界面包
using MukioI18n;					// Mukio国际化

namespace UI
{
    public class GameOptionItemText : UIObject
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
        private InputField  _InputField;
        public InputField InputField
        {
            get
            {
                if (_InputField == null)
                {
                    // Find returns null when no direct child named InputField exists, and calling
                    // GetComponent on that null throws instead of leaving the field null.
                    _InputField = this.transform.Find("InputField").GetComponent<InputField>();
                }
                return _InputField;
            }
        }
        
        protected override void Awake()
		{
            base.Awake();
			autoBind();
		}

        public void autoBind()
        { 
            // The Image comes from this GameObject itself, so this lookup needs no child path.
            m_as_Image = this.GetComponent<Image>();
            _TitleText = this.transform.Find("Title").GetComponent<Text>();
            _InputField = this.transform.Find("InputField").GetComponent<InputField>();
        }
	}
}
