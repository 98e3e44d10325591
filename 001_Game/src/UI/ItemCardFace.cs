/*
 * Holds the parts of a card face: an image under Mask, name and description texts, and attack,
 * life and cost number displays. Unity's Awake calls autoInit, which resolves all six parts by
 * their path constants. Each public getter resolves its one part lazily in the same way, so
 * setImage works even before Awake. setVisible shows or hides the whole face by activating or
 * deactivating its GameObject.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace UI
{
    public class ItemCardFace : MonoBehaviour
    {
        public Image _image;
         /// <summary>
         /// Find accepts a slash-separated path, so this reaches Image inside the Mask child in one
         /// call.
         /// </summary>
         public const string PATH_IMAGE = "Mask/Image";
        public TextMeshProUGUI _descText;
         public const string PATH_DESCTEXT = "DescText";
        public PropNumber _attackPropNumber;
         public const string PATH_ATTACKPROPNUMBER = "AttackPropNumber";
        public PropNumber _lifePropNumber;
         public const string PATH_LIFEPROPNUMBER = "LifePropNumber";
        public PropNumber _costPropNumber;
         public const string PATH_COSTPROPNUMBER = "CostPropNumber";
        public TextMeshProUGUI _nameText;
         public const string PATH_NAMETEXT = "Name";
        /// <summary>
        /// autoInit overwrites every public field, including any reference assigned in the
        /// Inspector, with the result of these lookups.
        /// </summary>
        public void autoInit()
        {
            _image = transform.Find(PATH_IMAGE).GetComponent<Image>();
            _descText = transform.Find(PATH_DESCTEXT).GetComponent<TextMeshProUGUI>();
            _attackPropNumber = transform.Find(PATH_ATTACKPROPNUMBER).GetComponent<PropNumber>();
            _lifePropNumber = transform.Find(PATH_LIFEPROPNUMBER).GetComponent<PropNumber>();
            _costPropNumber = transform.Find(PATH_COSTPROPNUMBER).GetComponent<PropNumber>();
            _nameText = transform.Find(PATH_NAMETEXT).GetComponent<TextMeshProUGUI>();
        }
        
        public Image image {
            get
            {
                if (_image == null)
                {
                    _image = transform.Find(PATH_IMAGE).GetComponent<Image>();
                }
                return _image;
            }
        }
        
        public TextMeshProUGUI descText {
            get
            {
                if (_descText == null)
                {
                    _descText = transform.Find(PATH_DESCTEXT).GetComponent<TextMeshProUGUI>();
                }
                return _descText;
            }
        }
        
        public PropNumber attackPropNumber {
            get
            {
                if (_attackPropNumber == null)
                {
                    _attackPropNumber = transform.Find(PATH_ATTACKPROPNUMBER).GetComponent<PropNumber>();
                }
                return _attackPropNumber;
            }
        }
        
        public PropNumber lifePropNumber {
            get
            {
                if (_lifePropNumber == null)
                {
                    _lifePropNumber = transform.Find(PATH_LIFEPROPNUMBER).GetComponent<PropNumber>();
                }
                return _lifePropNumber;
            }
        }
        
        public PropNumber costPropNumber {
            get
            {
                if (_costPropNumber == null)
                {
                    _costPropNumber = transform.Find(PATH_COSTPROPNUMBER).GetComponent<PropNumber>();
                }
                return _costPropNumber;
            }
        }
        
        public TextMeshProUGUI nameText {
            get
            {
                if (_nameText == null)
                {
                    _nameText = transform.Find(PATH_NAMETEXT).GetComponent<TextMeshProUGUI>();
                }
                return _nameText;
            }
        }

		/// <summary>
		/// This goes through the image getter rather than _image, so a null field is resolved
		/// first; a missing Mask/Image path makes that getter throw.
		/// </summary>
		public void setImage(Sprite sprite)
		{
			image.sprite = sprite;
		}

		/// <summary>
		/// An inactive GameObject stops receiving Update and similar messages. If it has never been
		/// active, its Awake, and so autoInit, has not run yet.
		/// </summary>
		public void setVisible(bool visible)
		{
			gameObject.SetActive(visible);
		}

		/// <summary>
		/// This is not an override, unlike in the UIObject classes; Unity calls it by name as a
		/// message.
		/// </summary>
		protected void Awake()
		{
			autoInit();
		}
    }
}
