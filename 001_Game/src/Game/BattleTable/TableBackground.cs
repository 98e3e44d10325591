/*
 * Relays pointer-down and pointer-up on the table background as C# events carrying the raw
 * PointerEventData; it handles no clicks or drags.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Game.BattleTable
{
public class TableBackground : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	public event Action<PointerEventData> onPointerDown;

	public event Action<PointerEventData> onPointerUp;

	void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
	{
		this.onPointerDown?.Invoke(eventData);
	}

	void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
	{
		this.onPointerUp?.Invoke(eventData);
	}
}
}
