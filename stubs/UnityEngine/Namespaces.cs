// The scripts open these engine namespaces but use nothing from them; each needs a type to exist.
namespace UnityEngine.EventSystems { internal static class Namespace { } }
namespace UnityEngine.Advertisements { internal static class Namespace { } }
