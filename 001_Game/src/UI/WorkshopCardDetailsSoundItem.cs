/*
 * A sound entry in the workshop card details that shows a label and raises onButtonClick with
 * itself when its button is pressed.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
	public class WorkshopCardDetailsSoundItem : MonoBehaviour
	{
		public event Action<WorkshopCardDetailsSoundItem> onButtonClick;
		[SerializeField] private Button button;
		[SerializeField] private TextMeshProUGUI text;

		public void setText(string str)
		{
			text.text = str;
		}
		private void Awake()
		{
			button.onClick.AddListener(() =>
			{
				onButtonClick?.Invoke(this);
			});
		}
	}
}
