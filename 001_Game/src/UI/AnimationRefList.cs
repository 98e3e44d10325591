/*
 * Keeps a list of AnimationRefListItem rows in step with an array of view data through
 * UIHelper.updateList. It fills each row's dropdown options and values, and subscribes or
 * unsubscribes this list to each row's events. Row events are turned into index-based events by
 * finding the row's RectTransform in _animationRefList. The add button only raises
 * onAddButtonClicked, and the listener is expected to change the data and call update again.
 */
using System;
using System.Collections.Generic;
using BJSYGameCore.UI;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class AnimationRefList : MonoBehaviour
    {
        public event Action onAddButtonClicked;
        public event Action<int, int> onAnimationChanged;
        public event Action<int, int> onSourcePositionChanged;
        public event Action<int, int> onTargetPositionChanged;
        public event Action<int> onRemoveButtonClicked;

        [SerializeField] private Button _addAnimationRefButton;
        [SerializeField] private RectTransform _animationRefListRoot;
        [SerializeField] private List<RectTransform> _animationRefList;
        [SerializeField] private RectTransform _animationRefTemplate;

        /// <summary>
        /// Each row gets its options from initDropdowns before update sets its indexes, so the
        /// indexes refer to the current anims and positions. The values are set without
        /// notification, so a refresh does not raise change events. The second and third callbacks
        /// subscribe and unsubscribe the same four handlers and must stay symmetric.
        /// </summary>
        public void update(AnimationRefViewData[] viewDatas, string[] anims, string[] positions)
        {
            UIHelper.updateList(_animationRefListRoot, _animationRefTemplate, _animationRefList,
                viewDatas.Length,
                (index, rect) =>
                {
                    var item = rect.GetComponent<AnimationRefListItem>();
                    item.initDropdowns(anims, positions);
                    item.update(viewDatas[index]);
                }, rect =>
                {
                    var item = rect.GetComponent<AnimationRefListItem>();
                    item.onAnimationChanged += onAnimationChangedCallback;
                    item.onSourcePositionChanged += onSourcePositionChangedCallback;
                    item.onTargetPositionChanged += onTargetPositionChangedCallback;
                    item.onRemoveButtonClicked += onRemoveButtonClickedCallback;
                }, rect =>
                {
                    var item = rect.GetComponent<AnimationRefListItem>();
                    item.onAnimationChanged -= onAnimationChangedCallback;
                    item.onSourcePositionChanged -= onSourcePositionChangedCallback;
                    item.onTargetPositionChanged -= onTargetPositionChangedCallback;
                    item.onRemoveButtonClicked -= onRemoveButtonClickedCallback;
                },
                false, false);
        }

        private void Awake()
        {
            _addAnimationRefButton.onClick.AddListener(onAddButtonClickedCallback);
        }

        private void onAddButtonClickedCallback()
        {
            onAddButtonClicked?.Invoke();
        }

        /// <summary>
        /// The row index is the row's position in _animationRefList, and IndexOf gives -1 if the
        /// row is not there. Example: if the third row picks animation option 2, this raises
        /// onAnimationChanged(2, 2).
        /// </summary>
        void onAnimationChangedCallback(AnimationRefListItem item, int index)
        {
            onAnimationChanged?.Invoke(_animationRefList.IndexOf(item.transform as RectTransform), index);
        }

        void onSourcePositionChangedCallback(AnimationRefListItem item, int index)
        {
            onSourcePositionChanged?.Invoke(_animationRefList.IndexOf(item.transform as RectTransform), index);
        }

        void onTargetPositionChangedCallback(AnimationRefListItem item, int index)
        {
            onTargetPositionChanged?.Invoke(_animationRefList.IndexOf(item.transform as RectTransform), index);
        }

        /// <summary>
        /// Only reports the index; removing the data and refreshing the list is left to the
        /// listener.
        /// </summary>
        void onRemoveButtonClickedCallback(AnimationRefListItem item)
        {
            onRemoveButtonClicked?.Invoke(_animationRefList.IndexOf(item.transform as RectTransform));
        }
    }
}
