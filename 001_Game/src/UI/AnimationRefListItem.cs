/*
 * One row of the animation reference list. It shows a key label, an animation dropdown, source and
 * target position dropdowns, and a remove button. Options are set by initDropdowns, and update
 * then selects indexes into them without raising change events. Selections the user makes, and the
 * remove click, are re-raised with this row as sender so the parent list can work out its index.
 */
using System;
using System.Collections.Generic;
using BJSYGameCore.UI;
using TouhouCardEngine;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class AnimationRefListItem : MonoBehaviour
    {
        public event Action<AnimationRefListItem, int> onAnimationChanged;
        public event Action<AnimationRefListItem, int> onSourcePositionChanged;
        public event Action<AnimationRefListItem, int> onTargetPositionChanged;
        public event Action<AnimationRefListItem> onRemoveButtonClicked;

        [SerializeField] private Button _removeButton;
        [SerializeField] private Text _keyText;
        [SerializeField] private Dropdown _animationDropdown;
        [SerializeField] private Dropdown _sourcePositionDropdown;
        [SerializeField] private Dropdown _targetPositionDropdown;

        /// <summary>
        /// Both position dropdowns get the same names, so an index means the same position in
        /// either. This must run before update, or the indexes set there may fall outside the
        /// options.
        /// </summary>
        public void initDropdowns(string[] anims, string[] positions)
        {
            _animationDropdown.ClearOptions();
            _animationDropdown.AddOptions(new List<string>(anims));

            var list = new List<string>(positions);
            _sourcePositionDropdown.ClearOptions();
            _sourcePositionDropdown.AddOptions(list);
            _targetPositionDropdown.ClearOptions();
            _targetPositionDropdown.AddOptions(list);
        }

        /// <summary>
        /// Copies every field of the view data into the controls, and none of them raise events.
        /// </summary>
        public void update(AnimationRefViewData viewData)
        {
            setKey(viewData.key);
            setAnimationIndex(viewData.animationIndex);
            setSourcePosition(viewData.sourcePosition);
            setTargetPosition(viewData.targetPosition);
        }

        public void setKey(string key) { _keyText.text = key; }

        public void setAnimationIndex(int index)
        {
            _animationDropdown.SetValueWithoutNotify(index);
        }

        public void setSourcePosition(int index)
        {
            _sourcePositionDropdown.SetValueWithoutNotify(index);
        }

        public void setTargetPosition(int index)
        {
            _targetPositionDropdown.SetValueWithoutNotify(index);
        }

        /// <summary>
        /// Listeners are attached once in Awake, and the notify-free setters above are what keep
        /// programmatic updates from reaching them.
        /// </summary>
        private void Awake()
        {
            _animationDropdown.onValueChanged.AddListener(onAnimationIndexChangedCallback);
            _sourcePositionDropdown.onValueChanged.AddListener(onSourcePositionChangedCallback);
            _targetPositionDropdown.onValueChanged.AddListener(onTargetPositionChangedCallback);
            _removeButton.onClick.AddListener(onRemoveButtonClickedCallback);
        }

        private void onAnimationIndexChangedCallback(int index)
        {
            onAnimationChanged?.Invoke(this, index);
        }

        private void onSourcePositionChangedCallback(int index)
        {
            onSourcePositionChanged?.Invoke(this, index);
        }

        private void onTargetPositionChangedCallback(int index)
        {
            onTargetPositionChanged?.Invoke(this, index);
        }

        private void onRemoveButtonClickedCallback()
        {
            onRemoveButtonClicked?.Invoke(this);
        }
    }
}
