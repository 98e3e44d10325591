/*
 * Keeps a list of item RectTransforms cloned from a template under a root. Creating, reusing and
 * updating them is delegated to UIHelper.updateList together with the serialized list, and the
 * rest of the class offers index lookups and typed access to the current items and the template.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;
using BJSYGameCore.UI;

namespace UI {
public class ElementList : MonoBehaviour {
	[SerializeField] private RectTransform _listRoot;
	[SerializeField] private RectTransform _template;
	[SerializeField] private List<RectTransform> _itemList = new List<RectTransform>();
	
	public void updateList(int count, Action<int, RectTransform> onUpdate, Action<RectTransform> onCreateOrEnable=null, Action<RectTransform> onDestroyOrDisable=null, bool dontDestroy=false, bool rebuild=false) {
		UIHelper.updateList(_listRoot, _template, _itemList, count, onUpdate, onCreateOrEnable, onDestroyOrDisable, dontDestroy, rebuild);
	}

	/// <summary>
	/// Returns -1 when the transform is not one of the list's items.
	/// </summary>
	public int indexOf(RectTransform trans) {
		return _itemList.IndexOf(trans);
	}
	
	/// <summary>
	/// If the component's transform is not a RectTransform, the cast gives null and null is looked
	/// up instead.
	/// </summary>
	public int indexOf(Component comp) {
		return indexOf(comp.transform as RectTransform);
	}

	/// <summary>
	/// An out-of-range index returns null instead of throwing.
	/// </summary>
	public RectTransform getElement(int index) {
		if (index < 0 || index >= _itemList.Count) {
			return null;
		}

		return _itemList[index];
	}
	
	public T getElement<T>(int index) where T: Component {
		var trans = getElement(index);
		return trans ? trans.GetComponent<T>() : null;
	}
	
	public RectTransform getTemplate() {
		return _template;
	}
	
	public T getTemplate<T>() where T: Component {
		var trans = getTemplate();
		return trans ? trans.GetComponent<T>() : null;
	}
	
	public IEnumerable<RectTransform> getElements() {
		return _itemList;
	}
	
	/// <summary>
	/// Yields lazily, one GetComponent result per item, so an item without T yields null and
	/// positions stay aligned with indices.
	/// </summary>
	public IEnumerable<T> getElements<T>() where T: Component {
		foreach (var trans in _itemList) {
			yield return trans.GetComponent<T>();
		}
	}

	public int count => _itemList.Count;
}
}
