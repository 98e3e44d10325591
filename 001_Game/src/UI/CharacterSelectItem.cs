using System;
using UnityEngine;
using UnityEngine.UI;

namespace UI {
	/// <summary>
	/// One character to choose: its image and name on a button.
	/// </summary>
	public class CharacterSelectItem : MonoBehaviour {
		[SerializeField] private Button _button = default;
		[SerializeField] private Image _image = default;
		[SerializeField] private Text _nameText = default;

		public event Action<CharacterSelectItem> onClick;

		public void update(CharacterViewData viewData) {
			_nameText.text = viewData.name;
			_image.sprite = viewData.image;
		}

		/// <summary>
		/// The button's transform, for guide tips pointing at this item.
		/// </summary>
		public RectTransform getButtonTransform() {
			return _button.transform as RectTransform;
		}

		private void Awake() {
			autoBind();
			_button.onClick.AddListener(() => onClick?.Invoke(this));
		}

		public void autoBind() {
			_button = transform.Find("Button").GetComponent<Button>();
			_image = transform.Find("Button/Image").GetComponent<Image>();
			_nameText = transform.Find("Button/Name").GetComponent<Text>();
		}
	}
}
