/*
 * Serializable hooks around a named animation. invokeBeforeAnim fires beforeAnim and then, when
 * SetColor is enabled, sets its target to its color. invokeAfterAnim fires afterAnim.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UI
{
	[Serializable]
	public class SimpleAnim
	{
		[SerializeField] private UnityEvent beforeAnim;
		[SerializeField] private SetColor setColor;
		public string animName;
		[SerializeField] private UnityEvent afterAnim;

		public void invokeBeforeAnim()
		{
			beforeAnim.Invoke();
			if (this.setColor.enable)
			{
				this.setColor.target.color = this.setColor.color;
			}
		}

		public void invokeAfterAnim()
		{
			afterAnim.Invoke();
		}
	}

	[Serializable]
	public class SetColor
	{
		public bool enable;
		public Graphic target;
		/// <summary>
		/// Defaults to white unless changed in the inspector.
		/// </summary>
		public Color color=Color.white;
	}
}
