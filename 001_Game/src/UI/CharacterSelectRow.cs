/*
 * Shows a row of character entries through an ElementList and turns a click on any entry into that
 * entry's index. update hands each view data to the matching entry and pairs a click subscription
 * with its removal, and onItemClickedCallback reports the index found by the list.
 */
using System;
using UnityEngine;

namespace UI {
	public class CharacterSelectRow : MonoBehaviour {
		[SerializeField] private ElementList _itemList = default;

		public event Action<int> onItemClicked;

		public CharacterSelectItem getCharacterItem(int index) {
			return _itemList.getElement<CharacterSelectItem>(index);
		}

		public void update(CharacterViewData[] viewDatas) {
			// The lambda that adds onItemClickedCallback and the lambda that removes it use the
			// same method reference, so the -= removes exactly the handler the += added.
			_itemList.updateList(viewDatas.Length, (i, rect) => {
				rect.GetComponent<CharacterSelectItem>().update(viewDatas[i]);
			}, (rect) => {
				var characterItem = rect.GetComponent<CharacterSelectItem>();
				characterItem.onClick += onItemClickedCallback;
			}, (rect) => {
				var characterItem = rect.GetComponent<CharacterSelectItem>();
				characterItem.onClick -= onItemClickedCallback;
			});
		}

		private void onItemClickedCallback(CharacterSelectItem item) {
			onItemClicked?.Invoke(_itemList.indexOf(item));
		}
	}
}
