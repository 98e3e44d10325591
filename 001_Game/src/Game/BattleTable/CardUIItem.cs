/*
 * Wraps a TableCard as a list item and re-raises its click, enter and exit events with this item
 * as the sender. Events arrive both from the child card, through handlers hooked up in Awake, and
 * from pointer hits on this object itself, and both routes invoke the same three events.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Game.BattleTable
{
public class CardUIItem : MonoBehaviour, IPointerEnterHandler, IEventSystemHandler, IPointerExitHandler, IPointerClickHandler
{
	[SerializeField]
	private TableCard _card;

	public TableCard card => _card;

	public event Action<CardUIItem, PointerEventData> onClick;

	public event Action<CardUIItem, PointerEventData> onPointerEnter;

	public event Action<CardUIItem, PointerEventData> onPointerExit;

	public void destroy()
	{
		UnityEngine.Object.Destroy(base.gameObject);
	}

	protected virtual void Awake()
	{
		// The card's own TableCard sender is dropped; listeners get this CardUIItem instead.
		_card.onClick += onPointerClickCallback;
		_card.onPointerEnter += onPointerEnterCallback;
		_card.onPointerExit += onPointerExitCallback;
	}

	private void onPointerClickCallback(TableCard card, PointerEventData eventData)
	{
		this.onClick?.Invoke(this, eventData);
	}

	private void onPointerEnterCallback(TableCard card, PointerEventData eventData)
	{
		this.onPointerEnter?.Invoke(this, eventData);
	}

	private void onPointerExitCallback(TableCard card, PointerEventData eventData)
	{
		this.onPointerExit?.Invoke(this, eventData);
	}

	/// <summary>
	/// Direct hits on this object's own raycast target raise the same events as the card relay.
	/// </summary>
	void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
	{
		this.onClick?.Invoke(this, eventData);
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
