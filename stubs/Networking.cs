// Stand-in for Unity's UnityEngine.Networking: the game only imports the namespace, so it just has to exist.
namespace UnityEngine.Networking
{
	internal static class NamespaceAnchor
	{
	}
}
