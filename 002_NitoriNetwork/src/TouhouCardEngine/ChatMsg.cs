/*
 * A MessagePack-serialized chat line in a room, carrying the sender's id, the sender's name and
 * the text.
 */
using MessagePack;

namespace TouhouCardEngine
{
    /// <summary>
    /// 房间内的一条聊天消息，发送者由房主填写
    /// </summary>
    [MessagePackObject]
    public class ChatMsg
    {
        [Key(0)]
        public int senderId;
        [Key(1)]
        public string senderName;
        [Key(2)]
        public string message;

        /// <summary>
        /// MessagePack rebuilds the message through this constructor. Keys 0 to 2 fix the field
        /// order in the data.
        /// </summary>
        [SerializationConstructor]
        public ChatMsg(int senderId, string senderName, string message)
        {
            this.senderId = senderId;
            this.senderName = senderName;
            this.message = message;
        }
    }
}
