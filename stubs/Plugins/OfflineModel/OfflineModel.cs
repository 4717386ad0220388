// Stand-in for the OfflineModel.Shared namespace (plugin stand-in): the scripts only import it (UIRootMediator.cs) and
// use none of its types, so it holds one internal placeholder.
namespace OfflineModel.Shared
{
    internal static class Placeholder
    {
    }
}
