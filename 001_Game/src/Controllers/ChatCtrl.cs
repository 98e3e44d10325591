using System.Threading.Tasks;
using UnityEngine;
using UI;

namespace Controllers
{
    /// <summary>
    /// 房间聊天Controller：发送与显示房间中的聊天消息（ChatRoom）。
    /// </summary>
    internal class ChatCtrl : GameObjectCtrl<MainSceneCtrl>
    {
        [SerializeField]
        private ChatRoom _ui;

        /// <summary>
        /// 关闭聊天。
        /// </summary>
        public Task hide()
        {
            gameObject.SetActive(false);
            return Task.CompletedTask;
        }
    }
}
