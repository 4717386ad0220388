// Stand-in for UniVRM's blend-shape data (plugin stand-in): the presets, keys, clips and avatar that the VRM
// importer makes from the VRM extension's blendShapeMaster.blendShapeGroups.
using System;
using System.Collections.Generic;

namespace VRM
{
    /// <summary>The presetName values of a VRM 0.x blend-shape group that the scripts look for; a group with another
    /// presetName is Unknown, named by its name.</summary>
    public enum BlendShapePreset
    {
        Unknown, A, U,
        LookUp, LookDown, LookLeft, LookRight, Blink_L, Blink_R,
    }

    /// <summary>
    /// Names one clip of a proxy: a preset clip by its preset, an Unknown (custom) clip by its name.
    /// </summary>
    public struct BlendShapeKey : IEquatable<BlendShapeKey>
    {
        public readonly string Name;
        public readonly BlendShapePreset Preset;

        public BlendShapeKey(string name, BlendShapePreset preset)
        {
            Name = name ?? "";
            Preset = preset;
        }

        public bool Equals(BlendShapeKey other) =>
            Preset == other.Preset && (Preset != BlendShapePreset.Unknown || Name == other.Name);
        public override bool Equals(object obj) => obj is BlendShapeKey k && Equals(k);
        public override int GetHashCode() => Preset == BlendShapePreset.Unknown ? (Name ?? "").GetHashCode() : (int)Preset;
    }

    /// <summary>One blend shape of one renderer that a clip moves: the renderer's path below the model's root,
    /// the shape's index in its mesh and the weight (0..100) at full clip value.</summary>
    [Serializable]
    public struct BlendShapeBinding
    {
        public string RelativePath;
        public int Index;
        public float Weight;
    }

    /// <summary>One blend-shape group of the model: its name, preset and the shapes it moves.</summary>
    public class BlendShapeClip
    {
        public string BlendShapeName = "";
        public BlendShapePreset Preset;
        public BlendShapeBinding[] Values = new BlendShapeBinding[0];
        /// <summary>A binary clip is either off or fully on (at values above one half).</summary>
        public bool IsBinary;

        public BlendShapeKey Key => new BlendShapeKey(BlendShapeName, Preset);
    }

    /// <summary>The model's blend-shape clips, in file order.</summary>
    public class BlendShapeAvatar
    {
        public List<BlendShapeClip> Clips = new List<BlendShapeClip>();
    }
}
