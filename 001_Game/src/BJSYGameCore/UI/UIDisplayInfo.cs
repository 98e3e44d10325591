namespace BJSYGameCore.UI
{
    /// <summary>
    /// What an IUICtrl shows; each controller derives its own.
    /// </summary>
    public abstract class UIDisplayInfo
    {
    }
}
