// Stand-in for UnityEngine.Assertions (named in a using only).
namespace UnityEngine.Assertions { }
