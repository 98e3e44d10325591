/*
 * Wraps a serialized VirtualListLayoutGroup as the log list's interface. Callers set the row
 * count, subscribe to per-row enable, disable and update events that carry an index and a
 * RectTransform, and map a row's RectTransform back to its index.
 */
using System;
using BJSYGameCore.UI;
using UnityEngine;
using RectTransform = UnityEngine.RectTransform;

namespace UI
{
	public class LogList : MonoBehaviour
	{
		[SerializeField] VirtualListLayoutGroup _logLayoutGroup;
		
		/// <summary>
		/// Subscriptions go straight onto the layout group's event, so LogList holds no handlers of
		/// its own and needs _logLayoutGroup assigned before anyone subscribes.
		/// </summary>
		public event Action<int, RectTransform> onEnableLogListItem 
		{
			add => _logLayoutGroup.onEnableItem += value;
			remove => _logLayoutGroup.onEnableItem -= value;
		}
		
		public event Action<int, RectTransform> onDisableLogListItem
		{
			add => _logLayoutGroup.onDisableItem += value;
			remove => _logLayoutGroup.onDisableItem -= value;
		}
		
		public event Action<int, RectTransform> onUpdateLogListItem
		{
			add => _logLayoutGroup.onUpdateItem += value;
			remove => _logLayoutGroup.onUpdateItem -= value;
		}

		public void updateLogListCount(int count)
		{
			_logLayoutGroup.setCount(count);
		}

		public int getLogItemIndex(RectTransform rect)
		{
			return _logLayoutGroup.getItemIndex(rect);
		}

		private void Awake()
		{
			// Deactivates the cell template object once, when the component wakes.
			_logLayoutGroup.cellPrefab.gameObject.SetActive(false);
		}
	}
}
