// Stand-in for the Live2D Cubism SDK's model3.json loader (plugin stand-in): LoadAtPath reads a *.model3.json and
// ToModel builds the model object from the files it names (see CubismCore.cs for the object's layout).
// The moc3 must exist (the SDK cannot build a model without it) but, being binary, it is not read; the ids come
// from the JSON files:
// - parameters: the display info (*.cdi3.json "Parameters"), then the model3.json "Groups" of target Parameter,
//   the physics inputs and outputs (*.physics3.json), the expressions (*.exp3.json "Parameters") and the motion
//   curves of target Parameter (*.motion3.json), in that order, each id once;
// - parts: the display info "Parts", the model3.json "Groups" of target Part, the pose groups and their links
//   (*.pose3.json) and the motion curves of target PartOpacity;
// - a parameter's range is 0..1 widened to every value the model's motion curves give it; default 0.
// A model3.json that names a physics file gets a CubismPhysicsController on the model root.
using System;
using System.Collections.Generic;
using System.IO;
using Live2D.Cubism.Core;
using Live2D.Cubism.Framework.Physics;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Live2D.Cubism.Framework.Json
{
    public sealed class CubismModel3Json
    {
        JObject m_Json;
        string m_AssetPath;   // the model3.json read; the files it names are relative to its folder

        /// <summary>
        /// Reads the model3.json at the path; null when there is no such file.
        /// </summary>
        public static CubismModel3Json LoadAtPath(string assetPath)
        {
            if (string.IsNullOrEmpty(assetPath) || !File.Exists(assetPath))
            {
                Debug.LogError("[Cubism] model3.json not found: " + assetPath);
                return null;
            }
            return new CubismModel3Json { m_AssetPath = assetPath, m_Json = JObject.Parse(File.ReadAllText(assetPath)) };
        }

        /// <summary>
        /// Builds the model object; null when the moc file it names is missing.
        /// </summary>
        public CubismModel ToModel()
        {
            JObject refs = m_Json["FileReferences"] as JObject ?? new JObject();
            string moc = FilePath((string)refs["Moc"]);
            if (moc == null || !File.Exists(moc))
            {
                Debug.LogError("[Cubism] moc file not found: " + moc);
                return null;
            }

            var parameters = new List<string>();
            var parts = new List<string>();
            var ranges = new Dictionary<string, Vector2>();

            JObject cdi = ReadJson((string)refs["DisplayInfo"]);
            if (cdi != null)
            {
                AddIds(parameters, cdi["Parameters"]);
                AddIds(parts, cdi["Parts"]);
            }

            if (m_Json["Groups"] is JArray groups)
            {
                foreach (JToken g in groups)
                {
                    string target = (string)g["Target"];
                    List<string> into = target == "Parameter" ? parameters : target == "Part" ? parts : null;
                    if (into != null && g["Ids"] is JArray ids)
                        foreach (JToken id in ids) Add(into, (string)id);
                }
            }

            JObject physics = ReadJson((string)refs["Physics"]);
            if (physics?["PhysicsSettings"] is JArray settings)
            {
                foreach (JToken s in settings)
                {
                    if (s["Input"] is JArray inputs)
                        foreach (JToken i in inputs) AddTarget(parameters, i["Source"]);
                    if (s["Output"] is JArray outputs)
                        foreach (JToken o in outputs) AddTarget(parameters, o["Destination"]);
                }
            }

            if (refs["Expressions"] is JArray expressions)
            {
                foreach (JToken e in expressions)
                {
                    JObject exp = ReadJson((string)e["File"]);
                    if (exp != null) AddIds(parameters, exp["Parameters"]);
                }
            }

            JObject pose = ReadJson((string)refs["Pose"]);
            if (pose?["Groups"] is JArray poseGroups)
            {
                foreach (JToken g in poseGroups)
                {
                    if (!(g is JArray members)) continue;
                    foreach (JToken m in members)
                    {
                        Add(parts, (string)m["Id"]);
                        if (m["Link"] is JArray links)
                            foreach (JToken l in links) Add(parts, (string)l);
                    }
                }
            }

            if (refs["Motions"] is JObject motionGroups)
            {
                foreach (var group in motionGroups)
                {
                    if (!(group.Value is JArray motions)) continue;
                    foreach (JToken m in motions)
                    {
                        string file = FilePath((string)m["File"]);
                        if (file == null || !File.Exists(file)) continue;
                        CubismMotion3Json motion = CubismMotion3Json.LoadFrom(File.ReadAllText(file));
                        if (motion?.Curves == null) continue;
                        foreach (CubismMotion3Json.SerializableCurve curve in motion.Curves)
                        {
                            if (curve.Target == "Parameter")
                            {
                                Add(parameters, curve.Id);
                                Widen(ranges, curve);
                            }
                            else if (curve.Target == "PartOpacity")
                            {
                                Add(parts, curve.Id);
                            }
                        }
                    }
                }
            }

            string fileName = Path.GetFileName(m_AssetPath);
            string modelName = fileName.EndsWith(".model3.json", StringComparison.OrdinalIgnoreCase)
                ? fileName.Substring(0, fileName.Length - ".model3.json".Length)
                : Path.GetFileNameWithoutExtension(fileName);

            var root = new GameObject(modelName);
            Transform parameterHolder = new GameObject("Parameters").transform;
            parameterHolder.SetParent(root.transform, false);
            foreach (string id in parameters)
            {
                var go = new GameObject(id);
                go.transform.SetParent(parameterHolder, false);
                Vector2 range = ranges.TryGetValue(id, out Vector2 r) ? r : new Vector2(0f, 1f);
                go.AddComponent<CubismParameter>().Init(range.x, range.y, 0f);
            }
            Transform partHolder = new GameObject("Parts").transform;
            partHolder.SetParent(root.transform, false);
            foreach (string id in parts)
            {
                var go = new GameObject(id);
                go.transform.SetParent(partHolder, false);
                go.AddComponent<CubismPart>();
            }
            new GameObject("Drawables").transform.SetParent(root.transform, false);

            CubismModel model = root.AddComponent<CubismModel>();
            if (physics != null) root.AddComponent<CubismPhysicsController>();
            return model;
        }

        // A path named in the model3.json, taken relative to its folder.
        string FilePath(string relative)
        {
            if (string.IsNullOrEmpty(relative)) return null;
            return Path.Combine(Path.GetDirectoryName(Path.GetFullPath(m_AssetPath)), relative);
        }

        JObject ReadJson(string relative)
        {
            string path = FilePath(relative);
            if (path == null || !File.Exists(path)) return null;
            return JObject.Parse(File.ReadAllText(path));
        }

        static void Add(List<string> list, string id)
        {
            if (!string.IsNullOrEmpty(id) && !list.Contains(id)) list.Add(id);
        }

        static void AddIds(List<string> list, JToken entries)
        {
            if (entries is JArray array)
                foreach (JToken e in array) Add(list, (string)e["Id"]);
        }

        static void AddTarget(List<string> list, JToken reference)
        {
            if (reference != null && (string)reference["Target"] == "Parameter") Add(list, (string)reference["Id"]);
        }

        // Widens the parameter's range (starting at 0..1) to the values of the curve's points.
        static void Widen(Dictionary<string, Vector2> ranges, CubismMotion3Json.SerializableCurve curve)
        {
            Vector2 range = ranges.TryGetValue(curve.Id, out Vector2 r) ? r : new Vector2(0f, 1f);
            foreach (Keyframe k in CubismMotion3Json.ToKeys(curve.Segments))
            {
                range.x = Mathf.Min(range.x, k.value);
                range.y = Mathf.Max(range.y, k.value);
            }
            ranges[curve.Id] = range;
        }
    }
}
