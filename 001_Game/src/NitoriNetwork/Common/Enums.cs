// The namespace is named by a using (Controllers/BuildCtrl.cs) and holds nothing yet. An empty
// namespace exists only in the assembly that declares it, so it is declared here, in the assembly
// of its user, and not in 002_NitoriNetwork.
namespace NitoriNetwork.Common.Enums
{
}
