// Stand-in for UnityEngine.Serialization (named in usings only).
namespace UnityEngine.Serialization { }
