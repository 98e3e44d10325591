// Named by a using of CardManager.loading.cs; nothing in it is used.
namespace BJSYGameCore.UI.Components
{
}
