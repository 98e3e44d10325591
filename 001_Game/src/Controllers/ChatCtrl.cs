/*
 * Keeps a running chat log for the room. Lines typed here and lines received from the network
 * logic are added to one StringBuilder, and the whole text is pushed to the ChatRoom view each
 * time. display clears the log, and Awake subscribes to received messages once.
 */
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using TouhouCardEngine;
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
        private readonly StringBuilder _content = new StringBuilder();

        /// <summary>
        /// 打开聊天，清空之前的消息。
        /// </summary>
        public Task display()
        {
            gameObject.SetActive(true);
            // The builder is cleared along with the view; otherwise the old lines would come back
            // with the next addLine.
            _content.Clear();
            _ui.SetContent(string.Empty);
            return Task.CompletedTask;
        }

        /// <summary>
        /// 关闭聊天。
        /// </summary>
        public Task hide()
        {
            gameObject.SetActive(false);
            return Task.CompletedTask;
        }

        protected void Awake()
        {
            _ui.onSendButtonClicked += onSendButtonClicked;
            game.network.logic.OnRecvChat += onRecvChat;
        }

        private async void onSendButtonClicked(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return;
            // Blank or whitespace-only input is ignored above, so only real messages clear the
            // field.
            _ui.EmptyInputField();
            // 消息只发给其他玩家，自己的消息直接显示
            addLine(game.network.logic.localPlayer?.name, text);
            // The local line is added before SendChat is awaited, so it shows at once.
            await game.network.logic.SendChat(text);
        }

        private void onRecvChat(ChatMsg msg)
        {
            addLine(msg.senderName, msg.message);
        }

        private void addLine(string name, string message)
        {
            _content.AppendLine($"{name}: {message}");
            // The whole log is rewritten into the view for every new line.
            _ui.SetContent(_content.ToString());
            // The view is scrolled to the end only while this panel is active and enabled.
            if (isActiveAndEnabled)
                _ui.ScrollToEnd();
        }
    }
}
