// Stand-in for UnityEngine.Assertions (named in a using only; a compiled namespace exists only through a type in it).
namespace UnityEngine.Assertions { internal static class NamespacePlaceholder { } }
