// Stand-in for LibMMD's model data (plugin stand-in): the parts of a PMX model that the program reads, filled
// by PmxReader from the model's file: its name, vertices (positions), bones (names, positions, parents) and
// morphs (names, types, and the offsets of group and vertex morphs).
using UnityEngine;

namespace LibMMD.Model
{
    public class MmdModel
    {
        public string Name = "";
        public Vertex[] Vertices = new Vertex[0];
        /// <summary>Vertex indices, three per triangle.</summary>
        public int[] TriangleIndexes = new int[0];
        public Bone[] Bones = new Bone[0];
        public Morph[] Morphs = new Morph[0];
    }

    public class Vertex
    {
        public Vector3 Coordinate;
    }

    public class Bone
    {
        public string Name = "";
        /// <summary>Position in model space.</summary>
        public Vector3 Position;
        /// <summary>Index of the parent bone, -1 for none.</summary>
        public int ParentIndex = -1;
    }

    public class Morph
    {
        /// <summary>The morph types of PMX 2.0 and 2.1, by their number in the file (3 to 7, the UV morphs, are only
        /// read past and need no name).</summary>
        public enum MorphType
        {
            MorphTypeGroup = 0,
            MorphTypeVertex = 1,
            MorphTypeBone = 2,
            MorphTypeMaterial = 8,
            MorphTypeFlip = 9,
            MorphTypeImpulse = 10,
        }

        public abstract class MorphData { }

        /// <summary>A member of a group morph: another morph, applied at MorphRate times the group's rate.</summary>
        public class GroupMorph : MorphData
        {
            public int MorphIndex;
            public float MorphRate;
        }

        /// <summary>A vertex moved by a vertex morph: Offset at full rate.</summary>
        public class VertexMorph : MorphData
        {
            public int VertexIndex;
            public Vector3 Offset;
        }

        public string Name = "";
        public MorphType Type;
        /// <summary>GroupMorph entries for a group morph, VertexMorph entries for a vertex morph; the offsets of the
        /// other types are read past and not kept.</summary>
        public MorphData[] MorphDatas = new MorphData[0];
    }
}
