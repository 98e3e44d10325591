/*
 * Combines an InputField and a TMP language dropdown into one Selectable. It forwards end-of-edit
 * text and the chosen language index, and raises onSelect and onDeselect for the pair. Awake wires
 * the forwarding and adds an EventTrigger to each child. A deselect is reported only when a
 * pointer lands outside both children, so moving focus between the field and the dropdown does not
 * raise onDeselect.
 */
using System.Linq;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using TMPro;

namespace UI {
public class LocalizedInputField : Selectable {
	public event Action onSelect;
	public event Action onDeselect;
	
	public event Action<string> onEndEdit;
	/// <summary>
	/// Passes the dropdown index, which is the position in the array given to setLanguages.
	/// </summary>
	public event Action<int> OnLanguageChanged;
	
	public InputField inputField => _inputField;
	
	[SerializeField] private InputField _inputField;
	[SerializeField] private TMP_Dropdown _languageDropdown;
	
	public void setLanguages(string[] languageCodes) {
		_languageDropdown.ClearOptions();
		// The codes become the option labels in order, so option index equals array index.
		_languageDropdown.AddOptions(languageCodes.ToList());
	}
	
	public void setLanguageWithoutNotify(int index) {
		// Does not raise onValueChanged, so OnLanguageChanged is not fired.
		_languageDropdown.SetValueWithoutNotify(index);
	}
	
	protected override void Awake() {
		// 传递事件
		_inputField.onEndEdit.AddListener(value => onEndEdit?.Invoke(value));
		_languageDropdown.onValueChanged.AddListener(value => OnLanguageChanged?.Invoke(value));
		initEvents();
	}
	
	private void OnSelectInputField(BaseEventData eventData) {
		onSelect?.Invoke();
	}
	
	private void OnDeselectInputField(BaseEventData eventData) {
		// 如果触发元素是输入框或者下拉菜单，则忽略这个事件
		if (!shouldEventDeselect(eventData)) {
			return;
		}
		
		onDeselect?.Invoke();
	}
	
	private void OnSelectDropdown(BaseEventData eventData) {
		onSelect?.Invoke();
	}
	
	private void OnDeselectDropdown(BaseEventData eventData) {
		if (!shouldEventDeselect(eventData)) {
			return;
		}
		
		onDeselect?.Invoke();
	}
	
	private void initEvents() {
		// Each call adds a new EventTrigger to the child, so this should run once per instance, as
		// it does from Awake.
		var eventTrigger = _inputField.gameObject.AddComponent<EventTrigger>();
		var entry = new EventTrigger.Entry {
			eventID = EventTriggerType.Select
		};
		entry.callback.AddListener(OnSelectInputField);
		eventTrigger.triggers.Add(entry);
		entry = new EventTrigger.Entry {
			eventID = EventTriggerType.Deselect
		};
		entry.callback.AddListener(OnDeselectInputField);
		eventTrigger.triggers.Add(entry);
		
		var eventTrigger2 = _languageDropdown.gameObject.AddComponent<EventTrigger>();
		entry = new EventTrigger.Entry {
			eventID = EventTriggerType.Select
		};
		entry.callback.AddListener(OnSelectDropdown);
		eventTrigger2.triggers.Add(entry);
		entry = new EventTrigger.Entry {
			eventID = EventTriggerType.Deselect
		};
		entry.callback.AddListener(OnDeselectDropdown);
		eventTrigger2.triggers.Add(entry);
	}
	
	private bool shouldEventDeselect(BaseEventData eventData) {
		// Non-pointer deselects, such as keyboard navigation, never count as leaving the control.
		if (!(eventData is PointerEventData pointerData)) {
			return false;
		}
			
		var go = pointerData.pointerCurrentRaycast.gameObject;
		// A pointer that hit nothing counts as clicking away.
		if (!go) {
			return true;
		}
			
		var trans = go.transform;
		if (trans != _languageDropdown.transform && !trans.IsChildOf(_languageDropdown.transform)
				&& trans != _inputField.transform && !trans.IsChildOf(_inputField.transform)) {
			return true;
		}

		return false;
	}
}
}
