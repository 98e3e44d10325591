/*
 * Pages through workshop comments. updateComments rebuilds one WorkshopCommentItem per entry and
 * switches between the list page and the error page. The previous and next buttons report page
 * requests through onPageButtonClick for a listener to handle.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class WorkshopCommentList : MonoBehaviour
    {
        [SerializeField] private ElementList _commentList;
        [SerializeField] private GameObject _listPage;
        [SerializeField] private GameObject _errorPage;
        [SerializeField] private TextMeshProUGUI _pageText;
        [SerializeField] private Button _prevPageButton;
        [SerializeField] private Button _nextPageButton;
        
        /// <summary>
        /// The argument is false for the previous page and true for the next page.
        /// </summary>
        public event Action<bool> onPageButtonClick;
        public void updateComments(WorkshopCommentViewData[] comments, bool error)
        {
            // The list is rebuilt even when error is true; only the page switch below hides it.
            _commentList.updateList(comments.Length, (i, rect) =>
            {
                rect.GetComponent<WorkshopCommentItem>().updateComment(comments[i]);
            });
            _listPage.SetActive(!error);
            _errorPage.SetActive(error);
        }

        public void setPageText(string page)
        {
            _pageText.text = page;
        }

        /// <summary>
        /// Sets each button independently, and a button that is not interactable does not raise its
        /// click, so onPageButtonClick stays silent for it.
        /// </summary>
        public void setPageButtonInteractable(bool prev, bool next)
        {
            _prevPageButton.interactable = prev;
            _nextPageButton.interactable = next;
        }
        private void Awake()
        {
            _prevPageButton.onClick.AddListener((() =>
            {
                onPageButtonClick?.Invoke(false);
            }));
            _nextPageButton.onClick.AddListener((() =>
            {
                onPageButtonClick?.Invoke(true);
            }));
        }
    }
}
