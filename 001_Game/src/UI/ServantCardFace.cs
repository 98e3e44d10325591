/*
 * Card face for a servant card: binds its art image, three PropNumber counters, an animator and
 * four TextMeshPro labels by child path, and lets callers set the art, the race label, visibility
 * and a character type. Awake calls autoInit so every field is bound at load, and the lazy getters
 * rebind any field that is null. Setting Charactertype writes six animator bools so that one is
 * true and runs the matching serialized UnityEvent; it has no getter, so the type is only ever
 * pushed in.
 */
using UnityEngine;
using UnityEngine.UI;
using TouhouCardEngine;
using TMPro;

namespace UI
{
	public class ServantCardFace : MonoBehaviour
	{
		#region 组件

		public Image _image;
		/// <summary>
		/// A path with a slash is resolved child by child, so the image must sit under a child
		/// named Mask.
		/// </summary>
		public const string PATH_IMAGE = "Mask/Image";
		public PropNumber _attackPropNumber;
		public const string PATH_ATTACKPROPNUMBER = "AttackPropNumber";
		public PropNumber _lifePropNumber;
		public const string PATH_LIFEPROPNUMBER = "LifePropNumber";
		public PropNumber _costPropNumber;
		public const string PATH_COSTPROPNUMBER = "CostPropNumber";
		public Animator _asAnimator;
		public const string PATH_ASANIMATOR = "";
		/// <summary>
		/// Names of the animator bool parameters driven by Charactertype; they must match
		/// parameters in the Animator Controller, or SetBool has no effect.
		/// </summary>
		public const string ANIM_PARAM_ISDEFINE = "isDefine";
		public const string ANIM_PARAM_ISSANAE = "isSanae";
		public const string ANIM_PARAM_ISYOUMU = "isYoumu";
		public const string ANIM_PARAM_ISRIN = "isRin";
		public const string ANIM_PARAM_ISPATCHOULI = "isPatchouli";
		public const string ANIM_PARAM_ISREISEN = "isReisen";
		public TextMeshProUGUI _descText;
		public const string PATH_DESCTEXT = "DescText";
		public TextMeshProUGUI _raceNameText;
		public const string PATH_RACENAMETEXT = "Race";
		public TextMeshProUGUI _nameText;
		public const string PATH_NAMETEXT = "Name";
		public TextMeshProUGUI _subNameText;
		public const string PATH_SUBNAMETEXT = "SubName";

//auto-generated started, do not modify 
			//只负责挂载控件
	public void autoInit(){
		// Every lookup here needs its child to exist; a missing one makes Find return null and the
		// GetComponent call throw, leaving the later fields unbound.
		_image = transform.Find(PATH_IMAGE).GetComponent<Image>();
		_attackPropNumber = transform.Find(PATH_ATTACKPROPNUMBER).GetComponent<PropNumber>();
		_lifePropNumber = transform.Find(PATH_LIFEPROPNUMBER).GetComponent<PropNumber>();
		_costPropNumber = transform.Find(PATH_COSTPROPNUMBER).GetComponent<PropNumber>();
		_asAnimator = transform.Find(PATH_ASANIMATOR).GetComponent<Animator>();
		_descText = transform.Find(PATH_DESCTEXT).GetComponent<TextMeshProUGUI>();
		_raceNameText = transform.Find(PATH_RACENAMETEXT).GetComponent<TextMeshProUGUI>();
		_nameText = transform.Find(PATH_NAMETEXT).GetComponent<TextMeshProUGUI>();
		_subNameText = transform.Find(PATH_SUBNAMETEXT).GetComponent<TextMeshProUGUI>();
	}

//只负责绑定控件，不负责对控件加载
	public Image image{get{if(_image == null){_image = transform.Find(PATH_IMAGE).GetComponent<Image>();}return _image;}}
	public PropNumber attackPropNumber{get{if(_attackPropNumber == null){_attackPropNumber = transform.Find(PATH_ATTACKPROPNUMBER).GetComponent<PropNumber>();}return _attackPropNumber;}}
	public PropNumber lifePropNumber{get{if(_lifePropNumber == null){_lifePropNumber = transform.Find(PATH_LIFEPROPNUMBER).GetComponent<PropNumber>();}return _lifePropNumber;}}
	public PropNumber costPropNumber{get{if(_costPropNumber == null){_costPropNumber = transform.Find(PATH_COSTPROPNUMBER).GetComponent<PropNumber>();}return _costPropNumber;}}
	public Animator asAnimator{get{if(_asAnimator == null){_asAnimator = transform.Find(PATH_ASANIMATOR).GetComponent<Animator>();}return _asAnimator;}}
	public TextMeshProUGUI descText{get{if(_descText == null){_descText = transform.Find(PATH_DESCTEXT).GetComponent<TextMeshProUGUI>();}return _descText;}}
	public TextMeshProUGUI raceNameText{get{if(_raceNameText == null){_raceNameText = transform.Find(PATH_RACENAMETEXT).GetComponent<TextMeshProUGUI>();}return _raceNameText;}}
	public TextMeshProUGUI nameText{get{if(_nameText == null){_nameText = transform.Find(PATH_NAMETEXT).GetComponent<TextMeshProUGUI>();}return _nameText;}}
	public TextMeshProUGUI subNameText{get{if(_subNameText == null){_subNameText = transform.Find(PATH_SUBNAMETEXT).GetComponent<TextMeshProUGUI>();}return _subNameText;}}
  //auto-generated finished, do not modify 

		[SerializeField]
		UnityEngine.Events.UnityEvent _onCharaterControllerNEUTRAL, 
			_onCharaterControllerRIN, 
			_onCharaterControllerYOUMU, 
			_onCharaterControllerSANAE, 
			_onCharaterControllerPATCHOULI, 
            _onCharaterControllerREISEN;

		#endregion

		/// <summary>
		/// Write-only: the type cannot be read back from here, so callers must keep their own copy.
		/// </summary>
		public int Charactertype {

            set
			{
                // Only the six listed values do anything; any other value leaves all bools
                // unchanged and raises no event. For example, 0 sets isDefine true, clears the
                // other five and raises the neutral event, while 3145728 sets isSanae true, clears
                // the rest and raises the SANAE event.
                switch (value)
                {
                    case 0:
                        // All six bools are written in each case, so switching from one type to
                        // another clears the previous flag rather than leaving two set.
                        asAnimator.SetBool(ANIM_PARAM_ISRIN, false);
                        asAnimator.SetBool(ANIM_PARAM_ISYOUMU, false);
                        asAnimator.SetBool(ANIM_PARAM_ISSANAE, false);
                        asAnimator.SetBool(ANIM_PARAM_ISPATCHOULI, false);
                        asAnimator.SetBool(ANIM_PARAM_ISDEFINE, true);
                        asAnimator.SetBool(ANIM_PARAM_ISREISEN, false);
                        _onCharaterControllerNEUTRAL.Invoke();
                        break;
                    case 7340032:
                        asAnimator.SetBool(ANIM_PARAM_ISRIN, true);
                        asAnimator.SetBool(ANIM_PARAM_ISYOUMU, false);
                        asAnimator.SetBool(ANIM_PARAM_ISSANAE, false);
                        asAnimator.SetBool(ANIM_PARAM_ISPATCHOULI, false);
                        asAnimator.SetBool(ANIM_PARAM_ISDEFINE, false);
                        asAnimator.SetBool(ANIM_PARAM_ISREISEN, false);
                        _onCharaterControllerRIN.Invoke();
                        break;
                    case 4194304:
                        asAnimator.SetBool(ANIM_PARAM_ISRIN, false);
                        asAnimator.SetBool(ANIM_PARAM_ISYOUMU, false);
                        asAnimator.SetBool(ANIM_PARAM_ISSANAE, false);
                        asAnimator.SetBool(ANIM_PARAM_ISPATCHOULI, true);
                        asAnimator.SetBool(ANIM_PARAM_ISDEFINE, false);
                        asAnimator.SetBool(ANIM_PARAM_ISREISEN, false);
                        _onCharaterControllerPATCHOULI.Invoke();
                        break;
                    case 6291456:
                        asAnimator.SetBool(ANIM_PARAM_ISRIN, false);
                        asAnimator.SetBool(ANIM_PARAM_ISYOUMU, false);
                        asAnimator.SetBool(ANIM_PARAM_ISSANAE, false);
                        asAnimator.SetBool(ANIM_PARAM_ISPATCHOULI, false);
                        asAnimator.SetBool(ANIM_PARAM_ISDEFINE, false);
                        asAnimator.SetBool(ANIM_PARAM_ISREISEN, true);
                        _onCharaterControllerREISEN.Invoke();
                        break;
                    case 3145728:
                        asAnimator.SetBool(ANIM_PARAM_ISRIN, false);
                        asAnimator.SetBool(ANIM_PARAM_ISYOUMU, false);
                        asAnimator.SetBool(ANIM_PARAM_ISSANAE, true);
                        asAnimator.SetBool(ANIM_PARAM_ISPATCHOULI, false);
                        asAnimator.SetBool(ANIM_PARAM_ISDEFINE, false);
                        asAnimator.SetBool(ANIM_PARAM_ISREISEN, false);
                        _onCharaterControllerSANAE.Invoke();
                        break;
                    case 5242880:
                        asAnimator.SetBool(ANIM_PARAM_ISRIN, false);
                        asAnimator.SetBool(ANIM_PARAM_ISYOUMU, true);
                        asAnimator.SetBool(ANIM_PARAM_ISSANAE, false);
                        asAnimator.SetBool(ANIM_PARAM_ISPATCHOULI, false);
                        asAnimator.SetBool(ANIM_PARAM_ISDEFINE, false);
                        asAnimator.SetBool(ANIM_PARAM_ISREISEN, false);
                        _onCharaterControllerYOUMU.Invoke();
                        break;
                }
			}
		}

		public void setImage(Sprite sprite)
		{
			// Goes through the lazy getter, so this works even if called before Awake has bound
			// _image.
			image.sprite = sprite;
		}

		public void setVisible(bool visible)
		{
			// Shows or hides the card with all its children; if the object starts inactive, its
			// Awake, and so autoInit, runs the first time this makes it active.
			gameObject.SetActive(visible);
		}

		public void setTag(string name)
		{
			// The race label is raceNameText, so setTag writes its argument there as given, with
			// no formatting.
			raceNameText.text = name;
		}

		#region Unity回调

		protected void Awake()
		{
			// autoInit throws if any of its nine lookups fails, so the card prefab must keep every
			// one of those child paths.
			autoInit();
		}


		#endregion
	}
}
