/*
 * Acts as a passive view for a LAN lobby screen. Outside code calls its public methods to fill the
 * room list, show room details, and toggle the loading image, the IP field, the create-room
 * dropdown and the password dialog. Awake wires every button to a C# event that outside code
 * subscribes to. The connect and confirm-password events pass the current text of their input
 * fields, and dropdown item clicks pass the item's index in _createRoomDropdownListItems. Each
 * event is raised only when it has a subscriber, so a click with no listener does nothing.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

namespace UI
{
    public class LANPanel : BJSYGameCore.UI.UIObject
    {
        [SerializeField]
        private Image _IPFieldImage;

        [SerializeField]
        private InputField _IPInputField;


        [SerializeField]
        private Button _connectButton;

        [SerializeField]
        private Button _createRoomButton;

        [SerializeField]
        private GameObject _createRoomDropdownListObj;

        /// <summary>
        /// Order matters: the index reported by onCreateRoomDropdownListItemClicked is the button's
        /// position here, so the third element reports 2.
        /// </summary>
        [SerializeField]
        private Button[] _createRoomDropdownListItems;

        [SerializeField]
        private Button _refreshRoomButton;

        [SerializeField]
        private RoomScrollView _roomScrollView;

        [SerializeField]
        private Text _nameText;

        [SerializeField]
        private Text _IPText;

        [SerializeField]
        private Text _descText;

        [SerializeField]
        private Button _returnButton;

        [SerializeField]
        private Image _loadingPanelImage;

        [SerializeField]
        [Header("密码")] private GameObject _passwordDialog;

        [SerializeField]
        private InputField _passwordInputField;

        [SerializeField]
        private GameObject _errorMessageObj;

        [SerializeField]
        private Text _errorMessageText;

        [SerializeField]
        private Button _confirmPasswordButton;

        [SerializeField]
        private Button _cancelPasswordButton;

        public void clearRooms () {
            // Empties only the list held by the scroll view; the detail texts written by
            // setRoomInfos stay as they are.
            _roomScrollView.RoomList.clearItems();
        }

        public RoomListItem addRoomItem () {
            // The new item is returned for the caller to fill in, and the panel keeps no reference
            // of its own to it.
            return _roomScrollView.RoomList.addItem();
        }

        public void setRoomInfos (string name, string ip, string desc) {
            _nameText.text = name;
            _IPText.text = ip;
            _descText.text = desc;
        }

        public void ShowPasswordDialog () {
            // Leaves any earlier error message and typed password as they were; only
            // HidePasswordDialog resets them.
            _passwordDialog.SetActive(true);
        }

        public void HidePasswordDialog () {
            // Hiding also resets the error object and clears the typed password, so the next
            // ShowPasswordDialog starts empty.
            _passwordDialog.SetActive(false);
            _errorMessageObj.SetActive(false);
            _passwordInputField.text = string.Empty;
        }

        public void ShowErrorMessage (string message) {
            // Only turns the error object on and sets its text; HidePasswordDialog is the one
            // method here that turns it off again.
            _errorMessageObj.SetActive(true);
            _errorMessageText.text = message;
        }

        /// <summary>
        /// 远程联网列表为空时显示房间列表面板中央的提示
        /// </summary>
        /// <param name="on"></param>
        public void setLoadingImageVisible (bool on) {
            _loadingPanelImage.gameObject.SetActive(on);
        }

        public void setCreateRoomButtonInteractable (bool interactable) {
            _createRoomButton.interactable = interactable;
        }

        public void setIPFieldVisible (bool visible) {
            _IPFieldImage.gameObject.SetActive(visible);
        }

        public void setRoomRuleDropdownListVisible (bool visible) {
            _createRoomDropdownListObj.SetActive(visible);
        }

        /// <summary>
        /// 如果下拉菜单可见则将它隐藏，隐藏则将它显示出来
        /// </summary>
        public void switchRoomRuleDropdownListVisible () {
            // activeSelf reads the object's own flag rather than its effective state, so the
            // toggle still flips correctly while a parent is inactive.
            setRoomRuleDropdownListVisible(!_createRoomDropdownListObj.activeSelf);
        }

        #region UI事件
        /// <summary>
        /// Subscribers receive the password exactly as typed, possibly empty; raising this event
        /// does not close the dialog.
        /// </summary>
        public event Action<string> onConfirmPassword;
        public event Action onCancelPassword;
        public event Action onRefreshRoomList;
        public event Action onCreateRoomClicked;
        public event Action onReturnButtonClicked;
        /// <summary>
        /// Receives the raw IP field text, unchecked and possibly empty.
        /// </summary>
        public event Action<string> onConnectButtonClicked;
        /// <summary>
        /// 创建房间下拉菜单选项被点击时。参数为点击项的下标
        /// </summary>
        public event Action<int> onCreateRoomDropdownListItemClicked;
        #endregion

        protected override void Awake () {
            // Calls the base class's Awake first, because overriding it would otherwise skip it.
            base.Awake();

            //密码
            _confirmPasswordButton.onClick.AddListener(onConfirmPasswordClick);
            _cancelPasswordButton.onClick.AddListener(onCancelPasswordClick);

            _refreshRoomButton.onClick.AddListener(onRefreshRoomButtonClickedCallback);
            _createRoomButton.onClick.AddListener(onCreateRoomClickedCallback);
            _returnButton.onClick.AddListener(onReturnButtonClickedCallback);
            _connectButton.onClick.AddListener(onConnectButtonClickedCallback);
            for (int i = 0; i < _createRoomDropdownListItems.Length; i++) {
                // Copying the element into a fresh local on each pass makes every lambda capture
                // its own button rather than the shared counter i. Array.IndexOf then finds the
                // index at click time, and if one button appears twice in the array, both clicks
                // report the first index.
                var item = _createRoomDropdownListItems[i];
                item.onClick.AddListener(() => onCreateRoomDropdownListItemClicked?.Invoke(Array.IndexOf(_createRoomDropdownListItems, item)));
            }
        }


        void onCancelPasswordClick () {
            onCancelPassword?.Invoke();
        }

        void onConfirmPasswordClick () {
            // The field is read when confirm is pressed, so the event carries whatever is typed at
            // that moment.
            onConfirmPassword?.Invoke(_passwordInputField.text);
        }

        void onRefreshRoomButtonClickedCallback () {
            onRefreshRoomList?.Invoke();
        }

        void onCreateRoomClickedCallback () {
            onCreateRoomClicked?.Invoke();
        }

        void onReturnButtonClickedCallback () {
            onReturnButtonClicked?.Invoke();
        }

        void onConnectButtonClickedCallback () {
            // The field is read on each click, so the event carries the text as it stands then.
            onConnectButtonClicked?.Invoke(_IPInputField.text);
        }
    }
}
