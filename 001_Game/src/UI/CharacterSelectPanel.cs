using System;
using UnityEngine;

namespace UI {
	/// <summary>
	/// The characters to choose from, laid out in rows of CharacterSelectRow. Items are numbered
	/// across the rows in view data order.
	/// </summary>
	public class CharacterSelectPanel : MonoBehaviour {
		[SerializeField] private ElementList _rowList = default;
		[SerializeField] private int _itemsPerRow = 4;

		public event Action<int> onItemClicked;

		public void update(CharacterViewData[] viewDatas) {
			int rowCount = (viewDatas.Length + _itemsPerRow - 1) / _itemsPerRow;
			_rowList.updateList(rowCount, (row, rect) => {
				int start = row * _itemsPerRow;
				int count = Math.Min(_itemsPerRow, viewDatas.Length - start);
				var rowData = new CharacterViewData[count];
				Array.Copy(viewDatas, start, rowData, 0, count);
				rect.GetComponent<CharacterSelectRow>().update(rowData);
			}, (rect) => {
				rect.GetComponent<CharacterSelectRow>().onItemClicked += index => onRowItemClickedCallback(rect, index);
			});
		}

		/// <summary>
		/// Returns null for an index with no item.
		/// </summary>
		public CharacterSelectItem getCharacterItem(int index) {
			var row = _rowList.getElement<CharacterSelectRow>(index / _itemsPerRow);
			return row ? row.getCharacterItem(index % _itemsPerRow) : null;
		}

		private void onRowItemClickedCallback(RectTransform row, int indexInRow) {
			onItemClicked?.Invoke(_rowList.indexOf(row) * _itemsPerRow + indexInRow);
		}
	}
}
