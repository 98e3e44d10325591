/*
 * One row of the log list. It holds references to its button and to the mask, images and text
 * under a "Root" child, plus a set of inspector-assigned sprites and side colors. It raises its
 * own enter and exit events when the pointer crosses it. References are bound on Awake by fixed
 * child paths, and each getter looks its reference up again if it is null. SetLevel indents the
 * row by moving its content's left edge.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using BJSYGameCore;
using BJSYGameCore.UI;
using RectTransform = UnityEngine.RectTransform;
using TouhouCardEngine;
using TouhouCardEngine.Interfaces;
using MukioI18n;

using UnityEngine.EventSystems;

namespace UI
{
	// Log List Item
	public class LogListItem : UIObject, IPointerEnterHandler, IPointerExitHandler {
		private Main _parent;

		//// Awake
		[SerializeField]
		private Button m_as_Button;
		[SerializeField]
		private Mask _Mask;
		[SerializeField]
		private Image _Image;
		[SerializeField]
		private Image _ShadowImage;
		[SerializeField]
		private Image _IconImage;
		[SerializeField]
		private Text _Text;
		[SerializeField]
		private Image _BorderImage;
		//// Variables
		[Header("Config")]
		[SerializeField]
		private Sprite _selfsprite;
		[SerializeField]
		private Sprite _opposprite;
		/// <summary>
		/// These defaults apply only to new components; values saved in a scene or prefab override
		/// them.
		/// </summary>
		[SerializeField]
		private Color _selfColor = new Color(0.2f, 0.2f, 0.8f);
		[SerializeField]
		private Color _oppoColor = new Color(0.8f, 0.2f, 0.2f);
		[SerializeField]
		private Sprite _defaultIcon;
		[SerializeField]
		private Sprite _gemIcon;
		[SerializeField]
		private Sprite _maxGemIcon;
		[SerializeField]
		private Sprite _drawIcon;
		[SerializeField]
		private Sprite _burnIcon;
		[SerializeField]
		private Sprite _fatigueIcon;
		[SerializeField]
		private Sprite _discardIcon;
		[SerializeField]
		private Sprite _useIcon;
		[SerializeField]
		private Sprite _rebornIcon;
		[SerializeField]
		private Sprite _tokenIcon;
		[SerializeField]
		private Sprite _attackIcon;
		[SerializeField]
		private Sprite _damageIcon;
		[SerializeField]
		private Sprite _armorIcon;
		[SerializeField]
		private Sprite _healIcon;
		[SerializeField]
		private Sprite _silenceIcon;
		[SerializeField]
		private Sprite _secretIcon;
		[SerializeField]
		private Sprite _deathIcon;
		[Header("Status")]
		[SerializeField]
		private bool _isHovered;
		protected override void Awake() {
			base.Awake();
			autoBind();
		}
		/// <summary>
		/// Each lookup walks a fixed path from this transform. Transform.Find returns null for a
		/// missing child, so renaming or moving a child in the prefab makes the following
		/// GetComponent call throw.
		/// </summary>
		public void autoBind() {
			m_as_Button = this.GetComponent<Button>();
			_Mask = this.transform.Find("Root").@Find("Mask").GetComponent<Mask>();
			_Image = this.transform.Find("Root").@Find("Mask").@Find("Container").@Find("Image").GetComponent<Image>();
			_ShadowImage = this.transform.Find("Root").@Find("Mask").@Find("Shadow").GetComponent<Image>();
			_IconImage = this.transform.Find("Root").@Find("Icon").GetComponent<Image>();
			_Text = this.transform.Find("Root").@Find("Text").GetComponent<Text>();
			_BorderImage = this.transform.Find("Root").@Find("Border").GetComponent<Image>();
		}
		// Setter/Getter
		public Main parent {
			get {
				// Climbs exactly six transform levels to reach Main. If the row sits at a
				// shallower depth, a missing ancestor throws; if the ancestor lacks Main, the
				// result is null.
				return this.transform.parent.parent.parent.parent.parent.parent.GetComponent<Main>();
			}
		}
		public Button asButton {
			get {
				// Unity's overloaded == also treats a destroyed component as null, so this
				// re-fetches both unset and destroyed references.
				if(m_as_Button == null)
					m_as_Button = this.GetComponent<Button>();
				return m_as_Button;
			}
		}
		public Mask Mask {
			get {
				if(_Mask == null)
					_Mask = this.transform.Find("Root").@Find("Mask").GetComponent<Mask>();
				return _Mask;
			}
		}
		public Image Image {
			get {
				if(_Image == null)
					_Image = this.transform.Find("Root").@Find("Mask").@Find("Container").@Find("Image").GetComponent<Image>();
				return _Image;
			}
		}
		public Image ShadowImage {
			get {
				if(_ShadowImage == null)
					_ShadowImage = this.transform.Find("Root").@Find("Mask").@Find("Shadow").GetComponent<Image>();
				return _ShadowImage;
			}
		}
		public Image IconImage {
			get {
				if(_IconImage == null)
					_IconImage = this.transform.Find("Root").@Find("Icon").GetComponent<Image>();
				return _IconImage;
			}
		}
		public Text Text {
			get {
				if(_Text == null)
					_Text = this.transform.Find("Root").@Find("Text").GetComponent<Text>();
				return _Text;
			}
		}
		public Image BorderImage {
			get {
				if(_BorderImage == null)
					_BorderImage = this.transform.Find("Root").@Find("Border").GetComponent<Image>();
				return _BorderImage;
			}
		}
		/// <summary>
		/// The sprites and colors below are read-only views of inspector settings; nothing in this
		/// class chooses among them.
		/// </summary>
		public Sprite selfsprite {
			get {
				return _selfsprite;
			}
		}
		public Sprite opposprite {
			get {
				return _opposprite;
			}
		}
		public Color selfColor {
			get {
				return _selfColor;
			}
		}
		public Color oppoColor {
			get {
				return _oppoColor;
			}
		}
		public Sprite defaultIcon {
			get {
				return _defaultIcon;
			}
		}
		public Sprite gemIcon {
			get {
				return _gemIcon;
			}
		}
		public Sprite maxGemIcon {
			get {
				return _maxGemIcon;
			}
		}
		public Sprite drawIcon {
			get {
				return _drawIcon;
			}
		}
		public Sprite burnIcon {
			get {
				return _burnIcon;
			}
		}
		public Sprite fatigueIcon {
			get {
				return _fatigueIcon;
			}
		}
		public Sprite discardIcon {
			get {
				return _discardIcon;
			}
		}
		public Sprite useIcon {
			get {
				return _useIcon;
			}
		}
		public Sprite rebornIcon {
			get {
				return _rebornIcon;
			}
		}
		public Sprite tokenIcon {
			get {
				return _tokenIcon;
			}
		}
		public Sprite attackIcon {
			get {
				return _attackIcon;
			}
		}
		public Sprite damageIcon {
			get {
				return _damageIcon;
			}
		}
		public Sprite armorIcon {
			get {
				return _armorIcon;
			}
		}
		public Sprite healIcon {
			get {
				return _healIcon;
			}
		}
		public Sprite silenceIcon {
			get {
				return _silenceIcon;
			}
		}
		public Sprite secretIcon {
			get {
				return _secretIcon;
			}
		}
		public Sprite deathIcon {
			get {
				return _deathIcon;
			}
		}
		public bool isHovered {
			get {
				return _isHovered;
			}
		}
		
		/// <summary>
		/// Each is created once per item and has no setter, so listeners attach to the same event
		/// object for the item's whole lifetime.
		/// </summary>
		public ActionEvent<LogListItem> onPointerEnter { get;} = new ActionEvent<LogListItem>();
		public ActionEvent<LogListItem> onPointerExit { get;} = new ActionEvent<LogListItem>();

		/// <summary>
		/// The EventSystem calls these explicit interface implementations, and they pass the item
		/// itself so one handler can serve many rows.
		/// </summary>
		void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
		{
			onPointerEnter.invoke(this);
		}

		void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
		{
			onPointerExit.invoke(this);
		}

		/// <summary>
		/// Set only in the inspector. Unlike the references above it has no path lookup, so
		/// SetLevel needs it assigned.
		/// </summary>
		[SerializeField]
		private RectTransform content;
		// Public Function
		public void SetLevel(int lvl)
		{
			// offsetMin is a struct copy, so it is edited and then assigned back. For example,
			// level 3 gives a left inset of 60 and keeps the bottom offset unchanged.
			var offset=content.offsetMin;
			offset.x = lvl * 20;
			content.offsetMin = offset;
		}
	}
}
