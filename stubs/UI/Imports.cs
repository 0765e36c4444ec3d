// Stand-ins for namespaces that the game only imports: nothing in them is called. A namespace exists in
// an assembly only through a type, so each holds one internal marker.
namespace FullSerializer
{
    internal static class Imported
    {
    }
}

namespace Dan.Main
{
    internal static class Imported
    {
    }
}

namespace Dan.Models
{
    internal static class Imported
    {
    }
}

namespace UnityEngine.SocialPlatforms
{
    internal static class Imported
    {
    }
}

namespace UnityEngine.Serialization
{
    internal static class Imported
    {
    }
}
