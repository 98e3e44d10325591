/*
 * Base for editor panels with a title, delete, save and close buttons and a set of switchable
 * pages. Button clicks are re-raised as events, while the nodes page button and reset show the
 * nodes page through displayPage. Subclasses add pages by overriding getPages and
 * getPageIndicators, which displayPage walks to show the chosen page and indicator and hide the
 * rest.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public abstract class EditorPanelBase : MonoBehaviour
    {
        [SerializeField] private Text _editorTitle;

        [Header("General")]
        [SerializeField] private Button _deleteButton;
        [SerializeField] private Button _saveButton;
        [SerializeField] private Button _closeButton;

        [Header("Pages")]
        [SerializeField] private Button _nodesPageButton;
        [SerializeField] private GameObject _nodesPage;
        [SerializeField] private GameObject _nodesPageIndicator;

        public event System.Action onClickDeleteButton;
        public event System.Action onClickSaveButton;
        public event System.Action onClickCloseButton;


        public void setTitleText(string title)
        {
            _editorTitle.text = title;
        }
        public virtual void reset()
        {
            displayPage(_nodesPage, _nodesPageIndicator);
        }
        /// <summary>
        /// Overrides must call base.Awake, or the shared buttons get no listeners.
        /// </summary>
        protected virtual void Awake()
        {
            _deleteButton.onClick.AddListener(onClickDeleteButtonCallback);

            _saveButton.onClick.AddListener(onClickSaveButtonCallback);

            _closeButton.onClick.AddListener(onClickCloseButtonCallback);

            _nodesPageButton.onClick.AddListener(onClickNodesPageButtonCallback);
        }
        private void onClickNodesPageButtonCallback()
        {
            displayPage(_nodesPage, _nodesPageIndicator);
        }
        private void onClickDeleteButtonCallback()
        {
            onClickDeleteButton?.Invoke();
        }
        private void onClickSaveButtonCallback()
        {
            onClickSaveButton?.Invoke();
        }
        private void onClickCloseButtonCallback()
        {
            onClickCloseButton?.Invoke();
        }

        protected virtual IEnumerable<GameObject> getPages()
        {
            yield return _nodesPage;
        }
        protected virtual IEnumerable<GameObject> getPageIndicators()
        {
            yield return _nodesPageIndicator;
        }
        /// <summary>
        /// Every page and indicator from the two enumerations is set active only if it equals the
        /// given object; passing null hides all of them, and objects not returned by the overrides
        /// are left untouched.
        /// </summary>
        protected void displayPage(GameObject pageObj, GameObject indicator)
        {
            foreach (var page in getPages())
            {
                page.SetActive(page == pageObj);
            }
            foreach (var pageIndicator in getPageIndicators())
            {
                pageIndicator.SetActive(pageIndicator == indicator);
            }
        }
    }
}
