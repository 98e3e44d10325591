using BJSYGameCore.UI;

namespace UI
{
    /// <summary>
    /// 联机页面（LAN与在线房间列表的容器）。
    /// </summary>
    public class NetworkingPage : UIObject
    {
    }
}
