using System.Threading.Tasks;

namespace BJSYGameCore.UI
{
    /// <summary>
    /// A controller of a piece of UI that can be shown again from the info it gives.
    /// </summary>
    public interface IUICtrl
    {
        Task display(UIDisplayInfo displayInfo);
        Task hide();
        UIDisplayInfo getCurrentDisplayInfo();
    }
}
