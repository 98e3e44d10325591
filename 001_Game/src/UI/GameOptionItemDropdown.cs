/*
 * Binds one option row made of its own Image, a Title text child and a DropdownLight child, which
 * carries its own bindings for the dropdown parts. Awake runs the base setup and then autoBind,
 * which resolves all three references at once. The getters repeat the same lookup whenever a
 * cached reference is null.
 */
using System.Collections;       	// C#集合包
using System.Collections.Generic;	// C#泛型集合包
using UnityEngine;                  // Unity主包
using UnityEngine.UI;               // Unity界面包
using BJSYGameCore.UI;          // BJSY游戏核心界面包
using MukioI18n;					// Mukio国际化

namespace UI
{
    public class GameOptionItemDropdown : UIObject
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
        private DropdownLight  _DropdownLight;
        public DropdownLight DropdownLight
        {
            get
            {
                if (_DropdownLight == null)
                {
                    // GetComponent returns the DropdownLight component, whose own Awake binds its
                    // inner children by name, so this row only needs the single direct child.
                    _DropdownLight = this.transform.Find("DropdownLight").GetComponent<DropdownLight>();
                }
                return _DropdownLight;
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
            _DropdownLight = this.transform.Find("DropdownLight").GetComponent<DropdownLight>();
        }
	}
}
