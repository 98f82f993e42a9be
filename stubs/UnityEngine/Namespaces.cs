// Stand-in for engine namespaces the scripts open but use nothing from; each needs a type to
// exist. Not the engine; see README.
namespace UnityEngine.EventSystems { internal static class Namespace { } }
namespace UnityEngine.Advertisements { internal static class Namespace { } }
