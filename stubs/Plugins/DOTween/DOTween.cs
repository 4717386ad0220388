// Stand-in for the DOTween plugin (plugin stand-in): the scripts in the build so far only import DG.Tweening and use
// none of its types, so it holds one internal placeholder until a script that tweens comes in.
namespace DG.Tweening
{
    internal static class Placeholder
    {
    }
}
