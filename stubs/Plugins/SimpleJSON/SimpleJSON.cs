// Stand-in for the SimpleJSON plugin (plugin stand-in): the scripts only import its namespace and use none of its
// types, so it holds one internal placeholder.
namespace SimpleJSON
{
    internal static class Placeholder
    {
    }
}
