/*
 * Edits one action-node value in Unity UI and picks a control from the value's node type: a text
 * or number box, a toggle, a fixed dropdown, a searchable dropdown, a multi-select dropdown, a
 * buff tree dropdown, card or card-pool items, an edit button, or nested fields for arrays, lists
 * and key/value pairs. setValueInfo stores the value description and calls updateUI, which
 * refreshes every control without firing its change events. User edits come in through listeners
 * registered in Awake. They are turned into the engine's typed values and reported through
 * onValueChanged. Scalar edits are only reported, while list and pair edits first change
 * _valueInfo.value in place. Nested fields for list items and pair halves get copies of this
 * field's option tables, and their button clicks are passed upward with an index path.
 */
using TouhouCardEngine;
using Game;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using BJSYGameCore.UI;

namespace UI
{
	public class ValueInputField : MonoBehaviour
	{
		/// <summary>
		/// Raised with the sender and the new value. Scalar edits do not write into
		/// _valueInfo.value, so the stored value changes only when setValueInfo is called again.
		/// </summary>
		public event Action<ValueInputField, object> onValueChanged;
		/// <summary>
		/// The int[] is a path from this field to the control whose button was clicked. An empty
		/// array means this field itself. For a list item the list prepends the item's position,
		/// and pair halves report {0} for the key and {1} for the value.
		/// </summary>
		public event Action<ValueInputField, int[], ValueInputFieldButton> onClickButton;
		
		/// <summary>
		/// Every update method and change handler branches on this. It reads through _valueInfo, so
		/// it reflects whatever setValueInfo last stored.
		/// </summary>
		private ActionNodeValueType valueType => _valueInfo.type.type;
		/// <summary>
		/// Checked by the list and pair mutation handlers so that a read-only field ignores add,
		/// remove and item edits. Child fields receive the same flag.
		/// </summary>
		private bool _isReadonly = false;
		
		#region Properties
		[SerializeField] private Dropdown _typeDropdown;
		[SerializeField] private Text _nameText;
		
		[Header("操作UI引用")]
		[SerializeField] private InputField _inputField;
		[SerializeField] private GameObject _toggleField;
		[SerializeField] private Toggle _toggle;
		[SerializeField] private Button _button;
		[SerializeField] private Text _buttonText;
		[SerializeField] private Dropdown _dropdown; //使用Dropdown的输入目前包括：
													 //enumValue，eventReference，eventTriggerTime，type，cardType
		
		[SerializeField] private CardViewDeckCardListItem _buildItem; //构筑牌库卡片
		[SerializeField] private Button _buildItemEditButton;
		
		[SerializeField] private InputDropdown _inputDropdown; //可输入的Dropdown
		[SerializeField] private MultiInputDropdown _multiInputDropdown; //可输入多个的Dropdown
		
		[SerializeField] private GameObject _buffItemObj; //BUFF输入框
		[SerializeField] private RecursiveDropdown _buffDropdown; //BUFF是个树结构类型 需要用此Dropdown
		[SerializeField] private Button _buffItemEditButton;
		[SerializeField] private CardViewDeckCardListItem _cardPoolItem; //卡池展示框
		
		[Header("列表")]
		[SerializeField] private RectTransform _listRoot;
		[SerializeField] private ElementList _childrenElementList;
		[SerializeField] private Button _addItemButton;

		[Header("映射")]
		[SerializeField] private RectTransform _pairRoot;
		/// <summary>
		/// Created lazily in updatePair from the list template. They are reused on later refreshes,
		/// so their handlers are subscribed only once.
		/// </summary>
		public ValueInputField keyField;
		public ValueInputField valueField;
		
		[Header("下拉列表值")]
		[SerializeField] private string _backText;
		
		/// <summary>
		/// Label for the extra "BUILTIN_ANY" option that is prepended only in pileNameRange mode.
		/// </summary>
		[SerializeField] private string _anyPileName;
		/// <summary>
		/// Each names/values pair in this region is parallel: the option shown at position i in a
		/// dropdown stands for the value at position i of its values array.
		/// </summary>
		[SerializeField] private string[] _pileNames;
		[SerializeField] private string[] _pileValues;   //PileName

		[SerializeField] private string[] _effectTagNames;
		[SerializeField] private string[] _effectTagValues; //EffectTag
		
		[SerializeField] private string[] _keywordNames;
		[SerializeField] private string[] _keywordValues;   //KeywordName
		
		[SerializeField] private string[] _cardTagNames;
		[SerializeField] private string[] _cardTagValues;   //CardTagName
		
		[SerializeField] private string[] _eventNames;
		/// <summary>
		/// Indexed directly by the fixed dropdown's selected index when the value type is
		/// eventReference.
		/// </summary>
		[SerializeField] private EventReference[] _eventValues;
		[SerializeField] private string[] _eventTriggerTimeNames;
		[SerializeField] private EventTriggerTime[] _eventTriggerTimeValues;
		
		[SerializeField] private string[] _eventVarNameNames;
		[SerializeField] private EventVarName[] _eventVarNameValues;
		
		[SerializeField] private  CardPropertyNameItem[] _cardPropertyNameItems;
		
		/// <summary>
		/// A tree of buff references. The buff dropdown selects a node in it by a path of indexes.
		/// </summary>
		[SerializeField] private BuffReferenceRecursion[] _buffValues;
		
		/// <summary>
		/// Used as the type dropdown label when the matching _valueTypeNames entry has no name.
		/// </summary>
		[SerializeField] private string _defaultValueTypeName;
		[SerializeField] private ValueTypeNameMap[] _valueTypeNames;
		/// <summary>
		/// Overwritten by every setValueInfo call from the value's assign type. A null or empty
		/// array hides the type dropdown.
		/// </summary>
		[SerializeField] private NodeValueType[] _valueTypeValues; //当ActionNode输入从中选择某几种类型时 使用这个
		
		[SerializeField] private string[] _typeNames;
		[SerializeField] private string[] _typeValues;
				
		[SerializeField] private string[] _cardTypeNames;
		[SerializeField] private string[] _cardTypeValues;
		#endregion
		
		#region Fields
		/// <summary>
		/// The value being edited, with its node type, optional enum names and values, and assign
		/// type. Array and pair values are replaced or mutated here directly.
		/// </summary>
		[SerializeField] private ActionNodeValueInfo _valueInfo;
		[SerializeField] private bool _isListItem;

		#endregion
		
		/// <summary>
		/// Convenience overload with no label and not marked as a list item.
		/// </summary>
		public void setValueInfo(ActionNodeValueInfo info)
		{
			setValueInfo(null, info, false);
		}

		/// <summary>
		/// Hides the label for a null or empty name. It then replaces the value description,
		/// recomputes the selectable types from the assign type, and rebuilds the whole UI.
		/// </summary>
		public void setValueInfo(string name, ActionNodeValueInfo info, bool isListItem = false)
		{
			if (string.IsNullOrEmpty(name))
			{
				_nameText.gameObject.SetActive(false);
			}
			else
			{
				_nameText.gameObject.SetActive(true);
				_nameText.text = name;
			}
			_valueInfo = info;
			_valueTypeValues = NodeValueTypeHelper.getAssignableValueTypes(info.assignType);
			_isListItem = isListItem;
			updateUI();
		}

		public void setButtonText(string text)
		{
			_buttonText.text = text;
		}

		/// <summary>
		/// Only updates the card item when the value is a single cardReference. Array values show
		/// their cards in child list items, so the call is ignored for them.
		/// </summary>
		public void setCard(string name,Sprite image) {
			var type = _valueInfo.type;
			if (type.type == ActionNodeValueType.cardReference && !type.isArray()) {
				_buildItem.updateView(name,image);
			}
		}
		
		/// <summary>
		/// Same guard as setCard, for a single cardPoolReference value.
		/// </summary>
		public void setCardPool(string name,Sprite image) {
			var type = _valueInfo.type;
			if (type.type == ActionNodeValueType.cardPoolReference && !type.isArray()) {
				_cardPoolItem.updateView(name,image);
			}
		}

		/// <summary>
		/// Gives access to a child list item by position, in the same order used for the index
		/// paths in onClickButton.
		/// </summary>
		public ValueInputFieldListItem getItemAt(int index)
		{
			return _childrenElementList.getElement<ValueInputFieldListItem>(index);
		}
		
		/// <summary>
		/// The local checkAssign keeps the current table whenever the matching props entry is null,
		/// so a partial props object overrides only the tables it carries. _valueTypeValues is
		/// absent here because setValueInfo derives it from the assign type.
		/// </summary>
		public void initProperties(ValueInputFieldProperties props)
		{
			void checkAssign<T>(ref T variable, T value)
			{
				if (value != null)
					variable = value;
			}

			checkAssign(ref _backText, props.backText);
			
			checkAssign(ref _eventNames, props.eventNames);
			checkAssign(ref _eventValues, props.eventValues);
			checkAssign(ref _eventTriggerTimeNames, props.eventTriggerTimeNames);
			checkAssign(ref _eventTriggerTimeValues, props.eventTriggerTimeValues);
			checkAssign(ref _pileNames, props.pileNames);
			checkAssign(ref _pileValues, props.pileValues);
			checkAssign(ref _anyPileName, props.anyPileName);
			checkAssign(ref _effectTagNames, props.effectTagNames);
			checkAssign(ref _effectTagValues, props.effectTagValues);
			checkAssign(ref _eventVarNameNames, props.eventVarNameNames);
			checkAssign(ref _eventVarNameValues, props.eventVarNameValues);

			checkAssign(ref _keywordNames, props.keywordNames);
			checkAssign(ref _keywordValues, props.keywordValues);
			
			checkAssign(ref _cardTagNames, props.cardTagNames);
			checkAssign(ref _cardTagValues, props.cardTagValues);
			
			checkAssign(ref _buffValues, props.buffValues);
			
			checkAssign(ref _cardPropertyNameItems, props.cardProperties);
			
			checkAssign(ref _defaultValueTypeName, props.defaultValueTypeName);
			checkAssign(ref _valueTypeNames, props.valueTypeNames);
			
			checkAssign(ref _typeNames, props.graphTypeNames);
			checkAssign(ref _typeValues, props.graphTypeValues);
			
			checkAssign(ref _cardTypeNames, props.cardTypeNames);
			checkAssign(ref _cardTypeValues, props.cardTypeValues);

			// Pushes the tables to list items that already exist. Items created later get them in
			// updateArray through getFieldProperties.
			foreach (var element in _childrenElementList.getElements<ValueInputFieldListItem>())
			{
				element.valueField.initProperties(props);
			}
			
			// Rebuilds so that dropdown options reflect the new tables straight away.
			updateUI();
		}

		/// <summary>
		/// Packs the current option tables for child fields. The arrays are assigned by reference,
		/// so children share the same array instances as this field.
		/// </summary>
		public ValueInputFieldProperties getFieldProperties()
		{
			return new ValueInputFieldProperties
			{
				backText = _backText,
				eventNames = _eventNames,
				eventValues = _eventValues,
				eventTriggerTimeNames = _eventTriggerTimeNames,
				eventTriggerTimeValues = _eventTriggerTimeValues,
				anyPileName = _anyPileName,
				pileNames = _pileNames,
				pileValues = _pileValues,
				effectTagNames = _effectTagNames,
				effectTagValues = _effectTagValues,
				eventVarNameNames = _eventVarNameNames,
				eventVarNameValues = _eventVarNameValues,
				keywordNames = _keywordNames,
				keywordValues = _keywordValues,
				cardTagNames = _cardTagNames,
				cardTagValues = _cardTagValues,
				buffValues = _buffValues,
				cardProperties = _cardPropertyNameItems,
				defaultValueTypeName = _defaultValueTypeName,
				valueTypeNames = _valueTypeNames,
				graphTypeNames = _typeNames,
				graphTypeValues = _typeValues,
				cardTypeNames = _cardTypeNames,
				cardTypeValues = _cardTypeValues,
				
			};
		}

		/// <summary>
		/// Toggles interactable on every input control and stores the flag for the mutation
		/// handlers. List items are updated here, and pair fields receive the flag in updatePair.
		/// </summary>
		public void setReadonly(bool isReadonly)
		{
			_isReadonly = isReadonly;
			bool interactable = !isReadonly;
			_inputField.interactable = interactable;
			_toggle.interactable = interactable;
			_button.interactable = interactable;
			_dropdown.interactable = interactable;
			
			_buffDropdown.interactable = interactable;
			_buffItemEditButton.interactable = interactable;
			
			_buildItem.interactable = interactable;
			_buildItemEditButton.interactable = interactable;
			
			_cardPoolItem.interactable = interactable;
			
			_inputDropdown.interactable = interactable;
			_multiInputDropdown.interactable = interactable;
			
			_addItemButton.interactable = interactable;
			foreach (var listItem in _childrenElementList.getElements<ValueInputFieldListItem>())
			{
				listItem.setReadonly(isReadonly);
			}
		}

		/// <summary>
		/// Registers all control listeners once. The input field reports on onEndEdit, so a value
		/// is sent only when editing is committed and not on every keystroke.
		/// </summary>
		protected void Awake()
		{
			_typeDropdown.onValueChanged.AddListener(onTypeDropdownValueChangedCallback);
			_inputField.onEndEdit.AddListener(onEndEditInputField);
			_toggle.onValueChanged.AddListener(onToggleValueChanged);
			_dropdown.onValueChanged.AddListener(onDropdownValueChangedCallback);
			_buffDropdown.onValueChanged.AddListener(onBuffDropdownValueChangedCallback);
			_inputDropdown.onValueChanged += onInputDropdownValueChangedCallback;
			_multiInputDropdown.onValueChanged += onMultiInputDropdownValueChangedCallback;
			_addItemButton.onClick.AddListener(onClickAddItemButtonCallback);

			// Every plain button reports through callButtonCallback with its own
			// ValueInputFieldButton kind and an empty path.
			_button.onClick.AddListener(()=>callButtonCallback(ValueInputFieldButton.EditButton));
			_buildItem.onClick += (item, data) => callButtonCallback(ValueInputFieldButton.CardButton);
			_buildItemEditButton.onClick.AddListener(()=>callButtonCallback(ValueInputFieldButton.CardEditButton));
			_buffItemEditButton.onClick.AddListener(() => callButtonCallback(ValueInputFieldButton.BuffEditButton));
			_cardPoolItem.onClick += (item, data) => callButtonCallback(ValueInputFieldButton.CardPoolButton);
		}
		
		/// <summary>
		/// The index points into _valueTypeValues, the same order updateTypeDropdown used to build
		/// the options. A new default value is sent when the current value is null or its runtime
		/// type maps to a different node type. For example, an int value with text selected sends
		/// the text type's default. _valueInfo itself is not changed here.
		/// </summary>
		private void onTypeDropdownValueChangedCallback(int index)
		{
			if (_valueTypeValues != null)
			{
				var newType = _valueTypeValues[index];
				var oldValue = _valueInfo.value;
				bool shouldChangeValue = false;
				if (oldValue == null)
				{
					shouldChangeValue = true;
				}
				else
				{
					var oldValueType = NodeValueTypeHelper.getNodeValueType(oldValue.GetType());
					if (oldValueType != newType)
					{
						shouldChangeValue = true;
					}
				}

				if (shouldChangeValue)
				{
					//改变类型后，需要重置为类型的默认值
					callValueChangedCallback(NodeValueTypeHelper.getDefaultValue(newType));
				}
			}
		}

		/// <summary>
		/// Arrays cannot grow, so a new array one element longer is built. The old items are copied
		/// in, the element type's default goes in the last slot, and the new array replaces the
		/// value. For example, a length-2 array becomes length 3 with the default at index 2. IList
		/// values grow in place instead.
		/// </summary>
		private void onClickAddItemButtonCallback()
		{
			if (_isReadonly) return;
			
			var defaultValue = NodeValueTypeHelper.getDefaultValue(NodeValueTypeHelper.getElementType(_valueInfo.type));
			if (_valueInfo.value is Array valueArray)
			{
				var newValueArray = Array.CreateInstance(valueArray.GetType().GetElementType(), valueArray.Length + 1);
				valueArray.CopyTo(newValueArray, 0);
				newValueArray.SetValue(defaultValue, newValueArray.Length - 1);
				_valueInfo.value = newValueArray;
				
			}
			else if (_valueInfo.value is IList list)
			{
				list.Add(defaultValue);
			}
			
			// The whole collection is reported, then the list is rebuilt so that the new item gets
			// its own child field.
			callValueChangedCallback(_valueInfo.value);
			updateUI();
		}

		/// <summary>
		/// The index is the item's position in the element list, which matches its slot in the
		/// value. For arrays a shorter copy is built that skips that slot, so [a, b, c] with index
		/// 1 becomes [a, c]. Lists remove the slot in place.
		/// </summary>
		private void onClickItemRemoveButtonCallback(ValueInputFieldListItem item)
		{
			if (_isReadonly) return;
			
			int index = _childrenElementList.indexOf(item);
			if (_valueInfo.value is Array valueArray)
			{
				var elementType = valueArray.GetType().GetElementType();
				if (elementType == null)
					return;
				var newValueArray = Array.CreateInstance(elementType, valueArray.Length - 1);
				int newIndex = 0;
				for (int i = 0; i < valueArray.Length; i++)
				{
					if (i == index)
					{
						continue;
					}
					newValueArray.SetValue(valueArray.GetValue(i), newIndex);
					newIndex++;
				}
				_valueInfo.value = newValueArray;
			}
			else if (_valueInfo.value is IList list)
			{
				list.RemoveAt(index);
			}
			
			callValueChangedCallback(_valueInfo.value);
			updateUI();
		}

		/// <summary>
		/// Writes the child's new value into the matching slot in place, for arrays as well as
		/// lists, then reports the whole collection and rebuilds.
		/// </summary>
		private void onItemValueChangedCallback(ValueInputFieldListItem listItem, object value)
		{
			if (_isReadonly) return;
			
			int index = _childrenElementList.indexOf(listItem);
			var node = _valueInfo.value;
			if (node is Array array)
			{
				array.SetValue(value, index);
			}
			else if (node is IList list)
			{
				list[index] = value;
			}
			
			callValueChangedCallback(_valueInfo.value);
			
			updateUI();
		}

		/// <summary>
		/// Prepends this item's position to the path the item reported, so the outer listener can
		/// find the nested control.
		/// </summary>
		private void onClickItemButtonCallback(ValueInputFieldListItem listItem, int[] itemIndexes,
			ValueInputFieldButton type)
		{
			int index = _childrenElementList.indexOf(listItem);
			onClickButton?.Invoke(this, itemIndexes.Prepend(index).ToArray(), type);
		}

		private void callButtonCallback(ValueInputFieldButton type)
		{
			//空数据，可以表示当前Field调用的回调
			onClickButton?.Invoke(this, Array.Empty<int>(), type);
		}

		/// <summary>
		/// Integer and real text is parsed. On failure the box is reset to "0" without an event and
		/// nothing is reported, so the owner keeps its previous value. For example, "abc" in an
		/// integer field sends nothing. Text values are reported as typed, including an empty
		/// string.
		/// </summary>
		private void onEndEditInputField(string text)
		{
			if (valueType == ActionNodeValueType.integer)
			{
				if (int.TryParse(text, out int value))
				{
					callValueChangedCallback(value);
				}
				else
				{
					_inputField.SetTextWithoutNotify("0");
				}

			}  else if (valueType == ActionNodeValueType.real)
			{
				if (float.TryParse(text, out float value))
				{
					callValueChangedCallback(value);
				}
				else
				{
					_inputField.SetTextWithoutNotify("0");
				}
			} else if (valueType == ActionNodeValueType.text)
			{
				callValueChangedCallback(text);
			}
		}

		/// <summary>
		/// The toggle is only shown for boolean values, so this reports the bool as it is.
		/// </summary>
		private void onToggleValueChanged(bool value)
		{
			callValueChangedCallback(value);
		}
		
		/// <summary>
		/// Turns the selected index into a value through the values array for the current type. The
		/// option order must match the names that updateDropdown added. For enumValue the entry
		/// from optionalValues is sent, not the index.
		/// </summary>
		private void onDropdownValueChangedCallback(int index)
		{
			if (valueType == ActionNodeValueType.enumValue)
			{
				callValueChangedCallback(_valueInfo.optionalValues[index]);
			}
			else if (valueType == ActionNodeValueType.eventReference)
			{
				callValueChangedCallback(_eventValues[index]);
			}
			else if (valueType == ActionNodeValueType.eventTriggerTime)
			{
				callValueChangedCallback(_eventTriggerTimeValues[index]);
			}
			else if (valueType == ActionNodeValueType.type)
			{
				callValueChangedCallback(_typeValues[index]);
			}
			else if (valueType == ActionNodeValueType.cardType)
			{
				callValueChangedCallback(_cardTypeValues[index]);
			}
		}

		/// <summary>
		/// The dropdown reports a path through the buff tree, and getValueByIndexes turns it into
		/// the reference to send.
		/// </summary>
		private void onBuffDropdownValueChangedCallback(int[] value)
		{
			if (valueType == ActionNodeValueType.buffReference)
			{
				callValueChangedCallback(BuffReferenceRecursion.getValueByIndexes(_buffValues, value));
			}
		}

		/// <summary>
		/// Wraps the picked string in the typed name for the current value type by explicit
		/// conversion. Any other type gets the raw string.
		/// </summary>
		private void onInputDropdownValueChangedCallback(string value)
		{
			switch (valueType)
			{
				case ActionNodeValueType.pileName:
					callValueChangedCallback((PileName)value);
					break;
				case ActionNodeValueType.keyword:
					callValueChangedCallback((KeywordName)value);
					break;
				case ActionNodeValueType.cardTag:
					callValueChangedCallback((CardTagName)value);
					break;
				case ActionNodeValueType.cardPropertyNameSet:
					callValueChangedCallback((CardPropertySetterName)value);
					break;
				case ActionNodeValueType.cardPropertyNameGet:
					callValueChangedCallback((CardPropertyGetterName)value);
					break;
				case ActionNodeValueType.cardDefinePropertyNameGet:
					callValueChangedCallback((CardDefinePropertyGetterName)value);
					break;
				case ActionNodeValueType.cardDefinePropertyNameSet:
					callValueChangedCallback((CardDefinePropertySetterName)value);
					break;
				case ActionNodeValueType.effectTag:
					callValueChangedCallback((EffectTag)value);
					break;
				case ActionNodeValueType.eventVarName:
					callValueChangedCallback((EventVarName)value);
					break;
				default:
					callValueChangedCallback(value);
					break;
			}
		}
		
		/// <summary>
		/// Collection types send a rebuilt list only when the selection changed. pileNameRange also
		/// keeps the special "BUILTIN_ANY" option exclusive.
		/// </summary>
		private void onMultiInputDropdownValueChangedCallback(string[] values)
		{
			switch (valueType)
			{
				case ActionNodeValueType.pileNameCollection:
				{
					callMultiInputDropdownValueChangedCallback<PileNameCollection>(values);
					break;
				}
				case ActionNodeValueType.pileNameRange:
				{
					// Reuses the current range when there is one. Otherwise it is built from an
					// existing PileNameCollection, or started empty.
					var pileNameRange = _valueInfo.value as PileNameRange;
					pileNameRange ??= _valueInfo.value is PileNameCollection collection ? new PileNameRange(collection) : new PileNameRange();
					
					//首先观察是否增加或减少了某项
					var addedValues = values.Where(v => !pileNameRange.Contains(v)).ToArray();
					var removedValues = pileNameRange.Where(v => !values.Contains(v)).ToArray();
					if (addedValues.Length + removedValues.Length > 0)
					{
						//将特殊选项“所有牌堆”视为任何选项的子集，有它没它都可以视为“所有牌堆”
						if (addedValues.Contains("BUILTIN_ANY"))
						{
							var willChanged = pileNameRange.Any(p=>p != "BUILTIN_ANY");
							pileNameRange.Clear();
							pileNameRange.Add("BUILTIN_ANY");
							if (willChanged)
							{
								_multiInputDropdown.setValuesWithoutNotify(pileNameRange.ToArray());
								_multiInputDropdown.updateOptionToggles();
							}
						}
						else
						{
							// Any other change removes "BUILTIN_ANY" and keeps the picked piles.
							// For example, {BUILTIN_ANY} plus hand becomes {hand}. The dropdown is
							// resynced only when the any option had to be unticked.
							var willChanged = pileNameRange.Contains("BUILTIN_ANY");
							pileNameRange.Clear();
							pileNameRange.AddRange(values.Where(v => v != "BUILTIN_ANY"));
							if (willChanged)
							{
								_multiInputDropdown.setValuesWithoutNotify(pileNameRange.ToArray());
								_multiInputDropdown.updateOptionToggles();
							}
						}
						
						// Reports the range instance, which was mutated in place when the value
						// already was a PileNameRange.
						callValueChangedCallback(pileNameRange);
					}
					break;
				}
				case ActionNodeValueType.effectTagCollection:
					callMultiInputDropdownValueChangedCallback<EffectTagCollection>(values);
					break;
				case ActionNodeValueType.keywordCollection:
				{
					callMultiInputDropdownValueChangedCallback<KeywordCollection>(values);
					break;
				}
				case ActionNodeValueType.cardTagCollection:
				{
					callMultiInputDropdownValueChangedCallback<TouhouHeartstone.CardTagCollection>(values);
					break;
				}
			}
		}
		#region Update UI
		
		/// <summary>
		/// The type dropdown is refreshed first in every case. Arrays and pairs then take over the
		/// layout and return early. For other values each update method shows its control only for
		/// its own value types and hides it otherwise, so at most one of those controls is visible.
		/// </summary>
		private void updateUI() {
			updateTypeDropdown();
			
			if (_valueInfo.type.isArray())
			{
				updateArray();
				return;
			}
			if (_valueInfo.type.type == ActionNodeValueType.pair)
			{
				updatePair();
				return;
			}
			
			_listRoot.gameObject.SetActive(false);
			updateInputField();
			updateToggle();
			updateDropdown();
			updateInputDropdown();
			updateMultiInputDropdown();
			updateButton();
			updateCard();
			updateBuff();
			updateMultiInputDropdown();
		}
		
		/// <summary>
		/// Shown only when there are selectable types. Each label comes from the first
		/// _valueTypeNames entry with the same base type enum, falling back to
		/// _defaultValueTypeName when that name is null. The selection is the position of the exact
		/// current type in _valueTypeValues.
		/// </summary>
		private void updateTypeDropdown()
		{
			var length = _valueTypeValues?.Length ?? 0;
			_typeDropdown.gameObject.SetActive(length > 0);
			_typeDropdown.ClearOptions();
			if (_valueTypeValues != null && _valueTypeNames != null)
			{
				var names = _valueTypeValues.Select(t =>
				{
					var pair = _valueTypeNames.FirstOrDefault(m => m.type == t.type);
					return pair.name ?? _defaultValueTypeName;
				});
				
				_typeDropdown.AddOptions(names.ToList());
				_typeDropdown.SetValueWithoutNotify(Array.IndexOf(_valueTypeValues, _valueInfo.type));
			}
		}

		/// <summary>
		/// A null value is first replaced by the array type's default and written back. Arrays
		/// implement IList, so arrays and lists both take the list path. Other values just hide the
		/// list.
		/// </summary>
		private void updateArray()
		{
			if (_valueInfo.value == null)
			{
				_valueInfo.value = NodeValueTypeHelper.getDefaultValue(_valueInfo.type);
			}
			if (_valueInfo.value is IList list)
			{
				disableNonListFields();
				_listRoot.gameObject.SetActive(true);
				var childValueType = NodeValueTypeHelper.getElementType(_valueInfo.type);
				// The first callback refreshes the item at each position. The second and third
				// attach and detach this field's handlers for an item element, so each item keeps
				// one set of subscriptions.
				_childrenElementList.updateList(list.Count,
					(i, itemRect) =>
					{
						var listItem = itemRect.GetComponent<ValueInputFieldListItem>();
						
						var item = listItem.valueField;
						//只有列表项指定了类型，才能以类型决定UI的表现
						var itemValue = list[i];
						// The item's shown type is derived from its stored value within the
						// element type, and the element type is passed as its declared type. Its
						// type dropdown can therefore offer every type assignable to the element.
						var realChildValueType = NodeValueTypeHelper.getAssignableValueTypeByValue(childValueType, itemValue);
						var valueInfo = new ActionNodeValueInfo(null, realChildValueType, itemValue, childValueType);
						// Tables are set before the value info, so the child's rebuild in
						// setValueInfo already has the options it needs.
						var valueInputFieldProps = getFieldProperties();
						item.initProperties(valueInputFieldProps);
						item.setValueInfo(null, valueInfo, true);
						item.setReadonly(_isReadonly);
					}, itemRect =>
					{
						var listItem = itemRect.GetComponent<ValueInputFieldListItem>();
						addListItemCallbacks(listItem);
					}, itemRect =>
					{
						var listItem = itemRect.GetComponent<ValueInputFieldListItem>();
						removeListItemCallbacks(listItem);
					});
			}
			else
			{
				_listRoot.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// The local handlers update the pair from the sending half, write it back, report it and
		/// rebuild. They throw when the sender is neither the key field nor the value field.
		/// </summary>
		private void updatePair()
		{
			void onFieldValueChanged(ValueInputField field, object value)
			{
				if (_isReadonly) return;
				var pair = _valueInfo.value is Pair p ? p : new Pair();

				if (field == keyField)
				{
					pair.key = value;
				} else if (field == valueField)
				{
					pair.value = value;
				}
				else
				{
					throw new IndexOutOfRangeException();
				}
				
				_valueInfo.value = pair;
				
				callValueChangedCallback(_valueInfo.value);
				
				updateUI();
			}
			
			void onFieldClickButton(ValueInputField field, int[] itemsIndex, ValueInputFieldButton buttonType)
			{
				int[] indexes;
				if (field == keyField)
				{
					indexes = new[] { 0 };
				} else if (field == valueField)
				{
					indexes = new[] { 1 };
				}
				else
				{
					throw new IndexOutOfRangeException();
				}
				onClickButton?.Invoke(this, indexes, buttonType);
			}
			
			// A value that is not a Pair is replaced by the default Pair and written back before
			// the halves are shown.
			Pair pair = _valueInfo.value is Pair p ? p : default;
			_valueInfo.value = pair;
			
			disableNonListFields();
			_listRoot.gameObject.SetActive(false);
			_pairRoot.gameObject .SetActive(true);

			// Both halves are copies of the value field inside the list's item template.
			ValueInputField template = _listRoot.GetComponent<ElementList>().getTemplate<ValueInputFieldListItem>().valueField;
			
			// Created and subscribed only on the first pair refresh. Later calls only reset their
			// value info.
			if (keyField == null)
			{
				keyField = Instantiate(template, _pairRoot.transform);
				keyField.initProperties(getFieldProperties());
				keyField.onValueChanged += onFieldValueChanged;
				keyField.onClickButton += onFieldClickButton;
			}
			
			if (valueField == null)
			{
				valueField = Instantiate(template, _pairRoot.transform);
				valueField.initProperties(getFieldProperties());
				valueField.onValueChanged += onFieldValueChanged;
				valueField.onClickButton += onFieldClickButton;
			}
			
			// Both halves are declared as any, so their shown types follow whatever key and value
			// are currently stored.
			var anyPairType = new NodeValueType(ActionNodeValueType.any);
			keyField.setValueInfo(null, new ActionNodeValueInfo(null, NodeValueTypeHelper.getAssignableValueTypeByValue(anyPairType, pair.key), pair.key, anyPairType));
			valueField.setValueInfo(null, new ActionNodeValueInfo(null, NodeValueTypeHelper.getAssignableValueTypeByValue(anyPairType, pair.value), pair.value, anyPairType));
			
			keyField.setReadonly(_isReadonly);
			valueField.setReadonly(_isReadonly);
		}
		
		/// <summary>
		/// Hides every single-value control before the list or pair layout is shown.
		/// </summary>
		private void disableNonListFields()
		{
			_inputField.gameObject.SetActive(false);
			_toggleField.SetActive(false);
			_dropdown.gameObject.SetActive(false);
			_buffItemObj.gameObject.SetActive(false);
			_inputDropdown.gameObject.SetActive(false);
			_multiInputDropdown.gameObject.SetActive(false);
			_button.gameObject.SetActive(false);
			_buildItem.gameObject.SetActive(false);
			_cardPoolItem.gameObject.SetActive(false);
			_multiInputDropdown.gameObject.SetActive(false);
		}

		/// <summary>
		/// Numbers are shown through ToString, and "0" is shown for a null value. Text values are
		/// cast to string, and a null value shows an empty box.
		/// </summary>
		private void updateInputField()
		{
			if (valueType == ActionNodeValueType.integer)
			{
				_inputField.gameObject.SetActive(true);
				if (_valueInfo.value != null)
				{
					_inputField.SetTextWithoutNotify(_valueInfo.value.ToString());
				}
				else
				{
					_inputField.SetTextWithoutNotify("0");
				}
			}else if (valueType == ActionNodeValueType.real)
			{
				_inputField.gameObject.SetActive(true);
				if (_valueInfo.value != null)
				{
					_inputField.SetTextWithoutNotify(_valueInfo.value.ToString());
				}
				else
				{
					_inputField.SetTextWithoutNotify("0");
				}
			} else if (valueType == ActionNodeValueType.text)
			{
				_inputField.gameObject.SetActive(true);
				if (_valueInfo.value != null)
				{
					_inputField.SetTextWithoutNotify((string)_valueInfo.value);
				}
				else
				{
					_inputField.SetTextWithoutNotify(String.Empty);
				}
			}
			else
			{
				_inputField.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Shows the stored bool, and shows the toggle off when the value is null or not a bool.
		/// </summary>
		private void updateToggle()
		{
			if (valueType == ActionNodeValueType.boolean)
			{
				_toggleField.SetActive(true);
				if (_valueInfo.value is bool boolValue)
				{
					_toggle.SetIsOnWithoutNotify(boolValue);
				}
				else
				{
					_toggle.SetIsOnWithoutNotify(false);
				}
			}
			else
			{
				_toggleField.SetActive(false);
			}
		}

		/// <summary>
		/// Finds the option names and the selected index for the fixed-dropdown types. An int value
		/// is used directly as the index, and other values are looked up in the matching values
		/// array.
		/// </summary>
		private void updateDropdown()
		{
			bool isOptionalField = true;
			IEnumerable<string> names = null;
			int index = -1;
			switch (valueType)
			{
				case ActionNodeValueType.enumValue:
					names = _valueInfo.optionalNames;
					if (_valueInfo.value is int intValue)
					{
						index = intValue;
					}
					else
					{
						index = Array.IndexOf(_valueInfo.optionalValues, _valueInfo.value);
					}
					break;
				case ActionNodeValueType.eventReference:
					names = _eventNames;
					switch (_valueInfo.value)
					{
						case int intVal: //number
							index = intVal;
							break;
						case string strVal:
							// A string or EventArgReference only matches entries whose cardPoolId
							// is 0 and whose eventName equals that string.
							index = Array.FindIndex(_eventValues, e => e.cardPoolId == 0 &&
							                                         e.eventName == strVal);
							break;
						case EventArgReference argRefVal:
							index = Array.FindIndex(_eventValues, e => e.cardPoolId == 0 &&
							                                           e.eventName == argRefVal.value);
							break;
						case EventReference refVal:
							index = Array.IndexOf(_eventValues, refVal);
							break;
					}

					break;
				case ActionNodeValueType.eventTriggerTime:
					names = _eventTriggerTimeNames;
					switch (_valueInfo.value)
					{
						case int intVal: //number
							index = intVal;
							break;
						case EventTriggerTime timeVal:
							index = Array.IndexOf(_eventTriggerTimeValues, timeVal);
							break;
					}
					break;
				case ActionNodeValueType.type:
					names = _typeNames;
					switch (_valueInfo.value)
					{
						case int intVal: //number
							index = intVal;
							break;
						case string strVal:
							index = Array.FindIndex(_typeValues, t => t == strVal);
							break;
						case TypeName typeVal:
							index = Array.IndexOf(_typeValues, (string)typeVal);
							break;
					}
					break;
				case ActionNodeValueType.cardType:
					names = _cardTypeNames;
					switch (_valueInfo.value)
					{
						case int intVal: //number
							index = intVal;
							break;
						case string strVal:
							index = Array.FindIndex(_cardTypeValues, t => t == strVal);
							break;
						case CardType cardTypeVal:
							index = Array.IndexOf(_cardTypeValues, (string)cardTypeVal);
							break;
					}
					break;
				
				default:
					isOptionalField = false;
					break;
			}

			if (isOptionalField)
			{
				_dropdown.gameObject.SetActive(true);
				_dropdown.ClearOptions();
				_dropdown.AddOptions(new List<string>(names));
				// A failed lookup gives -1 and is clamped to the first option. This changes only
				// the display, and nothing is reported until the user picks an option.
				if (index < 0)
				{
					index = 0;
				}

				_dropdown.SetValueWithoutNotify(index);
			}
			else
			{
				_dropdown.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Picks the names and values for the searchable dropdown by value type. Card property
		/// items are filtered by their capability flags, so a getter field lists only items with
		/// canGet, a setter field only items with canSet, and so on.
		/// </summary>
		private void updateInputDropdown()
		{
			switch (valueType)
			{
				case ActionNodeValueType.pileName:
					updateInputDropdownValue<PileName>(_pileNames, _pileValues);
					break;
				case ActionNodeValueType.keyword:
					updateInputDropdownValue<KeywordName>(_keywordNames, _keywordValues);
					break;
				case ActionNodeValueType.cardTag:
					updateInputDropdownValue<CardTagName>(_cardTagNames, _cardTagValues);
					break;
				case ActionNodeValueType.cardPropertyNameSet:
				{
					var allSetters = _cardPropertyNameItems.Where(v => v.canSet);
					var allSetterNames = allSetters.Select(v => v.name).ToArray();
					var allSetterValues = allSetters.Select(v => v.value).ToArray();
					updateInputDropdownValue<CardPropertySetterName>(allSetterNames, allSetterValues);
					break;
				}						
				case ActionNodeValueType.cardPropertyNameGet:
				{
					var allGetters = _cardPropertyNameItems.Where(v => v.canGet);
					var allGetterNames = allGetters.Select(v => v.name).ToArray();
					var allGetterValues = allGetters.Select(v => v.value).ToArray();
					updateInputDropdownValue<CardPropertyGetterName>(allGetterNames, allGetterValues);
					break;
				}
				case ActionNodeValueType.cardDefinePropertyNameGet:
				{
					var allDefineGetters = _cardPropertyNameItems.Where(v => v.canDefineGet);
					var allDefineGetterNames = allDefineGetters.Select(v => v.name).ToArray();
					var allDefineGetterValues = allDefineGetters.Select(v => v.value).ToArray();
					updateInputDropdownValue<CardDefinePropertyGetterName>(allDefineGetterNames, allDefineGetterValues);
					break;
				}
				case ActionNodeValueType.cardDefinePropertyNameSet:
				{
					var allDefineSetters = _cardPropertyNameItems.Where(v => v.canDefineSet);
					var allDefineSetterNames = allDefineSetters.Select(v => v.name).ToArray();
					var allDefineSetterValues = allDefineSetters.Select(v => v.value).ToArray();
					updateInputDropdownValue<CardDefinePropertySetterName>(allDefineSetterNames, allDefineSetterValues);
					break;
				}
				case ActionNodeValueType.effectTag:
					updateInputDropdownValue<EffectTag>(_effectTagNames, _effectTagValues);
					break;
				case ActionNodeValueType.eventVarName:
					updateInputDropdownValue<EventVarName>(_eventVarNameNames, _eventVarNameValues);
					break;
				default:
					_inputDropdown.gameObject.SetActive(false);
					break;
			}
		}

		/// <summary>
		/// For pileNameRange the any option is prepended to both names and values, so index 0 is
		/// "BUILTIN_ANY" and the two arrays stay parallel.
		/// </summary>
		private void updateMultiInputDropdown()
		{
			switch (valueType)
			{
				case ActionNodeValueType.pileNameCollection:
				case ActionNodeValueType.pileNameRange:
					String[] names, values;
					if (valueType == ActionNodeValueType.pileNameRange)
					{
						names = _pileNames.Prepend(_anyPileName).ToArray();
						values = _pileValues.Prepend("BUILTIN_ANY").ToArray();
					}
					else
					{
						names = _pileNames;
						values = _pileValues;
					}
					updateMultiInputDropdownValue<PileName>(names, values);
					break;
				case ActionNodeValueType.effectTagCollection:
					updateMultiInputDropdownValue<EffectTag>(_effectTagNames, _effectTagValues);
					break;
				case ActionNodeValueType.keywordCollection:
					updateMultiInputDropdownValue<KeywordName>(_keywordNames, _keywordValues);
					break;
				case ActionNodeValueType.cardTagCollection:
					updateMultiInputDropdownValue<CardTagName>(_cardTagNames, _cardTagValues);
					break;
				default:
					_multiInputDropdown.gameObject.SetActive(false);
					break;
			}
		}		
		/// <summary>
		/// Shown only for actionNode values. A click goes out through onClickButton as EditButton.
		/// </summary>
		private void updateButton()
		{
			
			if (valueType == ActionNodeValueType.actionNode)
			{
				_button.gameObject.SetActive(true);
			}
			else
			{
				_button.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// The card item shows only for cardReference values and the pool item only for
		/// cardPoolReference values. Their content comes from setCard and setCardPool.
		/// </summary>
		private void updateCard() {
			_buildItem.gameObject.SetActive(valueType == ActionNodeValueType.cardReference);
			_cardPoolItem.gameObject.SetActive(valueType == ActionNodeValueType.cardPoolReference);
		}
		
		/// <summary>
		/// Rebuilds the tree options on each refresh and turns a stored DefineReference into its
		/// index path. Any other value, or a reference that is not found, selects the empty path.
		/// </summary>
		private void updateBuff() {
			if (valueType == ActionNodeValueType.buffReference) {
				_buffItemObj.SetActive(true);
				_buffDropdown.backText = _backText;
				_buffDropdown.ClearOptions();
				var options = _buffValues.Select(v => v.toOptionData()).ToList();
				_buffDropdown.AddOptions(options);
				int[] indexes = null;
				if (_valueInfo.value is DefineReference defineReference)
				{
					indexes = BuffReferenceRecursion.getIndexesByValue(_buffValues.ToList(), defineReference);
				}

				if (indexes == null)
				{
					indexes = new int[0];
				}
				_buffDropdown.SetValueWithoutNotify(indexes);
			} else {
				_buffItemObj.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Turns the typed values into their underlying strings before filling the dropdown.
		/// </summary>
		private void updateInputDropdownValue<T>(string[] names, T[] values) where T : INodeConstProxy<string>
		{
			updateInputDropdownValue<T>(names, values.Select(v => v.value).ToArray());
		}
		
		/// <summary>
		/// The initial selection is taken from a raw string, an int used as an index into values,
		/// or a typed proxy's string. If none applies, the first value is used, which is null when
		/// values is empty.
		/// </summary>
		private void updateInputDropdownValue<T>(string[] names, string[] values) where T : INodeConstProxy<string>
		{
			_inputDropdown.gameObject.SetActive(true);
			_inputDropdown.setDropdownValues(names, values);

			string valueStr = null;
			//先尝试用编辑的字符串来初始化Dropdown的值
			if (_valueInfo.value is string stringValue)
			{
				valueStr = stringValue;
			}
			else
			{
				//再尝试检测是否是Index或Symbol来初始化值
				if (_valueInfo.value is int intValue)
				{
					valueStr = values[intValue];
				}
				else if (_valueInfo.value is T proxy)
				{
					valueStr = proxy.value;
				}
			}

			if (valueStr == null)
			{
				valueStr = values.FirstOrDefault();
			}
 
			_inputDropdown.setValueWithoutNotify(valueStr);
		}
		
		private void updateMultiInputDropdownValue<T>(string[] names, T[] values) where T : INodeConstProxy<string>
		{
			updateMultiInputDropdownValue<T>(names, values.Select(v => v.value).ToArray());
		}
		
		/// <summary>
		/// Selects the stored strings, or the strings inside typed proxies. Any other value clears
		/// the selection.
		/// </summary>
		private void updateMultiInputDropdownValue<T>(string[] names, string[] values) where T : INodeConstProxy<string>
		{
			_multiInputDropdown.gameObject.SetActive(true);
			_multiInputDropdown.setDropdownValues(names, values);

			if (_valueInfo.value is IList<string> stringList)
			{
				_multiInputDropdown.setValuesWithoutNotify(stringList.ToArray());
			}
			else if (_valueInfo.value is IList<T> proxyList)
			{
				_multiInputDropdown.setValuesWithoutNotify(proxyList.Select(p => p.value).ToArray());
			}
			else
			{
				_multiInputDropdown.setValuesWithoutNotify(new String[0]);
			}
		}

		#endregion

		#region ListItems
		
		/// <summary>
		/// Paired with removeListItemCallbacks so that an item is never subscribed twice.
		/// </summary>
		private void addListItemCallbacks(ValueInputFieldListItem listItem)
		{
			listItem.onValueChanged += onItemValueChangedCallback;
			listItem.onClickButton += onClickItemButtonCallback;
			listItem.onClickRemoveButton += onClickItemRemoveButtonCallback;
		}

		private void removeListItemCallbacks(ValueInputFieldListItem listItem)
		{
			listItem.onValueChanged -= onItemValueChangedCallback;
			listItem.onClickButton -= onClickItemButtonCallback;
			listItem.onClickRemoveButton -= onClickItemRemoveButtonCallback;
		}

		#endregion

		/// <summary>
		/// Every edit, from scalars, collections, lists and pairs, is reported through this one
		/// method.
		/// </summary>
		private void callValueChangedCallback(object value)
		{
			onValueChanged?.Invoke(this, value);
		}

		/// <summary>
		/// Reuses the stored list when it already is a T, otherwise starts a new one. The
		/// comparison is by order, so [a, b] against [b, a] counts as changed. Only then is the
		/// list cleared, refilled in place and reported.
		/// </summary>
		private void callMultiInputDropdownValueChangedCallback<T>(string[] values)
			where T : List<string>, new()
		{
			var valueList = _valueInfo.value as T;
			valueList ??= new T();

			bool valueDiffer = false;
			if (values.Length != valueList.Count)
			{
				valueDiffer = true;
			}
			else
			{
				for (int i = 0; i < values.Length; i++)
				{
					if (values[i] != valueList[i])
					{
						valueDiffer = true;
						break;
					}
				}
			}

			if (valueDiffer)
			{
				valueList.Clear();
				valueList.AddRange(values);
				callValueChangedCallback(valueList);
			}
		}
	}
}
