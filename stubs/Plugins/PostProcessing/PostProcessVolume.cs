// Stand-in for the Post Processing package's volume (plugin stand-in): a component that blends its profile's
// screen effects in by its weight. The effects are drawn by the renderer, which is a plain stand-in here, so the
// volume holds its weight (0 = no effect, 1 = full effect).
namespace UnityEngine.Rendering.PostProcessing
{
    public sealed class PostProcessVolume : MonoBehaviour
    {
        public float weight = 1f;
    }
}
