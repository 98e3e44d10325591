/*
 * Panel that shows a scrollable card list with a title, a background and a ButtonBlack control.
 * Awake binds each part by a fixed child path. Each getter finds its part again the same way when
 * the cached reference is null, for instance after the part was destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using BJSYGameCore;
using BJSYGameCore.UI;
using RectTransform = UnityEngine.RectTransform;
using TouhouCardEngine;
using TouhouCardEngine.Interfaces;
using MukioI18n;

namespace UI
{
	// Pile Panel
	public class PilePanel : UIObject {
		//// Awake
		[SerializeField]
		private Image _BackgroundImage;
		[SerializeField]
		private ScrollRect _Scroll_View;
		[SerializeField]
		private VerticalOverflowCardList _VerticalOverflowCardList;
		[SerializeField]
		private ButtonBlack _ButtonBlack;
		[SerializeField]
		private Text _TitleText;
		protected override void Awake() {
			base.Awake();
			autoBind();
		}
		/// <summary>
		/// The card list sits three levels down, at Scroll View/Viewport/VerticalOverflowCardList.
		/// The child name "Scroll View" contains a space, and Find matches it literally.
		/// </summary>
		public void autoBind() {
			_BackgroundImage = this.transform.Find("Background").GetComponent<Image>();
			_Scroll_View = this.transform.Find("Scroll View").GetComponent<ScrollRect>();
			_VerticalOverflowCardList = this.transform.Find("Scroll View").@Find("Viewport").@Find("VerticalOverflowCardList").GetComponent<VerticalOverflowCardList>();
			_ButtonBlack = this.transform.Find("ButtonBlack").GetComponent<ButtonBlack>();
			_TitleText = this.transform.Find("Title").GetComponent<Text>();
		}
		// Setter/Getter
		public Image BackgroundImage {
			get {
				if(_BackgroundImage == null)
					_BackgroundImage = this.transform.Find("Background").GetComponent<Image>();
				return _BackgroundImage;
			}
		}
		public ScrollRect Scroll_View {
			get {
				if(_Scroll_View == null)
					_Scroll_View = this.transform.Find("Scroll View").GetComponent<ScrollRect>();
				return _Scroll_View;
			}
		}
		public VerticalOverflowCardList VerticalOverflowCardList {
			get {
				// Walks the same three-level path as autoBind; a missing level makes Find return
				// null, and the GetComponent call then throws.
				if(_VerticalOverflowCardList == null)
					_VerticalOverflowCardList = this.transform.Find("Scroll View").@Find("Viewport").@Find("VerticalOverflowCardList").GetComponent<VerticalOverflowCardList>();
				return _VerticalOverflowCardList;
			}
		}
		public ButtonBlack ButtonBlack {
			get {
				if(_ButtonBlack == null)
					_ButtonBlack = this.transform.Find("ButtonBlack").GetComponent<ButtonBlack>();
				return _ButtonBlack;
			}
		}
		public Text TitleText {
			get {
				// The title text lives on the child named Title.
				if(_TitleText == null)
					_TitleText = this.transform.Find("Title").GetComponent<Text>();
				return _TitleText;
			}
		}
	}
}
