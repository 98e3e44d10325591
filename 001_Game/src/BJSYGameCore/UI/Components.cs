// Named by a using of CardManager.4.cs; nothing in it is used.
namespace BJSYGameCore.UI.Components
{
}
