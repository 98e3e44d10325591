/*
 * Filter and sort bar for a card pool view. Setters fill each dropdown's options or push selected
 * values in from outside, while Awake hooks each widget's own event to a private callback that
 * re-raises it as one of this panel's events. Multi-select dropdowns report a bool array, the sort
 * dropdown the chosen index, and the search field its text once editing ends.
 */
using BJSYGameCore.UI;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class CardPoolViewPanel : MonoBehaviour
    {
        [SerializeField] private MultiSelectDropdown _cardPoolDropdown;
        [SerializeField] private Dropdown _sortDropdown;

        [SerializeField] private MultiSelectDropdown _characterFilterDropdown;
        [SerializeField] private MultiSelectDropdown _costFilterDropdown;
        [SerializeField] private MultiSelectDropdown _typeFilterDropdown;
        [SerializeField] private InputField _searchInputField;

        /// <summary>
        /// Each event is raised with a null check, so having no subscribers is allowed.
        /// </summary>
        public event Action<bool[]> onCardPoolsValueChanged;
        public event Action<int> onSortTypeValueChanged;
        public event Action<bool[]> onCharacterFilterValueChanged;
        public event Action<bool[]> onCostFilterValueChanged;
        public event Action<bool[]> onTypeFilterValueChanged;
        public event Action<string> onSearchInputFieldValueChanged;

        public void enableCardPoolFilter(bool value) {
            _cardPoolDropdown.gameObject.SetActive(value);
        }
        /// <summary>
        /// Options are replaced rather than appended: the list is cleared first, then the array is
        /// copied into a new List, which throws if options is null.
        /// </summary>
        public void setCardPoolOptions(string[] options) {
            _cardPoolDropdown.ClearOptions();
            _cardPoolDropdown.AddOptions(new List<String>(options));
        }
        public void setCardPoolValues(bool[] value) {
            _cardPoolDropdown.SetValueWithoutNotify(value);
        }
        /// <summary>
        /// The option order set here defines the int passed by onSortTypeValueChanged and accepted
        /// by setSortType, with index 0 being the first entry.
        /// </summary>
        public void setSortTypes(string[] sortTypes) {
            _sortDropdown.ClearOptions();
            _sortDropdown.AddOptions(new List<String>(sortTypes));
        }
        /// <summary>
        /// SetValueWithoutNotify updates the sort dropdown without firing its onValueChanged, so
        /// setting the value from code doesn't raise onSortTypeValueChanged.
        /// </summary>
        public void setSortType(int index) {
            _sortDropdown.SetValueWithoutNotify(index);
        }
        public void setCharacterFilters(string[] characterFilters)
        {
            _characterFilterDropdown.ClearOptions();
            _characterFilterDropdown.AddOptions(new List<String>(characterFilters));
        }
        public void setCharacterFilter(bool[] value) {
            _characterFilterDropdown.SetValueWithoutNotify(value);
        }
        public void setCostFilters(string[] costFilters)
        { 
            _costFilterDropdown.ClearOptions();
            _costFilterDropdown.AddOptions(new List<String>(costFilters));
        }
        public void setCostFilter(bool[] value) {
            _costFilterDropdown.SetValueWithoutNotify(value);
        }
        public void setTypeFilters(string[] typeFilters) { 
            _typeFilterDropdown.ClearOptions();
            _typeFilterDropdown.AddOptions(new List<String>(typeFilters));
        }
        public void setTypeFilter(bool[] value){
            _typeFilterDropdown.SetValueWithoutNotify(value);
        }
        /// <summary>
        /// Sets the search text without firing the field's change events, so
        /// onSearchInputFieldValueChanged isn't raised by this call.
        /// </summary>
        public void setSearchInputField(string value) {
            _searchInputField.SetTextWithoutNotify(value);
        }

        protected void Awake()
        {
            _cardPoolDropdown.onValueChanged.AddListener(onCardPoolsValueChangedCallback);
            _characterFilterDropdown.onValueChanged.AddListener(onCharacterFilterValueChangedCallback);
            _costFilterDropdown.onValueChanged.AddListener(onCostFilterValueChangedCallback);
            _typeFilterDropdown.onValueChanged.AddListener(onTypeFilterValueChangedCallback);
            _sortDropdown.onValueChanged.AddListener(onSortTypeValueChangedCallback);
            // The search event follows onEndEdit, so it fires when the user finishes editing
            // rather than on every keystroke.
            _searchInputField.onEndEdit.AddListener(onSearchInputFieldEndEditCallback);
        }

        private void onCardPoolsValueChangedCallback(bool[] value)
        {
            onCardPoolsValueChanged?.Invoke(value);
        }
        private void onSortTypeValueChangedCallback(int value)
        {
            onSortTypeValueChanged?.Invoke(value);
        }
        private void onCharacterFilterValueChangedCallback(bool[] value)
        {
            onCharacterFilterValueChanged?.Invoke(value);
        }
        private void onCostFilterValueChangedCallback(bool[] value)
        {
            onCostFilterValueChanged?.Invoke(value);
        }
        private void onTypeFilterValueChangedCallback(bool[] value)
        {
            onTypeFilterValueChanged?.Invoke(value);
        }
        private void onSearchInputFieldEndEditCallback(string value)
        {
            onSearchInputFieldValueChanged?.Invoke(value);
        }
    }
}
