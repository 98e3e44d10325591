/*
 * Sets the text, then toggles the object off and on so its enable-driven animation restarts. The
 * sound plays only if a player is assigned.
 */
using UnityEngine;
using UnityEngine.UI;
using Game;

namespace UI {
public class HintMessage : MonoBehaviour{
	[SerializeField] private Text _text;
	[SerializeField] private SEPlayer _sePlayer;

	public void show(string text) {
		_text.text = text;
		// 重新走一次enable逻辑以启动播放动画
		gameObject.SetActive(false);
		gameObject.SetActive(true);
		// 播放声音
		if (_sePlayer) {
			_sePlayer.Play();
		}
	}
	
	public void hide() {
		_text.text = string.Empty;
		gameObject.SetActive(false);
	}
}
}
