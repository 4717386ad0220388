// Stand-in for the AS.WebSocket namespace (plugin stand-in): the scripts only import it (AppMain/HotKeyManager.cs)
// and use none of its types, so it holds one internal placeholder.
namespace AS.WebSocket
{
    internal static class Placeholder
    {
    }
}
