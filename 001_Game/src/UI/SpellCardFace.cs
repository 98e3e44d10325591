/*
 * Binds a spell card face's image, name text, description text and cost number to child objects
 * found by fixed relative paths, and lets callers set the sprite and show or hide the card. Awake
 * calls autoInit so the fields are filled before use, and each property looks its part up again
 * whenever the field is null, so access before Awake still works.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace UI
{
	/// <summary>
	/// The face of spell and skill cards: image, name, description and cost, no attack or life.
	/// Plain MonoBehaviour like the other card faces; Awake binds the parts.
	/// </summary>
	public class SpellCardFace : MonoBehaviour
	{
		#region 组件
		[SerializeField]
		private Image _image;
		public const string PATH_IMAGE = "Mask/Image";
		[SerializeField]
		private TextMeshProUGUI _nameText;
		public const string PATH_NAMETEXT = "Name";
		[SerializeField]
		private TextMeshProUGUI _descText;
		public const string PATH_DESCTEXT = "DescText";
		[SerializeField]
		private PropNumber _costPropNumber;
		public const string PATH_COSTPROPNUMBER = "CostPropNumber";
		#endregion

		public void autoInit()
		{
			// transform.Find returns null for a missing path, so a prefab lacking one of these
			// children makes the GetComponent call here throw.
			_image = transform.Find(PATH_IMAGE).GetComponent<Image>();
			_nameText = transform.Find(PATH_NAMETEXT).GetComponent<TextMeshProUGUI>();
			_descText = transform.Find(PATH_DESCTEXT).GetComponent<TextMeshProUGUI>();
			_costPropNumber = transform.Find(PATH_COSTPROPNUMBER).GetComponent<PropNumber>();
		}

		public Image image { get { if (_image == null) { _image = transform.Find(PATH_IMAGE).GetComponent<Image>(); } return _image; } }
		public TextMeshProUGUI nameText { get { if (_nameText == null) { _nameText = transform.Find(PATH_NAMETEXT).GetComponent<TextMeshProUGUI>(); } return _nameText; } }
		public TextMeshProUGUI descText { get { if (_descText == null) { _descText = transform.Find(PATH_DESCTEXT).GetComponent<TextMeshProUGUI>(); } return _descText; } }
		public PropNumber costPropNumber { get { if (_costPropNumber == null) { _costPropNumber = transform.Find(PATH_COSTPROPNUMBER).GetComponent<PropNumber>(); } return _costPropNumber; } }

		public void setImage(Sprite sprite)
		{
			image.sprite = sprite;
		}

		public void setVisible(bool visible)
		{
			// Deactivating the whole object also hides all of its children.
			gameObject.SetActive(visible);
		}

		protected void Awake()
		{
			autoInit();
		}
	}
}
