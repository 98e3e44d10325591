/*
 * Shows one column of buffs by sizing its item list to the entry count and passing each entry to
 * the matching CardBuffListItem.
 */
using System.Collections.Generic;
using BJSYGameCore.UI;
using UnityEngine;

namespace UI
{
    public class CardBuffListColumn : MonoBehaviour
    {
        [SerializeField] private RectTransform _itemRoot;
        [SerializeField] private RectTransform _itemTemplate;
        [SerializeField] private List<RectTransform> _itemList;

        public void updateBuffs(CardBuffListItemViewData[] viewDatas)
        {
            // The count passed is the array length, so viewDatas[index] stays in range for every
            // index below it.
            UIHelper.updateList(_itemRoot, _itemTemplate, _itemList, viewDatas.Length, (index, rect) =>
            {
                var comp = rect.GetComponent<CardBuffListItem>();
                comp.setBuff(viewDatas[index]);
            });
        }
    }
}
