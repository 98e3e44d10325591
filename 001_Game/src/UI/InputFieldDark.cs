/*
 * Binds a text input widget whose Image and InputField sit on the same GameObject, with
 * Placeholder and Text children below it. Awake runs base.Awake and then autoBind, which sets all
 * four cached fields. The getters re-run their lookup only when a field is null.
 */
using System.Collections;       	// C#集合包
using System.Collections.Generic;	// C#泛型集合包
using UnityEngine;                  // Unity主包
using UnityEngine.UI;               // Unity界面包
using BJSYGameCore.UI;          // BJSY游戏核心界面包
using MukioI18n;					// Mukio国际化

namespace UI
{
    public class InputFieldDark : UIObject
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
        private InputField  m_as_InputField;
        public InputField asInputField
        {
            get
            {
                if (m_as_InputField == null)
                {
                    // GetComponent on this object returns null rather than throwing when no
                    // InputField is attached. In that case the getter keeps returning null and
                    // retries on each access.
                    m_as_InputField = this.GetComponent<InputField>();
                }
                return m_as_InputField;
            }
        }
        
        [SerializeField]
        private Text  _PlaceholderText;
        public Text PlaceholderText
        {
            get
            {
                if (_PlaceholderText == null)
                {
                    _PlaceholderText = this.transform.Find("Placeholder").GetComponent<Text>();
                }
                return _PlaceholderText;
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
                    // The Text property and its child are both named Text; the child is found by
                    // name under this transform, not by searching for any Text component.
                    _Text = this.transform.Find("Text").GetComponent<Text>();
                }
                return _Text;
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
            m_as_InputField = this.GetComponent<InputField>();
            _PlaceholderText = this.transform.Find("Placeholder").GetComponent<Text>();
            _Text = this.transform.Find("Text").GetComponent<Text>();
        }
	}
}
