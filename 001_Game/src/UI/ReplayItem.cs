/*
 * One row of the replay list, showing two player sprites, a name and a selection frame. Its item
 * and delete clicks are passed on as events that carry the row itself, so the owning list can work
 * out which entry was used.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using BJSYGameCore.UI;

namespace UI
{
    class ReplayItem : UIObject
    {
        [SerializeField]
        private Image _playerAImage;

        [SerializeField]
        private Image _playerBImage;

        [SerializeField]
        private Button _itemButton;

        [SerializeField]
        private Button _deleteButton;

        [SerializeField]
        private TextMeshProUGUI _nameText;

        [SerializeField]
        private GameObject _selectedFrameObj;

        public event System.Action<ReplayItem> onClick;

        public event System.Action<ReplayItem> onDeleteClick;

        public void updateView(ReplayItemViewData viewData)
        {
            _playerAImage.sprite = viewData.playerAMasterSprite;
            _playerBImage.sprite = viewData.playerBMasterSprite;
            _nameText.text = viewData.name;
        }

        public void setSelected(bool selected)
        {
            // Only toggles this row's frame; keeping a single row selected is up to the caller.
            _selectedFrameObj.SetActive(selected);
        }

        protected override void Awake()
        {
            _itemButton.onClick.AddListener(() => { onClick?.Invoke(this); });
            _deleteButton.onClick.AddListener(() => { onDeleteClick?.Invoke(this); });
        }
    }

    /// <summary>
    /// Plain values that updateView copies straight into the row's two images and its label.
    /// </summary>
    public class ReplayItemViewData
    {
        public Sprite playerAMasterSprite;
        public Sprite playerBMasterSprite;
        public string name;
    }
}
