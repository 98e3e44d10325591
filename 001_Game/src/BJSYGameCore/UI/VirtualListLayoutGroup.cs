/*
 * The content is sized from the row count, and cells are placed at fixed row offsets. Each frame,
 * LateUpdate works out which rows the content's scroll offset brings into view. Cells of rows that
 * leave the view move from _shownCells into the _freeCells pool. Rows that enter take a pooled
 * cell or a new one. setCount does the same pass, but also refreshes rows that stay shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BJSYGameCore.UI
{
    /// <summary>
    /// A vertical list of count rows that keeps cells, copies of cellPrefab under it, only for the
    /// rows inside viewport (all rows when no viewport is set or rows have no height). A cell
    /// taking a row raises onEnableItem then onUpdateItem, a cell leaving it onDisableItem;
    /// setCount raises onUpdateItem for every shown row. Unused cells are kept inactive for reuse.
    /// </summary>
    public class VirtualListLayoutGroup : MonoBehaviour
    {
        /// <summary>
        /// Row height is this prefab's rect height plus _spacing, and it is read again on every
        /// pass.
        /// </summary>
        [SerializeField]
        private RectTransform _cellPrefab;
        [SerializeField]
        private RectTransform _viewport;
        [SerializeField]
        private float _spacing;

        /// <summary>
        /// Never negative, because setCount clamps it.
        /// </summary>
        private int _count;
        /// <summary>
        /// Maps a row index to the cell showing it. A cell sits either here or in _freeCells, never
        /// in both.
        /// </summary>
        private readonly Dictionary<int, RectTransform> _shownCells = new Dictionary<int, RectTransform>();
        private readonly List<RectTransform> _freeCells = new List<RectTransform>();

        public RectTransform cellPrefab => _cellPrefab;

        public event Action<int, RectTransform> onEnableItem;
        public event Action<int, RectTransform> onDisableItem;
        public event Action<int, RectTransform> onUpdateItem;

        public void setCount(int count)
        {
            // A count of -3 becomes 0, so getShownRange gives last = -1 and no rows are shown.
            _count = Math.Max(0, count);
            float rowHeight = getRowHeight();
            // For example, 10 rows of height 40 with spacing 5 make the content 450 high.
            if (rowHeight > 0 && transform is RectTransform content)
                content.sizeDelta = new Vector2(content.sizeDelta.x, _count * rowHeight);
            // Rows that stay shown also get onUpdateItem, since the data behind them may have
            // changed with the count.
            refresh(true);
        }

        /// <summary>
        /// The row shown by the cell, or -1 when it shows none.
        /// </summary>
        public int getItemIndex(RectTransform rect)
        {
            // Pooled cells are not in the map, so they give -1.
            foreach (var pair in _shownCells)
            {
                if (pair.Value == rect)
                    return pair.Key;
            }
            return -1;
        }

        protected void LateUpdate()
        {
            // With false, only cells that newly take a row raise events.
            refresh(false);
        }

        private void refresh(bool updateAll)
        {
            getShownRange(out int first, out int last);
            // The keys are copied first, because removing from a dictionary while enumerating it
            // throws.
            foreach (int index in _shownCells.Keys.Where(i => i < first || i > last).ToArray())
            {
                RectTransform cell = _shownCells[index];
                _shownCells.Remove(index);
                // The listener sees the cell while it is still active, before it is deactivated
                // and pooled.
                onDisableItem?.Invoke(index, cell);
                cell.gameObject.SetActive(false);
                _freeCells.Add(cell);
            }
            float rowHeight = getRowHeight();
            for (int index = first; index <= last; index++)
            {
                if (_shownCells.TryGetValue(index, out RectTransform cell))
                {
                    if (updateAll)
                        onUpdateItem?.Invoke(index, cell);
                    continue;
                }
                cell = takeCell();
                // x is kept. Row 3 with a row height of 45 sits at y = -135.
                cell.anchoredPosition = new Vector2(cell.anchoredPosition.x, -index * rowHeight);
                _shownCells.Add(index, cell);
                onEnableItem?.Invoke(index, cell);
                onUpdateItem?.Invoke(index, cell);
            }
        }

        private RectTransform takeCell()
        {
            RectTransform cell;
            if (_freeCells.Count > 0)
            {
                // The last free cell is taken, so removing it is cheap. A new cell is instantiated
                // only when the pool is empty.
                cell = _freeCells[_freeCells.Count - 1];
                _freeCells.RemoveAt(_freeCells.Count - 1);
            }
            else
            {
                cell = Instantiate(_cellPrefab, transform);
            }
            cell.gameObject.SetActive(true);
            return cell;
        }

        private float getRowHeight()
        {
            return _cellPrefab.rect.height + _spacing;
        }

        private void getShownRange(out int first, out int last)
        {
            first = 0;
            last = _count - 1;
            float rowHeight = getRowHeight();
            // Without a viewport or a positive row height, every row from 0 to _count - 1 is
            // shown.
            if (_viewport == null || rowHeight <= 0 || !(transform is RectTransform content))
                return;
            // Content scrolled up by 100 with a row height of 45 gives floor(2.22) = 2.
            first = Math.Max(0, (int)Math.Floor(content.anchoredPosition.y / rowHeight));
            // The extra row covers partly visible rows at both edges. A viewport 200 high gives
            // ceil(4.44) + 1 = 6 rows, so rows 2 to 7 are shown, capped at the last row.
            int shown = (int)Math.Ceiling(_viewport.rect.height / rowHeight) + 1;
            last = Math.Min(_count - 1, first + shown - 1);
        }
    }
}
