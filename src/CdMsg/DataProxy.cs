// The CdMsg.DataProxy namespace: UIRootMediator.cs only imports it and uses none of its types, so it holds one
// internal placeholder.
namespace CdMsg.DataProxy
{
    internal static class Placeholder
    {
    }
}
