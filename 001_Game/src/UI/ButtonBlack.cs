using UnityEngine;
using UnityEngine.UI;
using BJSYGameCore.UI;

namespace UI
{
    /// <summary>
    /// The black button widget; callers attach click handlers through asButton.
    /// </summary>
    public class ButtonBlack : UIObject
    {
        [SerializeField]
        private Button m_as_Button;
        public Button asButton
        {
            get
            {
                if (m_as_Button == null)
                {
                    m_as_Button = GetComponent<Button>();
                }
                return m_as_Button;
            }
        }
    }
}
