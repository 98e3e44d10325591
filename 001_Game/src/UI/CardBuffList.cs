/*
 * Lays buff entries out in columns. CardBuffList cuts the view data into slices of fixed size and
 * hands each slice to a CardBuffListColumn. The column fills one CardBuffListItem per entry, and
 * each item copies the entry's sprite, name and description into its widgets.
 */
using System.Collections.Generic;
using System.Linq;
using BJSYGameCore.UI;
using UnityEngine;

namespace UI
{
    public class CardBuffList : MonoBehaviour
    {
        [SerializeField] private RectTransform _columnRoot;
        [SerializeField] private RectTransform _columnTemplate;
        [SerializeField] private List<RectTransform> _columnList;
        /// <summary>
        /// Entries per column. Zero or less puts every entry in a single column.
        /// </summary>
        [SerializeField] private int _itemCountPerColumn = 5;

        public void updateBuffs(CardBuffListItemViewData[] viewDatas)
        {
            var columnCount = viewDatas.Length == 0 ? 0 : 1;
            // Example: 12 entries at 5 per column gives CeilToInt(2.4) = 3 columns. The 0-or-1
            // fallback above is used only when the per-column size is not positive.
            columnCount = _itemCountPerColumn > 0
                ? Mathf.CeilToInt((float) viewDatas.Length / _itemCountPerColumn)
                : columnCount;
            UIHelper.updateList(_columnRoot, _columnTemplate, _columnList, columnCount, (index, rect) =>
            {
                var comp = rect.GetComponent<CardBuffListColumn>();
                // For 12 entries, column index 2 takes Skip(10).Take(5), so the last column gets
                // the remaining 2.
                var items = _itemCountPerColumn > 0
                    ? viewDatas.Skip(index * _itemCountPerColumn).Take(_itemCountPerColumn).ToArray()
                    : viewDatas;
                comp.updateBuffs(items);
            });
        }
    }
}
