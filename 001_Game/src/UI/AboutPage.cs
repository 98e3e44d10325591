using BJSYGameCore.UI;

namespace UI
{
    /// <summary>
    /// 关于页面。
    /// </summary>
    public class AboutPage : UIObject
    {
    }
}
