using BJSYGameCore.UI;

namespace UI
{
    /// <summary>
    /// The vertical scrollbar widget of the scroll views.
    /// </summary>
    public class ScrollbarVertical : UIObject
    {
    }
}
