// Stand-in for the AC.Behaviour namespace (plugin stand-in): the scripts only import it (UIRootMediator.cs) and use
// none of its types, so it holds one internal placeholder.
namespace AC.Behaviour
{
    internal static class Placeholder
    {
    }
}
