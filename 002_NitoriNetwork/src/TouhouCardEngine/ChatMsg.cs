namespace TouhouCardEngine
{
    /// <summary>
    /// 房间内的一条聊天消息
    /// </summary>
    [MessagePack.MessagePackObject]
    public class ChatMsg
    {
    }
}
