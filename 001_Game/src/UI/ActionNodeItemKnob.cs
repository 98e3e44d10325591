/*
 * Defines the data describing a node port (name, colour, control flag, and for inputs a default
 * value and visibility flags) and the abstract knob behaviour shared by input and output ports. A
 * knob shows its slot in one of three modes, tints the slot images, and pulses a translucent mask
 * while selected. At Awake it adds an EventTrigger that routes begin-drag, drag, end-drag and
 * click to abstract callbacks. ActionNodeItemOutput and ActionNodeItemInput turn these into events
 * that carry the concrete port type.
 */
using System;
using Game;
using TouhouCardEngine;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UI
{
    /// <summary>
    /// Describes how to present one port: its label, its slot colour, and whether it is a control
    /// port.
    /// </summary>
    public struct PortItemInfo
    {
        public string name;
        public Color color;
        public bool isControl;

        public PortItemInfo(string name, Color color, bool isControl)
        {
            this.name = name;
            this.color = color;
            this.isControl = isControl;
        }
    }

    /// <summary>
    /// Extends the port description with the default value shown in the input's field, and separate
    /// flags for showing the port slot and showing that field.
    /// </summary>
    public struct InputPortInfo
    {
        public PortItemInfo portInfo;
        public ActionNodeValueInfo defaultValueInfo;

        public bool showPort;
        public bool showDefaultValue;

        public InputPortInfo(PortItemInfo portInfo, ActionNodeValueInfo defaultValueInfo, bool showPort, bool showDefaultValue)
        {
            this.portInfo = portInfo;
            this.defaultValueInfo = defaultValueInfo;
            this.showPort = showPort;
            this.showDefaultValue = showDefaultValue;
        }
    }
    
    public abstract class ActionNodeItemKnob : MonoBehaviour
    {
        [SerializeField] private Text _nameText = null;

        [SerializeField] private RectTransform _nodeRect = null;
        [SerializeField] private GameObject _interactableObj = null;
        [SerializeField] private Image _interactableImage = null;

        [Header("模式图像组")] [SerializeField] private GameObject _slotRootObj = null;
        [SerializeField] private GameObject _slotConnectedObj = null;
        [SerializeField] private GameObject _slotHighlightObj = null;
        [SerializeField] private GameObject _slotNotConnectedObj = null;

        [Header("图像")] [SerializeField] private Image _slotImage = null;
        [SerializeField] private Image _slotImageHighlighted = null;
        [SerializeField] private Image _slotImageNotConnected = null;

        [Header("闪烁图像")] [SerializeField] private Image _slotMaskImage = null;
        [SerializeField] private Image _slotMaskImageHighlighted = null;
        [SerializeField] private Image _slotMaskImageNotConnected = null;

        /// <summary>
        /// Endpoints of the selection pulse: fully transparent, and half-transparent black.
        /// </summary>
        private static readonly Color color1 = Color.clear;
        private static readonly Color color2 = new Color(0, 0, 0, 0.5f);

        /// <summary>
        /// While _selected is true, Update advances _selectedMaskTime and recolours the mask images
        /// from it.
        /// </summary>
        private bool _selected;
        private float _selectedMaskTime;
        public bool isControl;

        public void setName(string name) { _nameText.text = name; }
        /// <summary>
        /// Hides the slot graphics and disables the interactable image in one call, so a hidden
        /// port is also not drawn as interactive.
        /// </summary>
        public void setPortActive(bool value) { _interactableImage.enabled = value; _slotRootObj.SetActive(value); }

        /// <summary>
        /// All three mode objects are switched off first so at most one stays visible. A mode
        /// outside the three cases leaves the slot with no mode image at all.
        /// </summary>
        public void setMode(NodePortMode mode)
        {
            _slotConnectedObj.SetActive(false);
            _slotHighlightObj.SetActive(false);
            _slotNotConnectedObj.SetActive(false);
            
            switch (mode)
            {
                case NodePortMode.Connected:
                    _slotConnectedObj.SetActive(true);
                    break;
                case NodePortMode.Highlighted:
                    _slotHighlightObj.SetActive(true);
                    break;
                case NodePortMode.NotConnected:
                    _slotNotConnectedObj.SetActive(true);
                    break;
            }
        }
        /// <summary>
        /// Each image is checked first, so prefabs that lack one of the variants can still be
        /// tinted.
        /// </summary>
        public void setColor(Color color)
        {
            if (_slotImage)
                _slotImage.color = color;
            if (_slotImageHighlighted)
                _slotImageHighlighted.color = color;
            if (_slotImageNotConnected)
                _slotImageNotConnected.color = color;
        }

        /// <summary>
        /// Reads only the main slot image and returns white when that image is not assigned, even
        /// if the other variants exist.
        /// </summary>
        public Color GetColor()
        {
            if (_slotImage != null)
            {
                return _slotImage.color;
            }
            return Color.white;
        }

        /// <summary>
        /// Returns the rect's world position with z dropped.
        /// </summary>
        public Vector2 getNodeWorldPosition() { return _nodeRect.position; }
        public GameObject getNode() { return _nodeRect.gameObject; }

        /// <summary>
        /// Deselecting resets the timer and clears all three masks, so the next selection starts
        /// its pulse from transparent. Selecting only sets the flag and leaves the colouring to
        /// Update.
        /// </summary>
        public void setSelected(bool selected)
        {
            _selected = selected;
            if (selected == false)
            {
                _selectedMaskTime = 0;
                _slotMaskImage.color = Color.clear;
                _slotMaskImageHighlighted.color = Color.clear;
                _slotMaskImageNotConnected.color = Color.clear;
            }
        }

        /// <summary>
        /// The trigger is added at runtime to _interactableObj, so Awake runs it once per knob.
        /// Each of the four entries forwards the raw BaseEventData to one abstract callback.
        /// </summary>
        protected virtual void Awake()
        {
            EventTrigger eventTrigger;
            EventTrigger.Entry entry;
            eventTrigger = _interactableObj.AddComponent<EventTrigger>();

            entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.BeginDrag;
            entry.callback.AddListener(onBeginDragNodeCallback);
            eventTrigger.triggers.Add(entry);

            entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.Drag;
            entry.callback.AddListener(onDragNodeCallback);
            eventTrigger.triggers.Add(entry);

            entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.EndDrag;
            entry.callback.AddListener(onEndDragNodeCallback);
            eventTrigger.triggers.Add(entry);

            entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.PointerClick;
            entry.callback.AddListener(onClickNodeCallback);
            eventTrigger.triggers.Add(entry);
        }

        /// <summary>
        /// t = (1 - cos(4π·s)) / 2 runs from 0 to 1 and back every 0.5 s. At s = 0, t = 0 and the
        /// mask is clear. At s = 0.125, t = 0.5 and alpha is 0.25. At s = 0.25, t = 1 and alpha is
        /// 0.5. All three mask images get the same colour, so the pulse looks the same whichever
        /// mode image is visible.
        /// </summary>
        private void Update()
        {
            if (_selected)
            {
                _selectedMaskTime += Time.deltaTime;
                float t = (-Mathf.Cos(_selectedMaskTime * Mathf.PI * 4) + 1) / 2;
                var color = Color.Lerp(color1, color2, t);

                _slotMaskImage.color = color;
                _slotMaskImageHighlighted.color = color;
                _slotMaskImageNotConnected.color = color;
            }
        }

        protected abstract void onBeginDragNodeCallback(BaseEventData eventData);
        protected abstract void onDragNodeCallback(BaseEventData eventData);
        protected abstract void onEndDragNodeCallback(BaseEventData eventData);
        protected abstract void onClickNodeCallback(BaseEventData eventData);
    }

    /// <summary>
    /// Output counterpart of ActionNodeItemInput: it has no default value field and only re-raises
    /// the four drag and click callbacks with itself as sender.
    /// </summary>
    public class ActionNodeItemOutput : ActionNodeItemKnob
    {
        public event Action<ActionNodeItemOutput, BaseEventData> onBeginDragNode;
        public event Action<ActionNodeItemOutput, BaseEventData> onDragNode;
        public event Action<ActionNodeItemOutput, BaseEventData> onEndDragNode;
        public event Action<ActionNodeItemOutput, BaseEventData> onClickNode;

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
    }

}
