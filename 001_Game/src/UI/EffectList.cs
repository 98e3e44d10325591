/*
 * Unity view for a list of effects: an add-effect dropdown, a scroll area, and one row per effect
 * built from a template. updateList gives UIHelper.updateList the row count and three callbacks,
 * and UIHelper works over _itemList with _itemTemplate under _itemRoot. Row events are turned into
 * indices with _itemList.IndexOf and raised as public events. showItemInputField and
 * hideItemInputField switch one row between its name text and a rename field.
 */
using BJSYGameCore.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class EffectList : MonoBehaviour
    {
        [Header("添加效果")]
        [SerializeField]
        private DropdownMenu _addEffectMenu;

        [Header("效果列表")]
        [SerializeField]
        private ScrollRect _scrollRect;
        [SerializeField]
        private RectTransform _itemRoot;
        [SerializeField]
        private RectTransform _itemTemplate;
        /// <summary>
        /// Holds the current rows. Every index in this class's events and methods is a position in
        /// this list. It is serialized, so its contents are saved with the object.
        /// </summary>
        [SerializeField]
        private List<RectTransform> _itemList = new List<RectTransform>();

        public event Action<int> onClickItemEditButton;
        public event Action<int> onClickItemRemoveButton;
        public event Action<int> onClickAddEffect;
        public event Action<int, string> onItemInputFieldEndEdit;

        public void setAddEffectMenu(IEnumerable<string> effectNames)
        {
            _addEffectMenu.ClearOptions();
            _addEffectMenu.AddOptions(effectNames.ToList());
        }

        /// <summary>
        /// horizontalNormalizedPosition runs from 0 (left edge) to 1 (right edge). Without a
        /// ScrollRect the call does nothing.
        /// </summary>
        public void setScrollValue(float value)
        {
            if(_scrollRect)
            {
                _scrollRect.horizontalNormalizedPosition = value;
            }
        }

        /// <summary>
        /// Only the row whose index equals activeIndex gets the selected sprite. For example,
        /// updateList(["A","B","C"], 1) highlights only B. The default of -1 matches no row, so
        /// nothing is highlighted.
        /// </summary>
        public void updateList(string[] effectNames, int activeIndex = -1)
        {
            // The second callback subscribes the row's three events and the third removes the same
            // three. Edit both together.
            UIHelper.updateList(_itemRoot, _itemTemplate, _itemList, effectNames.Length, (i, itemRect) =>
            {
                var item = itemRect.GetComponent<EffectListItem>();
                item.update(effectNames[i]);
                item.setActive(activeIndex == i);
            }, itemRect => 
            {
                var item = itemRect.GetComponent<EffectListItem>();
                item.onEditButtonClick += onClickItemEditButtonCallback;
                item.onRemoveButtonClick += onClickItemRemoveButtonCallback;
                item.onInputFieldEndEdit += onItemInputFieldEndEditCallback;
            }, itemRect => 
            {
                var item = itemRect.GetComponent<EffectListItem>();
                item.onEditButtonClick -= onClickItemEditButtonCallback;
                item.onRemoveButtonClick -= onClickItemRemoveButtonCallback;
                item.onInputFieldEndEdit -= onItemInputFieldEndEditCallback;
            });
        }

        /// <summary>
        /// index must be a position in _itemList, the same value the row events report.
        /// </summary>
        public void showItemInputField(int index, string name)
        {
            var itemRect = _itemList?[index];
            if(itemRect)
            {
                itemRect.GetComponent<EffectListItem>().showInputField(name);
            }
        }

        public void hideItemInputField(int index)
        {
            var itemRect = _itemList?[index];
            if(itemRect)
            {
                itemRect.GetComponent<EffectListItem>().hideInputField();
            }
        }

        protected void Awake()
        {
            _addEffectMenu.onClickItem.AddListener(onClickAddEffectItemCallback);

            // The template is hidden only when it is a direct child of _itemRoot. A template kept
            // elsewhere keeps its own active state.
            if(_itemTemplate.transform.parent == _itemRoot)
            {
                _itemTemplate.gameObject.SetActive(false);
            }
        }

        void onClickAddEffectItemCallback(int index)
        {
            onClickAddEffect?.Invoke(index);
        }

        void onClickItemEditButtonCallback(EffectListItem item)
        {
            // IndexOf returns -1 when the item's transform is not in _itemList.
            onClickItemEditButton?.Invoke(_itemList.IndexOf(item.transform as RectTransform));
        }

        void onClickItemRemoveButtonCallback(EffectListItem item)
        {
            onClickItemRemoveButton?.Invoke(_itemList.IndexOf(item.transform as RectTransform));
        }

        void onItemInputFieldEndEditCallback(EffectListItem item, string value)
        {
            onItemInputFieldEndEdit?.Invoke(_itemList.IndexOf(item.transform as RectTransform), value);
        }
    }
}
