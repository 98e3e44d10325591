/*
 * Editor panel for one action definition: the setters push name, category, define type and the
 * input and output port lists into the widgets, and user actions leave only through the public
 * events. Awake wires each widget to a private callback that forwards to the matching event, so
 * nothing is raised until a listener subscribes. Port rows are rebuilt through
 * UIHelper.updateList, and a delete click is turned back into an index by finding the row in the
 * same list. The action page is appended to the base class's pages so the inherited page switching
 * can show it.
 */
using System.Collections.Generic;
using BJSYGameCore.UI;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class ActionEditorPanel : EditorPanelBase
    {
        /// <summary>
        /// Raised on every text change in the category field, since it listens to onValueChanged
        /// rather than to the end of editing.
        /// </summary>
        public event System.Action<string> onChangeCategory;
        public event System.Action<ActionPortDefineItem> onCreatePortDefine;
        public event System.Action onAddInput;
        /// <summary>
        /// Carries the row's position in _inputItemList, or -1 if the row is not found there.
        /// </summary>
        public event System.Action<int> onDeleteInput;
        public event System.Action onAddOutput;
        public event System.Action<int> onDeleteOutput;

        [Header("Basic")]
        [SerializeField]
        private Text _nameText = null;
        [SerializeField]
        private InputField _categoryInputField = null;
        [SerializeField]
        private Text _defineTypeText = null;
        [SerializeField]
        private CreateActionPortDefineDialog _createPortDefineDialog = null;

        [Header("Properties")]

        [Header("Inputs")]
        [SerializeField]
        private RectTransform _inputItemRoot = null;
        [SerializeField]
        private RectTransform _inputItemTemplate = null;
        [SerializeField]
        private List<RectTransform> _inputItemList = null;
        [SerializeField]
        private Button _addInputItemButton = null;

        [Header("Outputs")]
        [SerializeField]
        private RectTransform _outputItemRoot;
        [SerializeField]
        private RectTransform _outputItemTemplate;
        [SerializeField]
        private List<RectTransform> _outputItemList;
        [SerializeField]
        private Button _addOutputItemButton;

        [Header("Pages")]
        [SerializeField]
        private Button _actionPageButton;
        [SerializeField]
        private GameObject _actionPage;
        [SerializeField]
        private GameObject _actionPageIndicator;

        public void setName(string name)
        {
            _nameText.text = name;
        }

        public void setCategory(string category)
        {
            // Sets the text without firing onValueChanged, so loading a category from data does
            // not raise onChangeCategory back to the caller.
            _categoryInputField.SetTextWithoutNotify(category);
        }

        public void setDefineType(string name)
        {
            _defineTypeText.text = name;
        }

        /// <summary>
        /// Each entry pairs a port type with its tip, and the array is handed on unchanged to the
        /// create dialog.
        /// </summary>
        public void setActionPortTypes((System.Type type, string tip)[] types)
        {
            _createPortDefineDialog.setTypes(types);
        }

        public void showCreatePortDefineDialogErrorTip(string errorTip)
        {
            _createPortDefineDialog.showErrorTip(errorTip);
        }

        /// <summary>
        /// canBeParams is passed straight to the dialog and defaults to false.
        /// </summary>
        public void displayCreatePortDefineDialog(ActionPortDefineType portType, string title, bool canBeParams = false)
        {
            _createPortDefineDialog.display(portType, title, canBeParams);
        }

        public void hideCreatePortDefineDialog()
        {
            _createPortDefineDialog.hide();
        }

        public void updateInputList(ActionPortDefineViewData[] viewDatas)
        {
            // The first lambda fills row i from viewDatas[i]; the other two attach
            // onDeleteInputCallback to a row's delete button and detach it again.
            UIHelper.updateList(_inputItemRoot, _inputItemTemplate, _inputItemList,
                viewDatas.Length,
                (i, rect) =>
                {
                    var item = rect.GetComponent<EffectEditorValueDefineItem>();
                    var data = viewDatas[i];
                    item.setType(data.typeName);
                    item.setName(data.name);
                },
                rect =>
                {
                    rect.GetComponent<EffectEditorValueDefineItem>().onDeleteButtonClicked += onDeleteInputCallback;
                },
                rect =>
                {
                    rect.GetComponent<EffectEditorValueDefineItem>().onDeleteButtonClicked -= onDeleteInputCallback;
                }
            );
        }

        public void updateOutputList(ActionPortDefineViewData[] viewDatas)
        {
            // Same as updateInputList, but bound to the output rows and onDeleteOutputCallback.
            UIHelper.updateList(_outputItemRoot, _outputItemTemplate, _outputItemList,
                viewDatas.Length,
                (i, rect) =>
                {
                    var item = rect.GetComponent<EffectEditorValueDefineItem>();
                    var data = viewDatas[i];
                    item.setType(data.typeName);
                    item.setName(data.name);
                },
                rect =>
                {
                    rect.GetComponent<EffectEditorValueDefineItem>().onDeleteButtonClicked += onDeleteOutputCallback;
                },
                rect =>
                {
                    rect.GetComponent<EffectEditorValueDefineItem>().onDeleteButtonClicked -= onDeleteOutputCallback;
                }
            );
        }

        public override void reset()
        {
            // Resetting always returns the panel to the action page and its indicator.
            displayPage(_actionPage, _actionPageIndicator);
        }

        protected override void Awake()
        {
            base.Awake();
             _categoryInputField.onValueChanged.AddListener(onChangeCategoryCallback);
            // The dialog's confirm passes the built ActionPortDefineItem, which is relayed
            // unchanged through onCreatePortDefine.
            _createPortDefineDialog.onConfirm += onCreatePortDefineCallback;
            _addInputItemButton.onClick.AddListener(onAddInputCallback);
            _addOutputItemButton.onClick.AddListener(onAddOutputCallback);
            _actionPageButton.onClick.AddListener(onClickBasicPageButtonCallback);
        }

        void onChangeCategoryCallback(string category)
        {
            onChangeCategory?.Invoke(category);
        }

        void onClickBasicPageButtonCallback()
        {
            displayPage(_actionPage, _actionPageIndicator);
        }

        void onCreatePortDefineCallback(ActionPortDefineItem item)
        {
            onCreatePortDefine?.Invoke(item);
        }

        void onAddInputCallback()
        {
            onAddInput?.Invoke();
        }

        void onDeleteInputCallback(EffectEditorValueDefineItem item)
        {
            // The index is the position of the clicked row's RectTransform in _inputItemList;
            // IndexOf gives -1 if the row is absent.
            var index = _inputItemList.IndexOf(item.transform as RectTransform);
            onDeleteInput?.Invoke(index);
        }

        void onAddOutputCallback()
        {
            onAddOutput?.Invoke();
        }

        void onDeleteOutputCallback(EffectEditorValueDefineItem item)
        {
            // Same lookup as for inputs, but in _outputItemList.
            var index = _outputItemList.IndexOf(item.transform as RectTransform);
            onDeleteOutput?.Invoke(index);
        }

        protected override IEnumerable<GameObject> getPages()
        {
            // Base pages come first and the action page last; getPageIndicators yields in the same
            // order, so page i and indicator i stay matched.
            foreach (var i in base.getPages())
            {
                yield return i;
            }
            yield return _actionPage;
        }

        protected override IEnumerable<GameObject> getPageIndicators()
        {
            foreach (var i in base.getPageIndicators())
            {
                yield return i;
            }
            yield return _actionPageIndicator;
        }
    }
}
