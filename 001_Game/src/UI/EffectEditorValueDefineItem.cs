/*
 * A row that shows a type name and a name, with a delete button. The click is raised with this row
 * as sender, so the owner can find the row and remove it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class EffectEditorValueDefineItem : MonoBehaviour
    {
        public event Action<EffectEditorValueDefineItem> onDeleteButtonClicked;

        [SerializeField]
        private Text _typeNameText;
        [SerializeField]
        private Text _nameText;
        [SerializeField]
        private Button _deleteButton;

        /// <summary>
        /// setType and setName only write label text. They raise no events.
        /// </summary>
        public void setType(string typeName)
        {
            _typeNameText.text = typeName;
        }

        public void setName(string name)
        {
            _nameText.text = name;
        }

        protected void Awake()
        {
            _deleteButton.onClick.AddListener(onDeleteButtonClickedCallback);
        }

        void onDeleteButtonClickedCallback()
        {
            onDeleteButtonClicked?.Invoke(this);
        }
    }
}
