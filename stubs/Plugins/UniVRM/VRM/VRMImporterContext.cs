// Stand-in for UniVRM's VRMImporterContext (plugin stand-in): after the glTF tree is built, reads the VRM 0.x
// extension (extensions.VRM) of the file: the humanoid bones become the Animator's human avatar on the root, and
// the blend-shape groups become the clips of a VRMBlendShapeProxy on the root. The other parts of the extension
// (first person, look-at, spring bones, material properties) are not read.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using UniGLTF;
using UnityEngine;

namespace VRM
{
    public class VRMImporterContext : ImporterContext
    {
        protected override void OnLoadModel()
        {
            var vrm = GLTF["extensions"]?["VRM"] as JObject;
            if (vrm == null) throw new FormatException("VRM: the file has no VRM extension");

            string title = (string)vrm["meta"]?["title"];
            if (!string.IsNullOrEmpty(title)) Root.name = title;

            LoadHumanoid(vrm["humanoid"] as JObject);
            LoadBlendShapes(vrm["blendShapeMaster"] as JObject);
        }

        // humanoid.humanBones: [{ "bone": "leftUpperLeg", "node": 5 }, ...]. The bone names are Unity's human
        // bone names with a lower-case first letter.
        void LoadHumanoid(JObject humanoid)
        {
            var bones = ((JArray)humanoid?["humanBones"] ?? new JArray())
                .Where(b => b["bone"] != null && (int?)b["node"] is int n && n >= 0 && n < Nodes.Count)
                .Select(b =>
                {
                    string bone = (string)b["bone"];
                    return new HumanBone
                    {
                        humanName = char.ToUpperInvariant(bone[0]) + bone.Substring(1),
                        boneName = Nodes[(int)b["node"]].name,
                    };
                })
                .ToArray();
            Avatar avatar = AvatarBuilder.BuildHumanAvatar(Root, new HumanDescription { human = bones });
            avatar.name = Root.name;
            AddAvatar(avatar);
            Root.AddComponent<Animator>().avatar = avatar;
        }

        // blendShapeMaster.blendShapeGroups: [{ "name", "presetName", "binds": [{ "mesh", "index", "weight" }],
        // "isBinary" }, ...]. A bind names a glTF mesh; it moves the renderer of the first node showing that mesh.
        void LoadBlendShapes(JObject master)
        {
            var avatar = new BlendShapeAvatar();
            foreach (JObject group in (JArray)master?["blendShapeGroups"] ?? new JArray())
            {
                var clip = new BlendShapeClip
                {
                    BlendShapeName = (string)group["name"] ?? "",
                    Preset = ParsePreset((string)group["presetName"]),
                    IsBinary = (bool?)group["isBinary"] ?? false,
                };
                clip.Values = ((JArray)group["binds"] ?? new JArray())
                    .Select(b => new { node = NodeOfMesh((int?)b["mesh"] ?? -1), index = (int?)b["index"] ?? -1, weight = (float?)b["weight"] ?? 0f })
                    .Where(b => b.node != null && b.index >= 0)
                    .Select(b => new BlendShapeBinding { RelativePath = RelativePath(b.node), Index = b.index, Weight = b.weight })
                    .ToArray();
                avatar.Clips.Add(clip);
            }
            Root.AddComponent<VRMBlendShapeProxy>().BlendShapeAvatar = avatar;
        }

        Transform NodeOfMesh(int mesh)
        {
            var nodes = (JArray)GLTF["nodes"];
            if (nodes == null || mesh < 0) return null;
            for (int i = 0; i < nodes.Count; i++)
                if ((int?)nodes[i]["mesh"] == mesh) return Nodes[i];
            return null;
        }

        // presetName is the preset in lower case ("a", "blink_l", "lookup", ...); others are Unknown.
        static BlendShapePreset ParsePreset(string presetName)
        {
            foreach (BlendShapePreset p in Enum.GetValues(typeof(BlendShapePreset)))
                if (string.Equals(p.ToString(), presetName, StringComparison.OrdinalIgnoreCase)) return p;
            return BlendShapePreset.Unknown;
        }
    }
}
