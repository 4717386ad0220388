// Stand-in for the GPUTools plugin's painter and collider namespaces (plugin stand-in): the scripts only import them
// (AppMain/PsdCreateStateManager.cs) and use none of their types, so each holds one internal placeholder.
namespace GPUTools.Painter.Scripts
{
    internal static class Placeholder
    {
    }
}

namespace GPUTools.Physics.Scripts.Colliders
{
    internal static class Placeholder
    {
    }
}
