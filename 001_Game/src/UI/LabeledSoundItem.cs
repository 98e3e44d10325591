/*
 * Pairs a label with a SoundItem and re-raises the SoundItem's clicks as onSoundItemClick, passing
 * itself as sender so listeners know which labelled item was clicked.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace UI {
public class LabeledSoundItem : MonoBehaviour {
	public Action<LabeledSoundItem, SoundItem.Buttons> onSoundItemClick;
	public Text text => _text;
	public SoundItem soundItem => _soundItem;
	
	[SerializeField] private Text _text;
	[SerializeField] private SoundItem _soundItem;
	
	public void updateView(string name, Sprite image) {
		_text.text = name;
		_soundItem.updateView(image);
	}
	
	private void Awake() {
		_soundItem.onClick += (i, b) => onSoundItemClick?.Invoke(this, b);
	}
}
}
