using System;
using UnityEngine;
using UI;

namespace Controllers
{
    /// <summary>
    /// 房间列表Controller（LANPanel）：局域网或服务器上的房间，刷新、创建与加入房间。
    /// </summary>
    internal class LANPanelCtrl : GameObjectCtrl<MainSceneCtrl>
    {
        [SerializeField]
        private LANPanel _ui;

        /// <summary>
        /// 显示房间列表；isServer为true时列出服务器上的房间，否则列出局域网中的房间。
        /// </summary>
        public void display(bool isServer = false)
        {
            throw new NotImplementedException();
        }
    }
}
