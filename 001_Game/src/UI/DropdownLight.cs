/*
 * Binds a dropdown widget: its own Image and Dropdown components, the Label and Arrow children,
 * and the Template scroll view with the Content layout group and Item toggle nested under
 * Template/Viewport. Awake runs the base setup and then autoBind, which fills every cached field
 * at once. Each property getter repeats its own lookup whenever its cached field is null, so
 * reading a property before Awake still resolves it. All lookups go by exact child name, so
 * renaming or moving a child breaks both the eager and the lazy path.
 */
using System.Collections;       	// C#集合包
using System.Collections.Generic;	// C#泛型集合包
using UnityEngine;                  // Unity主包
using UnityEngine.UI;               // Unity界面包
using BJSYGameCore.UI;          // BJSY游戏核心界面包
using MukioI18n;					// Mukio国际化

namespace UI
{
    public class DropdownLight : UIObject
    {
        [SerializeField]
        private Image  m_as_Image;
        public Image asImage
        {
            get
            {
                // Unity's overloaded equality also treats a destroyed component as null, so a
                // destroyed reference triggers a fresh lookup.
                if (m_as_Image == null)
                {
                    m_as_Image = this.GetComponent<Image>();
                }
                return m_as_Image;
            }
        }

        [SerializeField]
        private Dropdown  m_as_Dropdown;
        public Dropdown asDropdown
        {
            get
            {
                if (m_as_Dropdown == null)
                {
                    m_as_Dropdown = this.GetComponent<Dropdown>();
                }
                return m_as_Dropdown;
            }
        }
        
        [SerializeField]
        private Text  _LabelText;
        public Text LabelText
        {
            get
            {
                if (_LabelText == null)
                {
                    // Find returns null when no direct child named Label exists, and calling
                    // GetComponent on that null throws NullReferenceException.
                    _LabelText = this.transform.Find("Label").GetComponent<Text>();
                }
                return _LabelText;
            }
        }
        
        [SerializeField]
        private Image  _ArrowImage;
        public Image ArrowImage
        {
            get
            {
                if (_ArrowImage == null)
                {
                    _ArrowImage = this.transform.Find("Arrow").GetComponent<Image>();
                }
                return _ArrowImage;
            }
        }
        
        [SerializeField]
        private ScrollRect  _TemplateScroll;
        public ScrollRect TemplateScroll
        {
            get
            {
                if (_TemplateScroll == null)
                {
                    _TemplateScroll = this.transform.Find("Template").GetComponent<ScrollRect>();
                }
                return _TemplateScroll;
            }
        }
        
        [SerializeField]
        private VerticalLayoutGroup  _ContentVerticalLayoutGroup;
        public VerticalLayoutGroup ContentVerticalLayoutGroup
        {
            get
            {
                if (_ContentVerticalLayoutGroup == null)
                {
                    // Find only searches direct children, so the chain walks Template, Viewport
                    // and Content in turn.
                    _ContentVerticalLayoutGroup = this.transform.Find("Template").Find("Viewport").Find("Content").GetComponent<VerticalLayoutGroup>();
                }
                return _ContentVerticalLayoutGroup;
            }
        }
        
        [SerializeField]
        private Toggle  _ItemToggle;
        public Toggle ItemToggle
        {
            get
            {
                if (_ItemToggle == null)
                {
                    _ItemToggle = this.transform.Find("Template").Find("Viewport").Find("Content").Find("Item").GetComponent<Toggle>();
                }
                return _ItemToggle;
            }
        }
        
        protected override void Awake()
		{
            base.Awake();
			// Binding comes after base.Awake, so the base setup runs before these fields are
			// filled.
			autoBind();
		}

        public void autoBind()
        { 
            // Every field is assigned unconditionally, so any reference set in the Inspector
            // through SerializeField is replaced by the lookup result.
            m_as_Image = this.GetComponent<Image>();
            m_as_Dropdown = this.GetComponent<Dropdown>();
            _LabelText = this.transform.Find("Label").GetComponent<Text>();
            _ArrowImage = this.transform.Find("Arrow").GetComponent<Image>();
            _TemplateScroll = this.transform.Find("Template").GetComponent<ScrollRect>();
            _ContentVerticalLayoutGroup = this.transform.Find("Template").Find("Viewport").Find("Content").GetComponent<VerticalLayoutGroup>();
            _ItemToggle = this.transform.Find("Template").Find("Viewport").Find("Content").Find("Item").GetComponent<Toggle>();
        }
	}
}
