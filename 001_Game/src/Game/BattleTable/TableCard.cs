/*
 * Drives one card's visuals: face up or down through the Animator, which of three card faces is
 * visible, the text and stat numbers on each face, highlight and usable state, and raycast layer.
 * Setters write to every face that has the field, so values stay right when the type changes
 * later. Each pointer and drag interface is re-raised as a C# event carrying this card, letting
 * owners such as CardUIItem wrap it.
 */
using System;
using UI;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Game.BattleTable
{
public class TableCard : MonoBehaviour, IPointerClickHandler, IEventSystemHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerEnterHandler, IPointerExitHandler
{
	public SimpleAnim onSummon;

	public SimpleAnim onDisappear;

	public SimpleAnim onShowAnim;

	public SimpleAnim onFlipToFace;

	public SimpleAnim onFlipToBack;

	public SimpleAnim onNotify;

	/// <summary>
	/// Starts true; setFaceup updates it at once, even while a flip is still animating.
	/// </summary>
	private bool _isFaceup = true;

	[SerializeField]
	private GameObject cardBack;

	[SerializeField]
	private GameObject cardFront;

	[SerializeField]
	private ServantCardFace _servantCardFace;

	[SerializeField]
	private SpellCardFace _spellCardFace;

	[SerializeField]
	private ItemCardFace _itemCardFace;

	[SerializeField]
	private GameObject _cardRoot;

	/// <summary>
	/// Animator state names played directly when setFaceup skips the transition.
	/// </summary>
	[SerializeField]
	private string _faceFrontStateName;

	[SerializeField]
	private string _faceBackStateName;

	[SerializeField]
	private float _width;

	[SerializeField]
	private float _height;

	[SerializeField]
	private GameObject _preheatEffectFaceObj;

	[SerializeField]
	private GameObject _preheatEffectBackObj;

	[SerializeField]
	private Animator _animator;

	[SerializeField]
	private PositionLerp _positionLerp;

	public Animator animator => _animator;

	public PositionLerp positionLerp => _positionLerp;

	public float width => _width;

	public float height => _height;

	public bool isFaceup => _isFaceup;

	public event Action<TableCard, PointerEventData> onClick;

	public event Action<TableCard, PointerEventData> onBeginDrag;

	public event Action<TableCard, PointerEventData> onDrag;

	public event Action<TableCard, PointerEventData> onEndDrag;

	public event Action<TableCard, PointerEventData> onPointerEnter;

	public event Action<TableCard, PointerEventData> onPointerExit;

	public void setVisible(bool visible)
	{
		_cardRoot.SetActive(visible);
	}

	public void animateFaceup(bool faceup)
	{
		setFaceup(faceup, immediate: false);
	}

	public void setFaceup(bool faceup, bool immediate = true)
	{
		// The bool drives the animated flip; with immediate, Play jumps straight to the target
		// state from normalized time 0 on the first layer holding that name.
		_animator.SetBool("isFaceUp", faceup);
		if (immediate)
		{
			_animator.Play(faceup ? _faceFrontStateName : _faceBackStateName, -1, 0f);
		}
		_isFaceup = faceup;
	}

	public void setType(string type)
	{
		// Master shares the servant face and Skill the spell face; an unknown type hides all three
		// faces.
		_servantCardFace.setVisible(type == "Servant" || type == "Master");
		_spellCardFace.setVisible(type == "Spell" || type == "Skill");
		_itemCardFace.setVisible(type == "Item");
	}

	public void setIgnoreRaycast(bool value)
	{
		int defaultLayer = 0;
		int ignoreRaycastLayer = LayerMask.NameToLayer("Ignore Raycast");
		int uiLayer = LayerMask.NameToLayer("UI");
		int ignoreRaycastUILayer = LayerMask.NameToLayer("IgnoreRaycastUI");
		bool isUI = gameObject.layer == uiLayer || gameObject.layer == ignoreRaycastUILayer;
		// Example: on the UI layer, true moves it to IgnoreRaycastUI and false back to UI; any
		// other starting layer maps to Ignore Raycast or Default, so a custom layer is not
		// restored.
		int layer = value ? (isUI ? ignoreRaycastUILayer : ignoreRaycastLayer) : (isUI ? uiLayer : defaultLayer);
		gameObject.layer = layer;
		// Colliders in children, inactive ones included, get the same layer so none of them still
		// catches raycasts.
		Collider[] colliders = GetComponentsInChildren<Collider>(includeInactive: true);
		foreach (Collider collider in colliders)
		{
			collider.gameObject.layer = layer;
		}
	}

	public PropNumber getAttackPropNum(string cardType)
	{
		// Spell and Skill have no attack or life number and any other type gives null, so callers
		// must check.
		return cardType switch
		{
			"Servant" => _servantCardFace.attackPropNumber, 
			"Item" => _itemCardFace.attackPropNumber, 
			"Master" => _servantCardFace.attackPropNumber, 
			_ => null, 
		};
	}

	public PropNumber getLifePropNum(string cardType)
	{
		return cardType switch
		{
			"Servant" => _servantCardFace.lifePropNumber, 
			"Item" => _itemCardFace.lifePropNumber, 
			"Master" => _servantCardFace.lifePropNumber, 
			_ => null, 
		};
	}

	public PropNumber getCostPropNum(string cardType)
	{
		return cardType switch
		{
			"Servant" => _servantCardFace.costPropNumber, 
			"Item" => _itemCardFace.costPropNumber, 
			"Spell" => _spellCardFace.costPropNumber, 
			"Master" => _servantCardFace.costPropNumber, 
			"Skill" => _spellCardFace.costPropNumber, 
			_ => null, 
		};
	}

	public void setPreheat(bool preheat)
	{
		_preheatEffectFaceObj.SetActive(preheat);
		_preheatEffectBackObj.SetActive(preheat);
	}

	public void setTag(string name)
	{
		// Only the servant face receives tags; setSubname likewise writes the servant face alone.
		_servantCardFace.setTag(name);
	}

	public void setName(string name)
	{
		_servantCardFace.nameText.text = name;
		_spellCardFace.nameText.text = name;
		_itemCardFace.nameText.text = name;
	}

	public void setSubname(string name)
	{
		_servantCardFace.subNameText.text = name;
	}

	public void setDesc(string desc)
	{
		_servantCardFace.descText.text = desc;
		_spellCardFace.descText.text = desc;
		_itemCardFace.descText.text = desc;
	}

	public void setCostVisible(bool value)
	{
		// Hiding cost toggles the whole number object on all three faces.
		_servantCardFace.costPropNumber.gameObject.SetActive(value);
		_spellCardFace.costPropNumber.gameObject.SetActive(value);
		_itemCardFace.costPropNumber.gameObject.SetActive(value);
	}

	public void setCost(int value)
	{
		// Concatenating with an empty string formats the int with its default ToString.
		_servantCardFace.costPropNumber.text.text = value + string.Empty;
		_spellCardFace.costPropNumber.text.text = value + string.Empty;
		_itemCardFace.costPropNumber.text.text = value + string.Empty;
	}

	public void setAttack(int value)
	{
		// Attack shows negative values as 0; setLife writes the value as given.
		value = Math.Max(0, value);
		_servantCardFace.attackPropNumber.text.text = value + string.Empty;
		_itemCardFace.attackPropNumber.text.text = value + string.Empty;
	}

	public void setLife(int value)
	{
		_servantCardFace.lifePropNumber.text.text = value + string.Empty;
		_itemCardFace.lifePropNumber.text.text = value + string.Empty;
	}

	public void setCostColor(PropertyNumberColor color)
	{
		_servantCardFace.costPropNumber.setTextColor(color);
		_spellCardFace.costPropNumber.setTextColor(color);
		_itemCardFace.costPropNumber.setTextColor(color);
	}

	public void setAttackColor(PropertyNumberColor color)
	{
		_servantCardFace.attackPropNumber.setTextColor(color);
		_itemCardFace.attackPropNumber.setTextColor(color);
	}

	public void setLifeColor(PropertyNumberColor color)
	{
		_servantCardFace.lifePropNumber.setTextColor(color);
		_itemCardFace.lifePropNumber.setTextColor(color);
	}

	public void setImageSprite(Sprite sprite)
	{
		_servantCardFace.setImage(sprite);
		_spellCardFace.setImage(sprite);
		_itemCardFace.setImage(sprite);
	}

	public void setHighlightColor(CardHighlightColor color)
	{
		// The enum's integer value is passed to the Animator, so enum values must match the
		// controller's HighlightColor conditions.
		_animator.SetInteger("HighlightColor", (int)color);
	}

	public void setUsable(bool usable)
	{
		_animator.SetBool("isCanUse", usable);
	}

	public void destroy()
	{
		// Destroys the whole GameObject with its children; Unity defers the destruction until
		// after the current update.
		UnityEngine.Object.Destroy(base.gameObject);
	}

	void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
	{
		// Each handler just forwards to its event with this card as sender; no handler filters by
		// state or button.
		this.onClick?.Invoke(this, eventData);
	}

	void IBeginDragHandler.OnBeginDrag(PointerEventData eventData)
	{
		this.onBeginDrag?.Invoke(this, eventData);
	}

	void IDragHandler.OnDrag(PointerEventData eventData)
	{
		this.onDrag?.Invoke(this, eventData);
	}

	void IEndDragHandler.OnEndDrag(PointerEventData eventData)
	{
		this.onEndDrag?.Invoke(this, eventData);
	}

	void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
	{
		this.onPointerEnter?.Invoke(this, eventData);
	}

	void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
	{
		this.onPointerExit?.Invoke(this, eventData);
	}
}
}
