using BJSYGameCore.UI;

namespace UI
{
    /// <summary>
    /// 调试页面。
    /// </summary>
    public class DebugPage : UIObject
    {
    }
}
