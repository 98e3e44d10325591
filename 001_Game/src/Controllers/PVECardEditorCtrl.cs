using System;
using System.Threading.Tasks;
using UnityEngine;
using Game.PVE;
using UI;

namespace Controllers
{
    /// <summary>
    /// 闯关模式的卡牌编辑Controller（PVECardEditor）：把宝石镶嵌到存档中卡牌的宝石槽里。
    /// </summary>
    internal class PVECardEditorCtrl : GameObjectCtrl<MainSceneCtrl>
    {
        [SerializeField]
        private PVECardEditor _ui;

        /// <summary>
        /// 显示存档dataName（saveData）的卡牌编辑页。
        /// </summary>
        public Task display(string dataName, SaveData saveData)
        {
            throw new NotImplementedException();
        }
    }
}
