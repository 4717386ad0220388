// Stand-in for the Live2D Cubism SDK's motion and mouth-movement namespaces (plugin stand-in): the scripts only
// import them (AppMain/RoleManager.cs, PanelSettingsMediator.cs) and use none of their types, so each holds one
// internal placeholder.
namespace Live2D.Cubism.Framework.Motion
{
    internal static class Placeholder
    {
    }
}

namespace Live2D.Cubism.Framework.MouthMovement
{
    internal static class Placeholder
    {
    }
}
