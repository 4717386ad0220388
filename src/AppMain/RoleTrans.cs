using System;
using UnityEngine;

namespace AppMain
{
    /// <summary>
    /// The saved framing of one role, keyed by the role's id (SceneData.data.cache.roleIndex): for 3D and Live2D
    /// roles the view camera's position, angles and orthographic size; for a talking head the image's position
    /// and scale.
    /// </summary>
    [Serializable]
    public class RoleTrans
    {
        public string id;

        public Vector3 playerPos;

        public Vector3 playerAng;

        public float playerSize;

        /// <summary>
        /// Size of a talking head's image; 1 is its base size.
        /// </summary>
        public float playerScale = 1;

        public RoleTrans()
        {
        }

        public RoleTrans(string id, Vector3 pos, Vector3 ang, float size, float scale)
        {
            this.id = id;
            playerPos = pos;
            playerAng = ang;
            playerSize = size;
            playerScale = scale;
        }
    }
}
