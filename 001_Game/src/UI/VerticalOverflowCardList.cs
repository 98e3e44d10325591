using BJSYGameCore.UI;

namespace UI
{
    /// <summary>
    /// The vertical list of cards in the pile panel, whose cards overlap when they do not fit.
    /// </summary>
    public class VerticalOverflowCardList : UIObject
    {
    }
}
