/*
 * Binds a Unity Dropdown to a list of string values, showing the names in `_dropdownNames` and
 * reporting the matching entry of `_dropdownValues` at the same index. Setting a value rebuilds
 * the options; a value not found in the list is shown as an extra first option held in
 * `_tempValue`, which shifts every other index by one. A user pick is turned back into a value
 * through that offset and raised through `onValueChanged`.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{

public class InputDropdown : MonoBehaviour
{
    [SerializeField]
    string _value;
    [SerializeField]
    string _tempValue;
    [SerializeField]
    Dropdown _dropdown;
    [SerializeField]
    string[] _dropdownNames;
    [SerializeField]
    string[] _dropdownValues;

    bool _interactable = true;
    
    public event Action<string> onValueChanged;

    public string value {
        get => _value;
        set {
            setValueWithoutNotify( value );
            onValueChanged?.Invoke( value );
        }
    }

    public bool interactable {
        get=>_interactable;
        set {
            _interactable = value;
            _dropdown.interactable = value;
        }
    }

    public void setValueWithoutNotify( string value ) {
        _value = value;
        updateDropdownOptions();
    }

    public void setDropdownValues( string[] names, string[] values ) {
        _dropdownNames = names;
        _dropdownValues = values;
        updateDropdownOptions();
    }

    public void hide() {
        _dropdown.Hide();
    }
    
    void Awake() {
        _dropdown.onValueChanged.AddListener( onDropdownValueChangedCallback );
    }

    /// <summary>
    /// With values ["a","b"] and current value "x", the options are ["x", then the names]; picking
    /// index 2 gives 1, so the value becomes "b".
    /// </summary>
    void onDropdownValueChangedCallback( int index ) {
        if( !string.IsNullOrEmpty( _tempValue ) ) {
            index--;
        }
            
        // A negative index here can only come from picking the extra first option, which stands
        // for `_tempValue`.
        value = index < 0 ? _tempValue : _dropdownValues[ index ];
    }

    void updateDropdownOptions() {
        _dropdown.ClearOptions();

        var options = new List<string>();

        // Looked up by exact string match; -1 means the value is not in `_dropdownValues`.
        var index = getValueDropdownIndex( value );
        if( index < 0 && !string.IsNullOrEmpty( value ) ) {
            _tempValue = value;
            options.Add( _tempValue );
            // Moves the selection from -1 to 0, the extra option just added.
            index++;
        }
        else {
            // Cleared so that later user picks are read without the one-place shift.
            _tempValue = null;
        }
            
        options.AddRange( _dropdownNames );

        _dropdown.AddOptions( options );
        _dropdown.SetValueWithoutNotify( index );

        hide();
    }

    int getValueDropdownIndex( string value ) {
        for( var i = 0; i < _dropdownValues.Length; i++ ) {
            if( _dropdownValues[ i ] == value ) {
                return i;
            }
        }

        return -1;
    }
    
}

}
