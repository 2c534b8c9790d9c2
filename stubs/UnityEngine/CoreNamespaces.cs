// Stand-in for the Unity engine: namespaces the game names in using directives but takes nothing from.
namespace UnityEngine.Networking { internal static class NamespaceMarker { } }
namespace UnityEngine.Audio { internal static class NamespaceMarker { } }
namespace UnityEngine.Rendering { internal static class NamespaceMarker { } }
