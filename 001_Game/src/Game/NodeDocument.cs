using UnityEngine;
using UnityEngine.UI;
using BelvoTro;

namespace Game
{
    /// <summary>
    /// The node graph editor's documentation window: shows a node's document, given as HTML, with
    /// a close button.
    /// </summary>
    public class NodeDocument : MonoBehaviour
    {
        [SerializeField]
        private HTMLRenderer _contentRenderer;
        [SerializeField]
        private Button _closeButton;

        public void Show(string html)
        {
            gameObject.SetActive(true);
            _contentRenderer.Html = html;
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
            _contentRenderer = transform.Find("Scroll View/Viewport/Content").GetComponent<HTMLRenderer>();
            _closeButton = transform.Find("CloseButton").GetComponent<Button>();
        }
    }
}
