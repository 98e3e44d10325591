using System;
using System.Threading.Tasks;
using UnityEngine;
using UI;

namespace Controllers
{
    /// <summary>
    /// 创意工坊Controller（WorkshopPanel）：浏览、查看、评论、下载与上传卡池。
    /// </summary>
    internal class WorkshopCtrl : GameObjectCtrl<MainSceneCtrl>
    {
        [SerializeField]
        private WorkshopPanel _ui;

        /// <summary>
        /// 显示创意工坊首页。
        /// </summary>
        public Task display()
        {
            throw new NotImplementedException();
        }
    }
}
