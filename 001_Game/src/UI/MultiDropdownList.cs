using UnityEngine;
using UnityEngine.UI;

namespace UI
{
	/// <summary>
	/// Sits on the list template of a MultiInputDropdown's dropdown. The shown copy of the list
	/// reports itself to its dropdown when it opens and closes, and lets the dropdown tick its
	/// options. isTemplate is not serialized, so only the template itself has it set; the copies
	/// made from it do not.
	/// </summary>
	public class MultiDropdownList : MonoBehaviour
	{
		[SerializeField]
		MultiInputDropdown _owner = null;

		public bool isTemplate { get; set; }

		/// <summary>
		/// Ticks or unticks option index without raising the toggle's event.
		/// </summary>
		public void setOptionSelected(int index, bool selected)
		{
			var toggles = GetComponentsInChildren<Toggle>();
			if (index < 0 || index >= toggles.Length)
			{
				return;
			}
			toggles[index].SetIsOnWithoutNotify(selected);
		}

		void OnEnable()
		{
			if (isTemplate || !_owner)
			{
				return;
			}
			_owner.onShowDropdownList(this);
		}

		void OnDisable()
		{
			if (isTemplate || !_owner)
			{
				return;
			}
			_owner.onHideDropdownList(this);
		}
	}
}
