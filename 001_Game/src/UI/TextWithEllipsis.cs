/*
 * Adds an ellipsis when a Text overflows. Whenever the Text's vertices are marked dirty, it
 * measures how many characters fit the rect and, if some do not, trims characters and appends
 * "..." until the whole result is visible, then writes it back. The callback is registered on
 * enable and removed on disable, and ExecuteAlways makes it run in the editor too.
 */
using UnityEngine;
using UnityEngine.UI;
using BJSYGameCore.UI;

namespace UI {
[RequireComponent(typeof(Text))]
[ExecuteAlways]
public class TextWithEllipsis : MonoBehaviour {
	public Text text {
		get {
			if (!_text)
				_text = GetComponent<Text>();
			return _text;
		}
	}
	
	private Text _text;
	
	public void updateTextWithEllipsis() {
		var generator = new TextGenerator();
		var generationSettings = text.GetGenerationSettings(text.rectTransform.rect.size);
		
		var src = text.text;
		var result = src;
		generator.Populate(result, generationSettings);
		var numCharsToDelete = generator.characterCountVisible;
		// Skips the text when every character is visible.
		if (src.Length > numCharsToDelete && numCharsToDelete >= 0) {
			// Starts from the visible prefix. For example, 20 characters with 12 visible give 12 +
			// "..." = 15, then 11 + 3, and so on until the result fits.
			src = src.Remove(numCharsToDelete);
			
			do {
				// If not even one character plus "..." fits, the text becomes empty.
				if (src.Length <= 0) {
					result = string.Empty;
					break;
				}
				
				result = src + "...";
				generator.Populate(result, generationSettings);
				if (result.Length <= generator.characterCountVisible)
					break;
				src = src.Remove(src.Length - 1);
			} while(true);

			text.text = result;
		}
	}
	
	private void OnEnable() {
		text.RegisterDirtyVerticesCallback(updateTextWithEllipsis);
	}
	
	private void OnDisable() {
		text.UnregisterDirtyVerticesCallback(updateTextWithEllipsis);
	}
}
}
