// Stand-in for UnityEngine.Serialization (named in usings only; a compiled namespace exists only through a type in it).
namespace UnityEngine.Serialization { internal static class NamespacePlaceholder { } }
