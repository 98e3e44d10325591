/*
 * Dialog for editing one visual-effect entry: an event, an animation, source and target positions
 * with optional variable names, a block-same-time delay and a list of color modifiers, plus a
 * preview area. Data comes in through the init methods, which fill dropdown options, and through
 * update and updateColors, which set widgets without notification so loading does not echo back.
 * Any user edit is gathered by toInfo into a fresh VisualEffectDialogInfo and raised as
 * onPropValueChanged. Preview buttons only raise events; the owner drives previewTable, and the
 * pause tint is refreshed through updatePreviewPaused.
 */
using System;
using System.Linq;
using BJSYGameCore;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class VisualEffectEditorDialog : MonoBehaviour
    {
        /// <summary>
        /// Raised with a snapshot of every field, not only the one the user edited.
        /// </summary>
        public event Action<VisualEffectDialogInfo> onPropValueChanged;
        /// <summary>
        /// Carries the clicked row's index as given by _colorModifyItems.indexOf.
        /// </summary>
        public event Action<int> onColorModifyItemClicked;
        public event Action onConfirm;
        public event Action onShowPreviewButtonClicked;
        public event Action onPreviewPlayButtonClicked;
        public event Action onPreviewPauseButtonClicked;
        public event Action onPreviewStopButtonClicked;

        [SerializeField]
        Dropdown _eventDropdown = null;
        [SerializeField]
        Dropdown _effectDropdown = null;
        [SerializeField]
        Dropdown _sourcePositionDropdown = null;
        [SerializeField]
        Dropdown _targetPositionDropdown = null;
        [SerializeField]
        GameObject[] _eventDropdownFieldObjects;
        [SerializeField]
        GameObject[] _sourcePositionFieldObjects;
        [SerializeField]
        GameObject[] _targetPositionFieldObjects;
        [SerializeField]
        GameObject[] _sourcePositionVarNameObjects;
        [SerializeField]
        GameObject[] _targetPositionVarNameObjects;
        [SerializeField]
        GameObject[] _blockSameTimeObjects;
        [SerializeField]
        InputField _sourcePositionVarNameField = null;
        [SerializeField]
        InputField _targetPositionVarNameField = null;
        /// <summary>
        /// Holds the block-same-time value as text; toInfo parses it back.
        /// </summary>
        [SerializeField]
        InputField _blockSameTimeInputField = null;
        [SerializeField]
        ElementList _colorModifyItems = null;
        [SerializeField]
        Button _confirmButton = null;
        [Header("Preview")]
        [SerializeField]
        private Button _showPreviewButton = null;
        [SerializeField]
        private Text _showPreviewButtonText = null;
        [SerializeField]
        private GameObject _previewRoot = null;
        [SerializeField]
        private GameObject _previewTableRoot = null;
        [SerializeField]
        private Transform _previewContent = null;
        [SerializeField]
        private AnimationPreviewTable _previewTable = null;
        [SerializeField]
        private Button _playPreviewButton = null;
        [SerializeField]
        private Button _pausePreviewButton = null;
        [SerializeField]
        private Button _stopPreviewButton = null;
        [SerializeField]
        private Image _pausePreviewActiveImage = null;
        /// <summary>
        /// The pause image uses the active color while the preview table reports paused, and the
        /// inactive color otherwise.
        /// </summary>
        [SerializeField]
        private Color _pausePreviewActiveColor;
        [SerializeField]
        private Color _pausePreviewInactiveColor;

        public AnimationPreviewTable previewTable => _previewTable;

        /// <summary>
        /// Replaces all animation options with effectNames in order; toInfo reads the chosen option
        /// back with an offset of one.
        /// </summary>
        public void initEffects(string[] effectNames)
        {
            _effectDropdown.ClearOptions();
            _effectDropdown.AddOptions(effectNames.ToList());
        }

        /// <summary>
        /// A null array leaves the event dropdown with no options.
        /// </summary>
        public void initEvents(string[] eventNames)
        {
            _eventDropdown.ClearOptions();
            if (eventNames != null)
            {
                _eventDropdown.AddOptions(eventNames.ToList());
            }
        }

        /// <summary>
        /// Both dropdowns get the same option list, so a source index and a target index refer to
        /// the same position names.
        /// </summary>
        public void initPositionOptions(string[] options)
        {
            _sourcePositionDropdown.ClearOptions();
            _sourcePositionDropdown.AddOptions(options.ToList());
            _targetPositionDropdown.ClearOptions();
            _targetPositionDropdown.AddOptions(options.ToList());
        }

        /// <summary>
        /// A set hide flag turns its group of objects off and a cleared flag turns it on; values
        /// are still written into hidden widgets afterwards. Call the init methods first so the
        /// indexes refer to loaded options.
        /// </summary>
        public void update(VisualEffectDialogViewData viewData)
        {
            var hideFlags = viewData.hideFlags;
            foreach (var i in _eventDropdownFieldObjects)
            {
                // HasFlag tests whether the Event bit is set in hideFlags.
                i.SetActive(!hideFlags.HasFlag(VFXDialogHideFlags.Event));
            }
            foreach (var i in _sourcePositionFieldObjects)
            {
                i.SetActive(!hideFlags.HasFlag(VFXDialogHideFlags.SourcePosition));
            }
            foreach (var i in _targetPositionFieldObjects)
            {
                i.SetActive(!hideFlags.HasFlag(VFXDialogHideFlags.TargetPosition));
            }
            foreach (var i in _sourcePositionVarNameObjects)
            {
                i.SetActive(!hideFlags.HasFlag(VFXDialogHideFlags.SourcePositionVarName));
            }
            foreach (var i in _targetPositionVarNameObjects)
            {
                i.SetActive(!hideFlags.HasFlag(VFXDialogHideFlags.TargetPositionVarName));
            }
            foreach (var i in _blockSameTimeObjects)
            {
                i.SetActive(!hideFlags.HasFlag(VFXDialogHideFlags.BlockSameTime));
            }
            setEvent(viewData.eventIndex);
            setAnimation(viewData.animIndex);
            setSourcePosition(viewData.sourcePosition);
            setSourcePositionVarName(viewData.sourcePositionVarName);
            setTargetPosition(viewData.targetPosition);
            setTargetPositionVarName(viewData.targetPositionVarName);
            setBlockSameTime(viewData.blockSameTime);
        }

        /// <summary>
        /// Row i is updated from colors[i], and the last two lambdas attach and detach the click
        /// handler for each row.
        /// </summary>
        public void updateColors(ColorModifyViewData[] colors)
        {
            _colorModifyItems.updateList(
                colors.Length,
                (i, rect) =>
                {
                    rect.GetComponent<ColorModifyItem>().update(colors[i]);
                },
                rect =>
                {
                    rect.GetComponent<ColorModifyItem>().onClick += onColorModifyItemClickedCallback;
                },
                rect =>
                {
                    rect.GetComponent<ColorModifyItem>().onClick -= onColorModifyItemClickedCallback;
                }
            );
        }

        /// <summary>
        /// SetValueWithoutNotify changes the selection without firing onValueChanged, so
        /// onPropValueChanged is not raised.
        /// </summary>
        public void setEvent(int index)
        {
            _eventDropdown.SetValueWithoutNotify(index);
        }

        public void setAnimation(int index)
        {
            _effectDropdown.SetValueWithoutNotify(index);
        }

        public void setSourcePosition(int index)
        {
            _sourcePositionDropdown.SetValueWithoutNotify(index);
        }

        public void setTargetPosition(int index)
        {
            _targetPositionDropdown.SetValueWithoutNotify(index);
        }

        public void setSourcePositionVarName(string varName)
        {
            _sourcePositionVarNameField.SetTextWithoutNotify(varName);
        }

        public void setTargetPositionVarName(string varName)
        {
            _targetPositionVarNameField.SetTextWithoutNotify(varName);
        }

        public void setBlockSameTime(float time)
        {
            // Shown with three decimals, e.g. 0.5 becomes "0.500".
            _blockSameTimeInputField.SetTextWithoutNotify(time.ToString("F3"));
        }

        /// <summary>
        /// Puts the preview back to unit scale, stops playback, and refreshes the pause tint to
        /// match the stopped table.
        /// </summary>
        public void resetPreview()
        {
            _previewContent.localScale = Vector3.one;
            _previewTable.stop();
            updatePreviewPaused();
        }

        public void setPreviewVisible(bool value)
        {
            _previewRoot.SetActive(value);
            _previewTableRoot.SetActive(value);
        }

        /// <summary>
        /// Visibility is read from _previewRoot alone; setPreviewVisible keeps it and
        /// _previewTableRoot in step.
        /// </summary>
        public bool isPreviewVisible() => _previewRoot.activeSelf;

        public void setShowPreviewButtonText(string text)
        {
            _showPreviewButtonText.text = text;
        }

        public void updatePreviewPaused()
        {
            _pausePreviewActiveImage.color = _previewTable.isPaused() ? _pausePreviewActiveColor : _pausePreviewInactiveColor;
        }

        /// <summary>
        /// Dropdowns report on every selection change and text fields only when editing ends; all
        /// of them go through onValueChangedCallback.
        /// </summary>
        protected void Awake()
        {
            _eventDropdown.onValueChanged.AddListener(v => onValueChangedCallback());
            _effectDropdown.onValueChanged.AddListener(v => onValueChangedCallback());
            _sourcePositionDropdown.onValueChanged.AddListener(v => onValueChangedCallback());
            _targetPositionDropdown.onValueChanged.AddListener(v => onValueChangedCallback());
            _sourcePositionVarNameField.onEndEdit.AddListener(v => onValueChangedCallback());
            _targetPositionVarNameField.onEndEdit.AddListener(v => onValueChangedCallback());
            _blockSameTimeInputField.onEndEdit.AddListener(v => onValueChangedCallback());
            _confirmButton.onClick.AddListener(OnConfirmCallback);
            _showPreviewButton.onClick.AddListener(() => onShowPreviewButtonClicked?.Invoke());
            _playPreviewButton.onClick.AddListener(() => onPreviewPlayButtonClicked?.Invoke());
            _pausePreviewButton.onClick.AddListener(() => onPreviewPauseButtonClicked?.Invoke());
            _stopPreviewButton.onClick.AddListener(() => onPreviewStopButtonClicked?.Invoke());
            // Refreshing on finish keeps the tint in line with the table's state when playback
            // ends without a button press.
            _previewTable.onFinished += () => updatePreviewPaused();
            // The preview starts hidden.
            setPreviewVisible(false);
        }

        private void onValueChangedCallback()
        {
            onPropValueChanged?.Invoke(toInfo());
        }

        private void onColorModifyItemClickedCallback(ColorModifyItem item)
        {
            onColorModifyItemClicked?.Invoke(_colorModifyItems.indexOf(item));
        }

        private void OnConfirmCallback()
        {
            onConfirm?.Invoke();
        }

        /// <summary>
        /// animIndex is the dropdown value minus one, so option 0 gives -1 and option 3 gives 2.
        /// blockSameTime falls back to 0 when the text does not parse as a float, e.g. an empty
        /// field.
        /// </summary>
        private VisualEffectDialogInfo toInfo() => new VisualEffectDialogInfo()
        {
            eventIndex = _eventDropdown.value,
            animIndex = _effectDropdown.value - 1,
            sourcePosition = _sourcePositionDropdown.value,
            targetPosition = _targetPositionDropdown.value,
            sourcePositionVarName = _sourcePositionVarNameField.text,
            targetPositionVarName = _targetPositionVarNameField.text,
            blockSameTime = float.TryParse(_blockSameTimeInputField.text, out var value) ? value : 0
        };
    }
}
