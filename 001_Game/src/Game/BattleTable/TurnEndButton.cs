/*
 * Clock-style end-turn button that swaps its sprite when highlighted and rotates two hands. It
 * tracks hover and interactability separately and raises click, enter and exit only while
 * interactable.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Game.BattleTable
{
public class TurnEndButton : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
	private bool _isHovered;

	/// <summary>
	/// Starts false, so clicks are ignored until setInteractable(true).
	/// </summary>
	private bool _interactable;

	[SerializeField]
	private MeshRenderer _clockRenderer;

	[SerializeField]
	private Sprite _normalSprite;

	[SerializeField]
	private Sprite _highlightSprite;

	[SerializeField]
	private Transform _shortHandTrans;

	[SerializeField]
	private Transform _longHandTrans;

	public event Action<TurnEndButton> onClick;

	public event Action<TurnEndButton> onPointerEnter;

	public event Action<TurnEndButton> onPointerExit;

	public void setHighlighted(bool highlighted)
	{
		MeshRendererHelper.setSprite(_clockRenderer, highlighted ? _highlightSprite : _normalSprite, null);
	}

	public void setLongHandAngle(float angle)
	{
		// Rotates about local Y, negated: 90 gives Euler (0, -90, 0).
		_longHandTrans.localEulerAngles = Vector3.down * angle;
	}

	public void setShortHandAngle(float angle)
	{
		_shortHandTrans.localEulerAngles = Vector3.down * angle;
	}

	public void setInteractable(bool interactable)
	{
		// While hovered, toggling interactability raises exit or enter, so hover effects end or
		// begin without the pointer moving.
		if (_isHovered && _interactable != interactable)
		{
			if (!interactable)
			{
				this.onPointerExit?.Invoke(this);
			}
			else
			{
				this.onPointerEnter?.Invoke(this);
			}
		}
		_interactable = interactable;
	}

	void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
	{
		if (_interactable)
		{
			this.onClick?.Invoke(this);
		}
	}

	void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
	{
		// Hover is recorded even when not interactable, so enabling later can raise enter.
		_isHovered = true;
		if (_interactable)
		{
			this.onPointerEnter?.Invoke(this);
		}
	}

	void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
	{
		_isHovered = false;
		if (_interactable)
		{
			this.onPointerExit?.Invoke(this);
		}
	}
}
}
