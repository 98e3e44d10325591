/*
 * Drives a collapsible panel of property fields. The header button toggles it open or shut, and
 * updateItems fills one field per PropertyItemInfo from a template. Each field's value-change and
 * button-click events are relayed through this panel's own two events, so listeners subscribe once
 * here instead of on every field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BJSYGameCore.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UI
{
    public class CardPropertiesFoldout : MonoBehaviour
    {

        [SerializeField] Button _headerButton;
        [SerializeField] RectTransform _arrow;
        [SerializeField] GameObject _contentsObj;
        [SerializeField] RectTransform _propItemsRoot;
        [SerializeField] RectTransform _propItemTemplate;
        [SerializeField] List<RectTransform> _itemList;
         
        public event Action<string,object> onPropValueChanged;
        public event Action<string,int[],ValueInputFieldButton> onClickPropButton;

        /// <summary>
        /// Despite the parameter name, true shows the contents and false hides them. The arrow
        /// turns to (0,0,-90) when open and back to zero when closed. The layout is rebuilt at once
        /// so that surrounding layout groups resize in the same frame.
        /// </summary>
        public void setFolded(bool expand){
            _contentsObj.SetActive(expand);
            _arrow.localEulerAngles = expand ? Vector3.back * 90 : Vector3.zero;
            LayoutRebuilder.ForceRebuildLayoutImmediate(transform as RectTransform);
        }

        public bool isExpanded(){
            return _contentsObj.activeSelf;
        }

        public void updateItems(PropertyItemInfo[] items){

            // The first callback fills the field at each index from items. The second and third
            // attach and detach the relay handlers, so every live field forwards into this panel's
            // events.
            UIHelper.updateList(_propItemsRoot,_propItemTemplate,_itemList, items.Length, (index, rect) => {
                rect.GetComponent<PropertyItemField>().updateItem(items[index]);
            }, (rect) => {
                var field = rect.GetComponent<PropertyItemField>();
                field.onValueChanged += onPropValueChangedCallback;
                field.onClickButton += onClickPropButtonCallback;
            }, (rect) => {
                var field = rect.GetComponent<PropertyItemField>();
                field.onValueChanged -= onPropValueChangedCallback;
                field.onClickButton -= onClickPropButtonCallback;
            }, false, false);
        }

        public PropertyItemField[] getPropertyItemFields(){
            return _itemList.Select(i => i.GetComponent<PropertyItemField>()).ToArray();
        }

        /// <summary>
        /// Skips destroyed entries and entries without a PropertyItemField. It returns the first
        /// field whose propertyName matches, or null if none does.
        /// </summary>
        public PropertyItemField getPropertyItemField(string name){
            foreach (var item in _itemList)
            {
                if(item == null)continue;
                var par =  item.GetComponent<PropertyItemField>();
                
                if(par == null)continue;
                if(par.propertyName == name)return par;
            }
            return null;    
        }

        private void Awake() {
            _headerButton.onClick.AddListener(onClickHeaderButtonCallback);
        }

        private void onClickHeaderButtonCallback(){
            setFolded(!isExpanded());
        }
        private void onClickPropButtonCallback(string name, int[] itemIndexes, ValueInputFieldButton button){
            onClickPropButton?.Invoke(name, itemIndexes, button);
        }
        private void onPropValueChangedCallback(string name, object value){
            onPropValueChanged?.Invoke(name, value);
        }
    }
}
