/*
 * Wraps an input port knob together with an editable default value field. The base class's drag
 * and click callbacks, and the field's value-change and button events, are re-raised here as
 * events that carry this port as sender, so one listener can serve every input port of a node. The
 * field's own events only reach listeners after Awake has subscribed to them.
 */
using System;
using Game;
using TouhouCardEngine;
using TouhouCardEngine.Interfaces;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UI
{
    /// <summary>
    /// Adds a default value editor to the shared knob behaviour. Its drag, click and value events
    /// pass this port, not the inner field.
    /// </summary>
    public class ActionNodeItemInput : ActionNodeItemKnob
    {
        public event Action<ActionNodeItemInput, BaseEventData> onBeginDragNode;
        public event Action<ActionNodeItemInput, BaseEventData> onDragNode;
        public event Action<ActionNodeItemInput, BaseEventData> onEndDragNode;
        public event Action<ActionNodeItemInput, BaseEventData> onClickNode;

        public event Action<ActionNodeItemInput, object> onDefaultValueChanged;
        /// <summary>
        /// Carries the index path of the field item whose button was pressed, plus which button it
        /// was, as the field reported them.
        /// </summary>
        public event Action<ActionNodeItemInput, int[], ValueInputFieldButton> onClickDefaultValueButton;

        /// <summary>
        /// The whole object is shown or hidden by setDefaultValueActive, apart from the field
        /// component that holds the value.
        /// </summary>
        [Header("默认值")] [SerializeField] private GameObject _defaultValueInputFieldObj;

        [SerializeField] private ValueInputField _defaultValueInputField;

        public ValueInputField defaultValueInputField => _defaultValueInputField;

        public void initDefaultValueProperties(ValueInputFieldProperties properties)
        {
            _defaultValueInputField.initProperties(properties);
        }

        public void setReadonly(bool isReadonly)
        {
            _defaultValueInputField.setReadonly(isReadonly);
        }

        public void setDefaultValue(ActionNodeValueInfo valueInfo)
        {
            _defaultValueInputField.setValueInfo(valueInfo);
        }

        public void setDefaultValueActive(bool value)
        {
            _defaultValueInputFieldObj.SetActive(value);
        }

        /// <summary>
        /// base.Awake installs the EventTrigger that feeds the four drag and click overrides below.
        /// Without it, this port would raise none of those events.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            _defaultValueInputField.onValueChanged += onDefaultValueChangedCallback;
            _defaultValueInputField.onClickButton += onDefaultValueButtonClickCallback;
        }

        protected override void onBeginDragNodeCallback(BaseEventData eventData)
        {
            onBeginDragNode?.Invoke(this, eventData);
        }

        protected override void onDragNodeCallback(BaseEventData eventData)
        {
            onDragNode?.Invoke(this, eventData);
        }

        protected override void onEndDragNodeCallback(BaseEventData eventData)
        {
            onEndDragNode?.Invoke(this, eventData);
        }

        protected override void onClickNodeCallback(BaseEventData eventData)
        {
            onClickNode?.Invoke(this, eventData);
        }

        /// <summary>
        /// The field argument is dropped because listeners identify the port by this, and each port
        /// owns exactly one field.
        /// </summary>
        private void onDefaultValueChangedCallback(ValueInputField item, object value)
        {
            onDefaultValueChanged?.Invoke(this, value);
        }

        private void onDefaultValueButtonClickCallback(ValueInputField item, int[] itemIndexes, ValueInputFieldButton type)
        {
            onClickDefaultValueButton?.Invoke(this, itemIndexes, type);
        }
    }
}
