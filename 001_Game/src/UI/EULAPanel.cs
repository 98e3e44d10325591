/*
 * Awake first binds the content renderer and close button by child path, replacing any serialized
 * references, then makes the close button hide the panel. Show activates the panel before giving
 * the HTML to the renderer.
 */
using UnityEngine;
using UnityEngine.UI;
using BelvoTro;

namespace UI
{
    /// <summary>
    /// Shows an agreement text (the EULA, the workshop rules), given as HTML, with a close button.
    /// </summary>
    public class EULAPanel : MonoBehaviour
    {
        [SerializeField]
        private HTMLRenderer _contentRenderer;
        [SerializeField]
        private Button _closeButton;

        public void Show(string content)
        {
            gameObject.SetActive(true);
            _contentRenderer.Html = content;
        }

        private void hide()
        {
            gameObject.SetActive(false);
        }

        private void Awake()
        {
            autoBind();
            _closeButton.onClick.AddListener(hide);
        }

        public void autoBind()
        {
            // Throws if either child path is missing, since GetComponent is called on the result
            // of Find.
            _contentRenderer = transform.Find("Scroll View/Viewport/Content").GetComponent<HTMLRenderer>();
            _closeButton = transform.Find("CloseButton").GetComponent<Button>();
        }
    }
}
