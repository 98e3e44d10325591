/*
 * Shows one gem as an image and a name, and reports drags on it with the gem itself, so a listener
 * over many gems knows which one moved. update assigns both from the view data and hides them when
 * it is empty.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace UI {
	/// <summary>
	/// The view of a PVE card gem (not the data class Game.PVE.CardGem): its image, and drag events
	/// carrying the gem itself.
	/// </summary>
	public class CardGem : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler {
		[SerializeField] private Image _image = default;
		[SerializeField] private Text _nameText = default;

		public event Action<CardGem, PointerEventData> onBeginDrag;
		public event Action<CardGem, PointerEventData> onDrag;
		public event Action<CardGem, PointerEventData> onEndDrag;

		public void update(CardGemViewData viewData) {
			_image.sprite = viewData.image;
			_nameText.text = viewData.name;
			// An empty gem keeps its object active and only hides the image and name; setVisible
			// hides the whole object.
			_image.gameObject.SetActive(!viewData.isEmpty);
			_nameText.gameObject.SetActive(!viewData.isEmpty);
		}

		public void setVisible(bool visible) {
			gameObject.SetActive(visible);
		}

		private void Awake() {
			// Children named Image and Name must exist, or the lookup throws.
			autoBind();
		}

		public void autoBind() {
			_image = transform.Find("Image").GetComponent<Image>();
			_nameText = transform.Find("Name").GetComponent<Text>();
		}

		void IBeginDragHandler.OnBeginDrag(PointerEventData eventData) {
			onBeginDrag?.Invoke(this, eventData);
		}

		void IDragHandler.OnDrag(PointerEventData eventData) {
			onDrag?.Invoke(this, eventData);
		}

		void IEndDragHandler.OnEndDrag(PointerEventData eventData) {
			onEndDrag?.Invoke(this, eventData);
		}
	}
}
