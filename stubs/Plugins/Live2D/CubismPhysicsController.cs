// Stand-in for the Live2D Cubism SDK's physics controller (plugin stand-in): the component that the SDK puts on a
// model whose model3.json names a *.physics3.json, and that moves the physics outputs each frame. The simulation
// belongs to the SDK's native side, which is a plain stand-in here: the controller holds the strength the scripts
// give it (customScale, 1 = as the physics file says).
using UnityEngine;

namespace Live2D.Cubism.Framework.Physics
{
    public sealed class CubismPhysicsController : MonoBehaviour
    {
        /// <summary>
        /// How strongly the physics move the model, as a factor of the physics file's own settings.
        /// </summary>
        public float customScale = 1f;
    }
}
