/*
 * World-space button whose click invokes the public onClick delegate, with an optional TextMeshPro
 * label.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Game.BattleTable
{
public class MeshButton : MonoBehaviour, IPointerClickHandler
{
	public Action onClick;

	[SerializeField]
	private TextMeshPro _text;

	public string text
	{
		get
		{
			// With no label assigned, get yields an empty string and set is ignored.
			return _text?.text ?? string.Empty;
		}
		set
		{
			if ((bool)_text)
			{
				_text.text = value;
			}
		}
	}

	void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
	{
		this.onClick?.Invoke();
	}
}
}
