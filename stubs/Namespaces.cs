// Stand-ins for the Facebook SDK (Facebook.Unity), UnityEngine.SceneManagement and
// UnityEngine.Networking: the game's scripts only import these namespaces, so each holds nothing
// but a marker that makes the namespace exist in the compiled assembly.
namespace Facebook.Unity
{
    internal static class NamespaceMarker
    {
    }
}

namespace UnityEngine.SceneManagement
{
    internal static class NamespaceMarker
    {
    }
}

namespace UnityEngine.Networking
{
    internal static class NamespaceMarker
    {
    }
}
