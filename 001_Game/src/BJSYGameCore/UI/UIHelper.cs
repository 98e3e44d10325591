using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace BJSYGameCore.UI
{
    public static class UIHelper
    {
        /// <summary>
        /// Makes list hold count items, copies of template under root: item i is reused or
        /// created (then onCreateOrEnable), and onUpdate(i, item) runs for each. Items past count
        /// get onDestroyOrDisable and are destroyed, or with dontDestroy only deactivated and kept
        /// for reuse (then enabled again with onCreateOrEnable). rebuild lays root out at once.
        /// </summary>
        public static void updateList(RectTransform root, RectTransform template, List<RectTransform> list, int count,
            Action<int, RectTransform> onUpdate, Action<RectTransform> onCreateOrEnable = null,
            Action<RectTransform> onDestroyOrDisable = null, bool dontDestroy = false, bool rebuild = false)
        {
            for (int i = 0; i < count; i++)
            {
                RectTransform item;
                if (i < list.Count)
                {
                    item = list[i];
                    if (dontDestroy && !item.gameObject.activeSelf)
                    {
                        item.gameObject.SetActive(true);
                        onCreateOrEnable?.Invoke(item);
                    }
                }
                else
                {
                    item = UnityEngine.Object.Instantiate(template, root);
                    item.gameObject.SetActive(true);
                    list.Add(item);
                    onCreateOrEnable?.Invoke(item);
                }
                onUpdate?.Invoke(i, item);
            }

            if (dontDestroy)
            {
                for (int i = count; i < list.Count; i++)
                {
                    RectTransform item = list[i];
                    if (!item.gameObject.activeSelf)
                        continue;
                    onDestroyOrDisable?.Invoke(item);
                    item.gameObject.SetActive(false);
                }
            }
            else
            {
                for (int i = list.Count - 1; i >= count; i--)
                {
                    RectTransform item = list[i];
                    list.RemoveAt(i);
                    onDestroyOrDisable?.Invoke(item);
                    UnityEngine.Object.Destroy(item.gameObject);
                }
            }

            if (rebuild)
                LayoutRebuilder.ForceRebuildLayoutImmediate(root);
        }

        /// <summary>
        /// Lets the widget be used or not.
        /// </summary>
        public static void setSelectable(this Selectable selectable, bool value)
        {
            selectable.interactable = value;
        }
    }
}
