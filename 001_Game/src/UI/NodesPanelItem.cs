/*
 * One entry of the node list: it shows a name and toggles an edit button by the editable flag. It
 * re-raises the EventSystem's drag callbacks and its button clicks as C# events that pass the item
 * itself, so the owning panel can look up its index.
 */
using System;
using BJSYGameCore.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UI
{
    public class NodesPanelItem : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [SerializeField] private Image _icon;
        [SerializeField] private Text _name;
        [SerializeField] private DoubleClickButtonExt _doubleClickButton;
        [SerializeField] private GameObject _editButtonObj;
        [SerializeField] private Button _editButton;

        public void setNode(string name, Sprite icon, bool editable)
        {
            _name.text = name;
            _editButtonObj.SetActive(editable);
        }

        private void Awake()
        {
            _editButton.onClick.AddListener(onEdit);
            // The double-click button is optional; an unassigned reference tests false and is
            // skipped.
            if (_doubleClickButton)
            {
                _doubleClickButton.onDoubleClick.AddListener(onDoubleClickedCallback);
            }
        }

        private void onEdit()
        {
            onEditClicked?.Invoke(this);
        }

        private void onDoubleClickedCallback()
        {
            onDoubleClicked?.Invoke(this);
        }

        /// <summary>
        /// Explicit interface members still receive EventSystem drag calls but cannot be called on
        /// the class directly; with no subscriber, the drag ends here.
        /// </summary>
        void IBeginDragHandler.OnBeginDrag(PointerEventData eventData)
        {
            onBeginDrag?.Invoke(this, eventData);
        }

        void IDragHandler.OnDrag(PointerEventData eventData)
        {
            onDrag?.Invoke(this, eventData);
        }

        void IEndDragHandler.OnEndDrag(PointerEventData eventData)
        {
            onEndDrag?.Invoke(this, eventData);
        }

        public event Action<NodesPanelItem, PointerEventData> onBeginDrag;

        public event Action<NodesPanelItem, PointerEventData> onDrag;

        public event Action<NodesPanelItem, PointerEventData> onEndDrag;

        public event Action<NodesPanelItem> onEditClicked;

        public event Action<NodesPanelItem> onDoubleClicked;
    }
}
