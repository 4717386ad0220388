// The CdMsg.Msg namespace: UIRootMediator.cs only imports it and uses none of its types, so it holds one internal
// placeholder.
namespace CdMsg.Msg
{
    internal static class Placeholder
    {
    }
}
