/*
 * Replay selection screen. It rebuilds its list of ReplayItem rows from an array of view data,
 * marks one row as selected, and passes on play, back, clear, row and delete clicks as events. Row
 * clicks are turned into the row's position in _replayList, so the index given to listeners is
 * that position.
 */
using BJSYGameCore.UI;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    class ReplaySelectPanel : UIObject
    {
        public event Action onPlayButtonClick;

        public event Action onBackButtonClick;

        public event Action<int> onReplayListClick;

        public event Action<int> onDeleteItemClick;

        public event Action onClearReplayClick;

        [SerializeField]
        private Button _playButton;

        [SerializeField]
        private Button _clearButton;

        [SerializeField]
        private Button _backButton;

        [SerializeField]
        private TextMeshProUGUI _descText;

        [SerializeField]
        private RectTransform _replayListRoot;

        [SerializeField]
        private GameObject _replayListTemplate;

        [SerializeField]
        private readonly List<RectTransform> _replayList = new List<RectTransform>();

        public void updateView(ReplayItemViewData[] viewData)
        {
            // A null array returns early and leaves the current rows untouched, while an empty
            // array continues with a count of zero.
            if(viewData == null) return;
            // Three callbacks go with the count. The first fills row i from viewData[i], the
            // second subscribes this panel's row handlers on a row, and the third removes those
            // same handlers.
            UIHelper.updateList(_replayListRoot, _replayListTemplate.transform as RectTransform,
                _replayList, viewData.Length, (i, item) =>
                {
                    item.GetComponent<ReplayItem>().updateView(viewData[i]);
                }, item =>
                {
                    var item1 = item.GetComponent<ReplayItem>();
                    item1.onClick += onReplayListClickCallback;
                    item1.onDeleteClick += onDeleteItemClickCallback;
                }, item =>
                {
                    var item1 = item.GetComponent<ReplayItem>();
                    item1.onClick -= onReplayListClickCallback;
                    item1.onDeleteClick -= onDeleteItemClickCallback;
                });
        }

        public void setSelectedItem(int index)
        {
            // Walks every row and turns its frame on only where i equals index, so an index of -1
            // or one past the end clears all selections.
            for(var i = 0; i < _replayList.Count; i++)
            {
                _replayList[i].GetComponent<ReplayItem>().setSelected(i == index);
            }
        }

        public void setPlayButtonInteractable(bool interactable)
        {
            _playButton.interactable = interactable;
        }

        public void setClearButtonInteractable(bool interactable)
        {
            _clearButton.interactable = interactable;
        }

        public void setDescText(string text)
        {
            _descText.text = text;
        }

        protected override void Awake()
        {
            // Hides the template so it is not shown as a replay entry itself.
            _replayListTemplate.gameObject.SetActive(false);

            _playButton.onClick.AddListener(() => { onPlayButtonClick?.Invoke(); });
            _backButton.onClick.AddListener(() => { onBackButtonClick?.Invoke(); });
            _clearButton.onClick.AddListener(() => { onClearReplayClick?.Invoke(); });
        }

        private void onReplayListClickCallback(ReplayItem item)
        {
            // List.IndexOf gives -1 when the row's transform is not in _replayList, and that -1 is
            // passed on unchanged.
            onReplayListClick?.Invoke(_replayList.IndexOf(item.transform as RectTransform));
        }

        private void onDeleteItemClickCallback(ReplayItem item)
        {
            onDeleteItemClick?.Invoke(_replayList.IndexOf(item.transform as RectTransform));
        }
    }
}
