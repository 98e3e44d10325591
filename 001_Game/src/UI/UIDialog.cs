/*
 * Shows one dialog in three button modes: a lone confirm button, a yes/no pair, or a row of option
 * buttons cloned from a hidden template. Each Show method writes the texts, switches which buttons
 * are active, stores the callbacks and then calls display. The fixed buttons' click handlers are
 * wired once in Awake and read the stored callbacks at click time, so a later Show replaces what a
 * click will call. The Async variants wrap the callback forms in a TaskCompletionSource that
 * completes on the player's click.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using BJSYGameCore.UI;

namespace UI
{
    /// <summary>
    /// The common dialog: a title, a text, and either one confirm button, a yes/no pair, or a row
    /// of option buttons. Each button hides the dialog and then calls the callback it was shown
    /// with.
    /// </summary>
    public class UIDialog : UIObject
    {
        #region 组件
        [SerializeField]
        private Text _titleText;
        [SerializeField]
        private Text _contentText;
        [SerializeField]
        private Button _confirmButton;
        [SerializeField]
        private Button _yesButton;
        [SerializeField]
        private Button _noButton;
        [SerializeField]
        private Transform _optionGroup;
        [SerializeField]
        private Button _optionTemplate;
        /// <summary>
        /// Grows but never shrinks; buttons beyond the current option count are deactivated rather
        /// than destroyed and get reused by the next ShowOptions.
        /// </summary>
        [SerializeField]
        private List<Button> _optionButtons = new List<Button>();
        #endregion

        /// <summary>
        /// Read by the handlers added in Awake. ShowConfirm leaves _onYes and _onNo as they were,
        /// but their buttons are inactive in that mode.
        /// </summary>
        private Action _onConfirm;
        private Action _onYes;
        private Action _onNo;

        /// <summary>
        /// 显示一个只有确认按钮的对话框。
        /// </summary>
        public void ShowConfirm(string title, string desc, Action onConfirm = null)
        {
            showTexts(title, desc);
            setButtonsMode(confirm: true, question: false, optionCount: 0);
            _onConfirm = onConfirm;
            display();
        }

        /// <summary>
        /// 显示一个有是和否两个按钮的对话框。
        /// </summary>
        public void ShowQuestion(string title, string desc, Action onYes, Action onNo = null)
        {
            showTexts(title, desc);
            setButtonsMode(confirm: false, question: true, optionCount: 0);
            _onYes = onYes;
            _onNo = onNo;
            display();
        }

        /// <summary>
        /// 显示一个有多个选项的对话框，回调参数为选中选项的下标。
        /// </summary>
        public void ShowOptions(string title, string desc, string[] options, Action<int> onSelect)
        {
            showTexts(title, desc);
            // Must run before the loop so that _optionButtons has at least options.Length entries;
            // e.g. three options with one existing button clones two more.
            setButtonsMode(confirm: false, question: false, optionCount: options.Length);
            for (int i = 0; i < options.Length; i++)
            {
                Button button = _optionButtons[i];
                button.GetComponentInChildren<Text>(true).text = options[i];
                // Drops the listener from an earlier ShowOptions so one click does not also fire
                // an old callback.
                button.onClick.RemoveAllListeners();
                // A for loop shares one variable across iterations, so each lambda needs its own
                // copy to report the right index.
                int index = i;
                button.onClick.AddListener(() =>
                {
                    hide();
                    onSelect?.Invoke(index);
                });
            }
            display();
        }

        /// <summary>
        /// 显示是否对话框，并在玩家选择后返回是否选择了“是”。
        /// </summary>
        public Task<bool> ShowQuestionAsync(string title, string desc)
        {
            var tcs = new TaskCompletionSource<bool>();
            ShowQuestion(title, desc, () => tcs.TrySetResult(true), () => tcs.TrySetResult(false));
            return tcs.Task;
        }

        /// <summary>
        /// 显示选项对话框，并在玩家选择后返回选项下标。
        /// </summary>
        public Task<int> ShowOptionsAsync(string title, string desc, string[] options)
        {
            var tcs = new TaskCompletionSource<int>();
            ShowOptions(title, desc, options, index => tcs.TrySetResult(index));
            return tcs.Task;
        }

        private void showTexts(string title, string desc)
        {
            _titleText.text = title;
            _contentText.text = desc;
        }

        private void setButtonsMode(bool confirm, bool question, int optionCount)
        {
            _confirmButton.gameObject.SetActive(confirm);
            _yesButton.gameObject.SetActive(question);
            _noButton.gameObject.SetActive(question);
            // Clones keep the template's inactive state and are switched on by the loop below.
            while (_optionButtons.Count < optionCount)
            {
                _optionButtons.Add(Instantiate(_optionTemplate, _optionGroup));
            }
            for (int i = 0; i < _optionButtons.Count; i++)
            {
                _optionButtons[i].gameObject.SetActive(i < optionCount);
            }
        }

        protected override void Awake()
        {
            base.Awake();
            autoBind();
            // Hidden so the template never appears as an option; only its clones do.
            _optionTemplate.gameObject.SetActive(false);
            // Hiding before invoking means a callback that shows this dialog again is not undone
            // by the hide.
            _confirmButton.onClick.AddListener(() =>
            {
                hide();
                _onConfirm?.Invoke();
            });
            _yesButton.onClick.AddListener(() =>
            {
                hide();
                _onYes?.Invoke();
            });
            _noButton.onClick.AddListener(() =>
            {
                hide();
                _onNo?.Invoke();
            });
        }

        public void autoBind()
        {
            _titleText = transform.Find("Title").GetComponent<Text>();
            _contentText = transform.Find("Content").GetComponent<Text>();
            _confirmButton = transform.Find("Buttons/ConfirmButton").GetComponent<Button>();
            _yesButton = transform.Find("Buttons/YesButton").GetComponent<Button>();
            _noButton = transform.Find("Buttons/NoButton").GetComponent<Button>();
            _optionGroup = transform.Find("Options");
            _optionTemplate = transform.Find("Options/OptionTemplate").GetComponent<Button>();
        }
    }
}
