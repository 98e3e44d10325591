/*
 * Shows a title, a body and one button per option string. Buttons already in _buttonList are
 * reused and extra ones are cloned from the template, which Awake hides. Clicking a button reports
 * its option index and then hides the dialog.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

namespace UI {
[Obsolete("Use UIDialog instead")]
class GenericDialog : BJSYGameCore.UI.UIObject {
	[SerializeField] private Text _titleText;
	[SerializeField] private Text _contentText;
	[SerializeField] private LayoutGroup _buttonGroup;
	[SerializeField] private Button _buttonTemplate;
	[SerializeField] private List<Button> _buttonList;
	
	protected override void Awake() {
		base.Awake();
		_buttonTemplate.gameObject.SetActive(false);
	}

	public void display(string title, string info, string[] options, Action<int> onSelectOption) {
		base.display();
		// A null or empty title hides the title object instead of showing blank text.
		if (string.IsNullOrEmpty(title)) {
			_titleText.gameObject.SetActive(false);
		} else {
			_titleText.gameObject.SetActive(true);
			_titleText.text = title;
		}
		
		if (string.IsNullOrEmpty(info)) {
			_contentText.gameObject.SetActive(false);
		} else {
			_contentText.gameObject.SetActive(true);
			_contentText.text = info;
		}

		for (int i = 0; i < options.Length; i++) {
			Button button;
			if (_buttonList.Count > i) {
				button = _buttonList[i];
			} else {
				button = Instantiate(_buttonTemplate, _buttonGroup.transform);
				_buttonList.Add(button);
			}
			button.gameObject.SetActive(true);
			button.GetComponentInChildren<Text>().text = options[i];
			// Clears the handlers left on a reused button, so only the current call's callback
			// fires.
			button.onClick.RemoveAllListeners();
			// Each closure needs its own copy; the shared loop variable would otherwise be read
			// after the loop has finished.
			int localI = i;
			button.onClick.AddListener(() => {
				onSelectOption?.Invoke(localI);
				hide();
			});
		}
		// Leftover buttons are deactivated, not destroyed, so a later call with more options can
		// reuse them.
		for (int i = options.Length; i < _buttonList.Count; i++) {
			_buttonList[i].gameObject.SetActive(false);
		}
	}
}
}
