/*
 * A row for one card pool dependency. update sets the name, shows the outdated warning when asked
 * to, and shows the replace button only for a missing dependency. Remove and replace clicks are
 * re-raised with this row as sender.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class CardPoolDependencyItem : MonoBehaviour
    {
        public event Action<CardPoolDependencyItem> onRemoveButtonClick;
        public event Action<CardPoolDependencyItem> onReplaceButtonClick;

        [SerializeField] private Button _replaceButton;
        [SerializeField] private Button _removeButton;
        [SerializeField] private TextMeshProUGUI _nameText;
        [SerializeField] private GameObject _outdatedWarningObj;

        /// <summary>
        /// The replace button is hidden unless isMissing is true, so replace events can only come
        /// from missing dependencies.
        /// </summary>
        public void update(string name, bool outdated, bool isMissing)
        {
            _nameText.text = name;
            _outdatedWarningObj.SetActive(outdated);
            _replaceButton.gameObject.SetActive(isMissing);
        }

        protected void Awake()
        {
            _removeButton.onClick.AddListener(onRemoveButtonClickCallback);
            _replaceButton.onClick.AddListener(onReplaceButtonClickCallback);
        }
        private void onRemoveButtonClickCallback()
        {
            onRemoveButtonClick?.Invoke(this);
        }
        private void onReplaceButtonClickCallback()
        {
            onReplaceButtonClick?.Invoke(this);
        }
    }
}
