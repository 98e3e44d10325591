/*
 * Keeps a list of selected string values and mirrors it into a multi-select dropdown whose options
 * are the temporary values followed by the named preset values. Values outside the presets become
 * temporary options, so any value can be shown and toggled. Toggle changes from the dropdown map
 * back to strings and go through Set, which stores them, rebuilds the options and raises
 * onValueChanged. The show and hide callbacks track the open list so its toggles can be refreshed.
 * Update rebuilds the options every frame while the dropdown is inactive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UI
{
	public class MultiInputDropdown : MonoBehaviour
	{
		/// <summary>
		/// Assigned by onShowDropdownList and cleared by onHideDropdownList, so it is non-null only
		/// while the list is open.
		/// </summary>
		MultiDropdownList _dropdownList = null;
		[SerializeField]
		bool _showingDropdownList = false;

		public event Action<string[]> onValueChanged;

		[SerializeField]
		List<string> _values = new List<string>();
		[SerializeField]
		List<string> _tempValues = new List<string>();
		[SerializeField]
		BJSYGameCore.UI.MultiSelectDropdown _dropdown = null;
		[SerializeField]
		List<string> _dropdownNames = new List<string>();
		[SerializeField]
		List<string> _dropdownValues = new List<string>();
		public string[] values { get => _values.ToArray(); set => Set(value); }
		bool _interactable = true;
		public bool interactable
		{
			get => _interactable;
			set
			{
				_interactable = value;
				_dropdown.interactable = value;
			}
		}

		public void setValuesWithoutNotify(string[] values)
		{
			Set(values, false);
		}

		public void setDropdownValues(string[] names, string[] values)
		{
			_dropdownNames.Clear();
			_dropdownNames.AddRange(names);
			_dropdownValues.Clear();
			_dropdownValues.AddRange(values);
			refreshOptions();
		}

		public void updateOptionToggles()
		{
			if (!_showingDropdownList || !_dropdownList)
			{
				return;
			}
			// Index i follows the option order built in refreshOptions: temporary values first,
			// then preset values.
			var allValues = _tempValues.Concat(_dropdownValues).ToArray();
			for (int i = 0; i < allValues.Length; i++)
			{
				_dropdownList.setOptionSelected(i, _values.Contains(allValues[i]));
			}
		}

		public void refreshShowingDropdown()
		{
			if (!_showingDropdownList)
			{
				return;
			}
			// Turning the object off and on, then showing with fade speed zero, redraws the open
			// list with the new options at once; the old fade speed is restored afterwards.
			gameObject.SetActive(false);
			gameObject.SetActive(true);
			var alphaFadeSpeed = _dropdown.alphaFadeSpeed;
			_dropdown.alphaFadeSpeed = 0;
			_dropdown.Show(true);
			_dropdown.alphaFadeSpeed = alphaFadeSpeed;
		}

		public void onShowDropdownList(MultiDropdownList dropdownList)
		{
			_dropdownList = dropdownList;
			_showingDropdownList = true;
			// Drops temporary options that are no longer selected, so a deselected value
			// disappears the next time the list opens.
			_tempValues.RemoveAll(v => !_values.Contains(v));
			refreshOptions();
		}

		public void onHideDropdownList(MultiDropdownList dropdownList)
		{
			_dropdownList = null;
			_showingDropdownList = false;
		}

		void Awake()
		{
			_dropdown.template.GetComponent<MultiDropdownList>().isTemplate = true;
			_dropdown.onValueChanged.AddListener(onDropdownValueChangedCallback);
		}

		// Update is called once per frame
		void Update()
		{
			if (!_dropdown.IsActive())
			{
				refreshOptions();
			}
		}

		void onDropdownValueChangedCallback(bool[] values)
		{
			List<string> newValues = new List<string>();
			for (int i = 0; i < values.Length; i++)
			{
				if (values[i])
				{
					// With tempValues ["x"] and presets ["a","b"], toggles [false,true,true] give
					// ["a","b"].
					var selectedValue = i < _tempValues.Count ? _tempValues[i] : _dropdownValues[i - _tempValues.Count];
					newValues.Add(selectedValue);
				}
			}
			Set(newValues.ToArray(), true);
		}

		void Set(string[] values, bool sendCallback = true)
		{
			this._values.Clear();
			// Null and empty entries are kept out of the stored values, but listeners still
			// receive the array as passed.
			this._values.AddRange(values.Where(v => !string.IsNullOrEmpty(v)));
			refreshOptions();
			if (sendCallback)
			{
				onValueChanged?.Invoke(values);
			}
		}
		bool refreshOptions()
		{
			var update = false;
			foreach (var v in _values)
			{
				// A selected value found in neither list becomes a temporary option, so it stays
				// visible and can be toggled.
				if (!_dropdownValues.Contains(v) && !_tempValues.Contains(v))
				{
					_tempValues.Add(v);
					update = true;
				}
			}
			_dropdown.ClearOptions();
			_dropdown.AddOptions(_tempValues.Concat(_dropdownNames).ToList());
			updateDropdownValues();
			if (update)
			{
				refreshShowingDropdown();
			}
			return update;
		}
		void updateDropdownValues()
		{
			// With values ["x","b"], tempValues ["x"] and presets ["a","b"], the toggles are
			// [true,false,true].
			var dropdownValues = _tempValues.Concat(_dropdownValues).Select(v => _values.Contains(v)).ToArray();
			_dropdown.SetValueWithoutNotify(dropdownValues);
		}
	}
}
