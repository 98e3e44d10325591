/*
 * Drives a scrollable list of node entries, plus category, output-type and search filters and a
 * create button. updateList builds the rows from NodeViewData and hooks each row's events to this
 * panel. The panel re-raises those events keyed by the row's position in _nodes, so subscribers
 * work with indexes rather than row objects. Drags are offered to subscribers first and passed to
 * the scroll rect only when no subscriber claims them. The filter setters change values without
 * raising change events, so code can restore filter state without it echoing back.
 */
using BJSYGameCore.UI;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UI
{
    public class NodesPanel : MonoBehaviour
    {
        [SerializeField] private ScrollRect _nodeScrollRect;
        [SerializeField] private RectTransform _nodeTemplate;
        [SerializeField] private RectTransform _nodesRoot;
        /// <summary>
        /// Rows currently shown, in data order; every index the events send out comes from this
        /// list, and IndexOf yields -1 for a row not in it.
        /// </summary>
        [SerializeField] private List<RectTransform> _nodes;

        [SerializeField] private InputDropdown _categoryFilter;
        [SerializeField] private MultiSelectDropdown _outputFilter;
        [SerializeField] private InputField _searchFilter;
        [SerializeField] private Button _createActionButton;

        public void initCategories(string[] names, string[] values)
        {
            _categoryFilter.setDropdownValues(names, values);
            // Null or empty values leave the selection as it is; otherwise the first value is
            // selected silently.
            if (values != null && values.Length > 0)
            {
                _categoryFilter.setValueWithoutNotify(values[0]);
            }
        }

        public void initTypes(string[] names)
        {
            _outputFilter.ClearOptions();
            _outputFilter.AddOptions(new List<string>(names));
        }

        public void updateList(NodeViewData[] nodes)
        {
            UIHelper.updateList(_nodesRoot, _nodeTemplate,
               _nodes, nodes.Length, (i, rect) =>
               {
                   var item = rect.GetComponent<NodesPanelItem>();
                   var itemData = nodes[i];
                   item.setNode(itemData.name, itemData.icon, itemData.editable);
               }, (rect) =>
               {
                   var item = rect.GetComponent<NodesPanelItem>();
                   item.onBeginDrag += onBeginDragCallback;
                   item.onDrag += onDragCallback;
                   item.onEndDrag += onEndDragCallback;
                   item.onEditClicked += onEditClickedCallback;
                   item.onDoubleClicked += onItemDoubleClickedCallback;
               }, rect =>
               {
                   var item = rect.GetComponent<NodesPanelItem>();
                   item.onBeginDrag -= onBeginDragCallback;
                   item.onDrag -= onDragCallback;
                   item.onEndDrag -= onEndDragCallback;
                   item.onEditClicked -= onEditClickedCallback;
                   item.onDoubleClicked -= onItemDoubleClickedCallback;
               });
        }

        public void setCategoryFilter(string category)
        {
            _categoryFilter.setValueWithoutNotify(category);
        }

        public void setOutputFilter(bool[] outputs)
        {
            // A null array is replaced by an empty one before it reaches the dropdown.
            _outputFilter.SetValueWithoutNotify(outputs ?? Array.Empty<bool>());
        }

        public void setSearchFilter(string search)
        {
            _searchFilter.SetTextWithoutNotify(search);
        }

        private void Awake()
        {
            _categoryFilter.onValueChanged += onCategoryFilterEndEditCallback;
            _outputFilter.onValueChanged.AddListener(onOutputFilterValueChangedCallback);
            _searchFilter.onEndEdit.AddListener(onSearchFilterEndEditCallback);
            _createActionButton.onClick.AddListener(onCreateActionClickedCallback);
        }

        private async void onBeginDragCallback(NodesPanelItem item, PointerEventData data)
        {
            // Each row implements the drag interfaces, so the EventSystem sends drags to the row
            // instead of the parent ScrollRect. If no subscriber returns true, the event is handed
            // to the scroll rect so the list still scrolls. With several subscribers, only the
            // last one's task is awaited, and the fallback runs after that task completes.
            var success = false;
            if (onItemBeginDrag != null)
            {
                success = await onItemBeginDrag(_nodes.IndexOf(item.transform as RectTransform), data);
            }

            if (!success)
            {
                _nodeScrollRect.OnBeginDrag(data);
            }
        }

        /// <summary>
        /// Same claim-or-scroll rule as onBeginDragCallback, applied to each drag step.
        /// </summary>
        private async void onDragCallback(NodesPanelItem item, PointerEventData data)
        {
            var success = false;
            if (onItemDrag != null)
            {
                success = await onItemDrag(_nodes.IndexOf(item.transform as RectTransform), data);
            }

            if (!success)
            {
                _nodeScrollRect.OnDrag(data);
            }
        }

        private async void onEndDragCallback(NodesPanelItem item, PointerEventData data)
        {
            var success = false;
            if (onItemEndDrag != null)
            {
                success = await onItemEndDrag(_nodes.IndexOf(item.transform as RectTransform), data);
            }

            if (!success)
            {
                _nodeScrollRect.OnEndDrag(data);
            }
        }

        private void onEditClickedCallback(NodesPanelItem item)
        {
            onItemEditClicked?.Invoke(_nodes.IndexOf(item.transform as RectTransform));
        }
        
        private void onItemDoubleClickedCallback(NodesPanelItem item)
        {
            onItemDoubleClicked?.Invoke(_nodes.IndexOf(item.transform as RectTransform));
        }

        private void onCategoryFilterEndEditCallback(string value)
        {
            onCategoryFilterEndEdit?.Invoke(value);
        }

        private void onOutputFilterValueChangedCallback(bool[] value)
        {
            onOutputFilterValueChanged?.Invoke(value);
        }

        private void onSearchFilterEndEditCallback(string value)
        {
            onSearchFilterEndEdit?.Invoke(value);
        }

        private void onCreateActionClickedCallback()
        {
            onCreateActionClicked?.Invoke();
        }

        /// <summary>
        /// Handlers get the row index and pointer data and return true when they take over the
        /// drag; false, or no handler, lets the list scroll.
        /// </summary>
        public event Func<int, PointerEventData, Task<bool>> onItemBeginDrag;
        public event Func<int, PointerEventData, Task<bool>> onItemDrag;
        public event Func<int, PointerEventData, Task<bool>> onItemEndDrag;
        public event Action<int> onItemEditClicked;
        public event Action<int> onItemDoubleClicked;
        public event Action<string> onCategoryFilterEndEdit;
        public event Action<bool[]> onOutputFilterValueChanged;
        public event Action<string> onSearchFilterEndEdit;
        public event Action onCreateActionClicked;
    }

    /// <summary>
    /// Per-row display data read by updateList and passed to NodesPanelItem.setNode; editable
    /// decides whether that row shows its edit button.
    /// </summary>
    public struct NodeViewData
    {
        public Sprite icon;
        public string name;
        public bool editable;

        public NodeViewData(string name, Sprite icon, bool editable)
        {
            this.name = name;
            this.icon = icon;
            this.editable = editable;
        }
    }
}
