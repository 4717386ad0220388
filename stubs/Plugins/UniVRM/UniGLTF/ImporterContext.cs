// Stand-in for UniGLTF's ImporterContext (plugin stand-in): reads a binary glTF file (GLB: 12-byte header, JSON
// chunk, BIN chunk) and builds the scene's GameObject tree from its JSON: one object per node with its name,
// parent and transform, and for each node with a mesh a renderer holding the mesh's vertex positions, triangles
// and morph targets (as blend shapes). Materials and textures are not read and nothing is drawn: the engine
// stand-in's renderer is blank. glTF is right-handed and Unity left-handed: the Z axis is mirrored on import.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace UniGLTF
{
    public class ImporterContext
    {
        const uint GlbMagic = 0x46546C67;      // "glTF"
        const uint ChunkJson = 0x4E4F534A;     // "JSON"
        const uint ChunkBin = 0x004E4942;      // "BIN\0"

        /// <summary>The loaded scene's top object; set by Load.</summary>
        public GameObject Root;

        /// <summary>The glTF JSON of the parsed file.</summary>
        protected JObject GLTF { get; private set; }
        byte[] m_Bin;

        /// <summary>The object made for each glTF node, by node index.</summary>
        protected readonly List<Transform> Nodes = new List<Transform>();
        /// <summary>The Unity mesh made for each glTF mesh, by mesh index.</summary>
        protected readonly List<Mesh> Meshes = new List<Mesh>();
        /// <summary>The renderers made by Load, in node order.</summary>
        protected readonly List<Renderer> Renderers = new List<Renderer>();
        Avatar m_Avatar;

        /// <summary>
        /// Reads the GLB container: checks the header (magic, version 2, total length) and takes the JSON chunk
        /// (required, first) and the BIN chunk (optional, second).
        /// </summary>
        public void ParseGlb(byte[] bytes)
        {
            if (bytes == null || bytes.Length < 20) throw new FormatException("GLB: too short");
            if (BitConverter.ToUInt32(bytes, 0) != GlbMagic) throw new FormatException("GLB: bad magic");
            uint version = BitConverter.ToUInt32(bytes, 4);
            if (version != 2) throw new FormatException("GLB: unsupported version " + version);
            uint length = BitConverter.ToUInt32(bytes, 8);
            if (length > bytes.Length) throw new FormatException("GLB: length " + length + " beyond the data (" + bytes.Length + ")");

            string json = null;
            byte[] bin = null;
            int pos = 12;
            while (pos + 8 <= length)
            {
                int chunkLength = (int)BitConverter.ToUInt32(bytes, pos);
                uint chunkType = BitConverter.ToUInt32(bytes, pos + 4);
                pos += 8;
                if (chunkLength < 0 || pos + chunkLength > length) throw new FormatException("GLB: chunk beyond the data");
                if (json == null)
                {
                    if (chunkType != ChunkJson) throw new FormatException("GLB: the first chunk is not JSON");
                    json = Encoding.UTF8.GetString(bytes, pos, chunkLength);
                }
                else if (chunkType == ChunkBin && bin == null)
                {
                    bin = new byte[chunkLength];
                    Buffer.BlockCopy(bytes, pos, bin, 0, chunkLength);
                }
                pos += chunkLength;
            }
            if (json == null) throw new FormatException("GLB: no JSON chunk");
            GLTF = JObject.Parse(json);
            m_Bin = bin;
        }

        /// <summary>
        /// Builds the tree of the parsed file under a new Root: nodes, then meshes with their renderers (hidden
        /// until ShowMeshes), then what the subclass adds.
        /// </summary>
        public void Load()
        {
            if (GLTF == null) throw new InvalidOperationException("ParseGlb first");
            Nodes.Clear();
            Meshes.Clear();
            Renderers.Clear();
            Root = new GameObject("GLTF");

            var nodes = (JArray)GLTF["nodes"] ?? new JArray();
            for (int i = 0; i < nodes.Count; i++)
            {
                var go = new GameObject((string)nodes[i]["name"] ?? ("node_" + i));
                SetTransform(go.transform, (JObject)nodes[i]);
                Nodes.Add(go.transform);
            }
            var hasParent = new bool[nodes.Count];
            for (int i = 0; i < nodes.Count; i++)
                foreach (int c in (JArray)nodes[i]["children"] ?? new JArray())
                {
                    Nodes[c].SetParent(Nodes[i], false);
                    hasParent[c] = true;
                }
            var scenes = (JArray)GLTF["scenes"];
            IEnumerable<int> top = scenes != null && scenes.Count > 0
                ? ((JArray)scenes[(int?)GLTF["scene"] ?? 0]["nodes"] ?? new JArray()).Select(t => (int)t)
                : Enumerable.Range(0, nodes.Count).Where(i => !hasParent[i]);
            foreach (int i in top) Nodes[i].SetParent(Root.transform, false);

            var meshes = (JArray)GLTF["meshes"] ?? new JArray();
            for (int m = 0; m < meshes.Count; m++) Meshes.Add(ReadMesh((JObject)meshes[m], m));

            for (int i = 0; i < nodes.Count; i++)
            {
                int? mesh = (int?)nodes[i]["mesh"];
                if (mesh == null) continue;
                Mesh unityMesh = Meshes[mesh.Value];
                Renderer r;
                if (nodes[i]["skin"] != null || unityMesh.blendShapeCount > 0)
                {
                    var skinned = Nodes[i].gameObject.AddComponent<SkinnedMeshRenderer>();
                    skinned.sharedMesh = unityMesh;
                    r = skinned;
                }
                else
                {
                    Nodes[i].gameObject.AddComponent<MeshFilter>().sharedMesh = unityMesh;
                    r = Nodes[i].gameObject.AddComponent<MeshRenderer>();
                }
                r.enabled = false;
                Renderers.Add(r);
            }

            OnLoadModel();
        }

        /// <summary>Called at the end of Load, when the nodes and meshes are built.</summary>
        protected virtual void OnLoadModel() { }

        /// <summary>Makes the avatar of the loaded model known, so DestroyRootAndResources frees it too.</summary>
        protected void AddAvatar(Avatar avatar) { m_Avatar = avatar; }

        /// <summary>Turns on the renderers, which Load leaves off.</summary>
        public void ShowMeshes()
        {
            foreach (Renderer r in Renderers) r.enabled = true;
        }

        /// <summary>Skinned meshes keep updating when their bounds leave the view.</summary>
        public void EnableUpdateWhenOffscreen()
        {
            foreach (Renderer r in Renderers)
                if (r is SkinnedMeshRenderer skinned) skinned.updateWhenOffscreen = true;
        }

        /// <summary>Destroys the Root with its objects, and the meshes and avatar made for it.</summary>
        public void DestroyRootAndResources()
        {
            if (Root != null) UnityEngine.Object.DestroyImmediate(Root);
            foreach (Mesh m in Meshes) if (m != null) UnityEngine.Object.DestroyImmediate(m);
            Meshes.Clear();
            if (m_Avatar != null) UnityEngine.Object.DestroyImmediate(m_Avatar);
            m_Avatar = null;
        }

        /// <summary>The path of t below Root, as Transform.Find takes it.</summary>
        protected string RelativePath(Transform t)
        {
            var parts = new List<string>();
            for (; t != null && t != Root.transform; t = t.parent) parts.Insert(0, t.name);
            return string.Join("/", parts);
        }

        static void SetTransform(Transform t, JObject node)
        {
            if (node["matrix"] is JArray m && m.Count == 16)
            {
                float[] a = m.Select(v => (float)v).ToArray();   // column-major
                var c0 = new Vector3(a[0], a[1], a[2]);
                var c1 = new Vector3(a[4], a[5], a[6]);
                var c2 = new Vector3(a[8], a[9], a[10]);
                var s = new Vector3(c0.magnitude, c1.magnitude, c2.magnitude);
                t.localPosition = MirrorZ(new Vector3(a[12], a[13], a[14]));
                t.localRotation = MirrorZ(FromAxes(s.x > 0 ? c0 / s.x : Vector3.right, s.y > 0 ? c1 / s.y : Vector3.up, s.z > 0 ? c2 / s.z : Vector3.forward));
                t.localScale = s;
                return;
            }
            if (node["translation"] is JArray tr) t.localPosition = MirrorZ(new Vector3((float)tr[0], (float)tr[1], (float)tr[2]));
            if (node["rotation"] is JArray r) t.localRotation = MirrorZ(new Quaternion((float)r[0], (float)r[1], (float)r[2], (float)r[3]));
            if (node["scale"] is JArray sc) t.localScale = new Vector3((float)sc[0], (float)sc[1], (float)sc[2]);
        }

        // Rotation whose matrix has the given orthonormal columns.
        static Quaternion FromAxes(Vector3 x, Vector3 y, Vector3 z)
        {
            float trace = x.x + y.y + z.z;
            if (trace > 0f)
            {
                float s = Mathf.Sqrt(trace + 1f) * 2f;
                return new Quaternion((y.z - z.y) / s, (z.x - x.z) / s, (x.y - y.x) / s, 0.25f * s);
            }
            if (x.x > y.y && x.x > z.z)
            {
                float s = Mathf.Sqrt(1f + x.x - y.y - z.z) * 2f;
                return new Quaternion(0.25f * s, (y.x + x.y) / s, (z.x + x.z) / s, (y.z - z.y) / s);
            }
            if (y.y > z.z)
            {
                float s = Mathf.Sqrt(1f + y.y - x.x - z.z) * 2f;
                return new Quaternion((y.x + x.y) / s, 0.25f * s, (z.y + y.z) / s, (z.x - x.z) / s);
            }
            float s2 = Mathf.Sqrt(1f + z.z - x.x - y.y) * 2f;
            return new Quaternion((z.x + x.z) / s2, (z.y + y.z) / s2, 0.25f * s2, (x.y - y.x) / s2);
        }

        static Vector3 MirrorZ(Vector3 v) => new Vector3(v.x, v.y, -v.z);
        static Quaternion MirrorZ(Quaternion q) => new Quaternion(-q.x, -q.y, q.z, q.w);

        /// <summary>
        /// One Unity mesh from all primitives of a glTF mesh. Primitives that share one POSITION accessor (and
        /// their morph targets) share the vertices; otherwise the vertices are appended one primitive after another.
        /// Morph targets become blend shapes named by extras.targetNames (of the mesh or its first primitive).
        /// </summary>
        Mesh ReadMesh(JObject mesh, int index)
        {
            var prims = ((JArray)mesh["primitives"] ?? new JArray()).Cast<JObject>().ToList();
            var names = (JArray)mesh["extras"]?["targetNames"] ?? (JArray)prims.FirstOrDefault()?["extras"]?["targetNames"];
            int targetCount = prims.Count == 0 ? 0 : prims.Max(p => ((JArray)p["targets"])?.Count ?? 0);
            bool shared = prims.Count > 0 && prims.All(p => (int?)p["attributes"]?["POSITION"] == (int?)prims[0]["attributes"]?["POSITION"]);

            var vertices = new List<Vector3>();
            var triangles = new List<int>();
            var deltas = new List<Vector3>[targetCount];
            for (int t = 0; t < targetCount; t++) deltas[t] = new List<Vector3>();

            for (int p = 0; p < prims.Count; p++)
            {
                JObject prim = prims[p];
                int offset = shared ? 0 : vertices.Count;
                int count;
                if (!shared || p == 0)
                {
                    Vector3[] pos = ReadVec3((int)prim["attributes"]["POSITION"]);
                    count = pos.Length;
                    vertices.AddRange(pos.Select(MirrorZ));
                    var targets = (JArray)prim["targets"];
                    for (int t = 0; t < targetCount; t++)
                    {
                        int? acc = targets != null && t < targets.Count ? (int?)targets[t]["POSITION"] : null;
                        deltas[t].AddRange(acc != null ? ReadVec3(acc.Value).Select(MirrorZ) : new Vector3[count]);
                    }
                }
                else count = vertices.Count;

                int[] idx = prim["indices"] != null ? ReadInts((int)prim["indices"]) : Enumerable.Range(0, count).ToArray();
                // Mirroring one axis flips the winding: each triangle is written in reverse order.
                for (int k = 0; k + 2 < idx.Length; k += 3)
                {
                    triangles.Add(offset + idx[k]);
                    triangles.Add(offset + idx[k + 2]);
                    triangles.Add(offset + idx[k + 1]);
                }
            }

            var result = new Mesh { name = (string)mesh["name"] ?? ("mesh_" + index) };
            result.vertices = vertices.ToArray();
            result.triangles = triangles.ToArray();
            for (int t = 0; t < targetCount; t++)
            {
                string name = names != null && t < names.Count ? (string)names[t] : t.ToString();
                result.AddBlendShapeFrame(name, 100f, deltas[t].ToArray(), null, null);
            }
            return result;
        }

        // The bytes of a buffer view: the BIN chunk for buffer 0 without a uri, or a base64 data uri.
        ArraySegment<byte> BufferView(int viewIndex, out int stride)
        {
            var view = (JObject)GLTF["bufferViews"][viewIndex];
            int buffer = (int)view["buffer"];
            string uri = (string)GLTF["buffers"][buffer]["uri"];
            byte[] data;
            if (uri == null)
            {
                if (m_Bin == null) throw new FormatException("glTF: buffer " + buffer + " has no data");
                data = m_Bin;
            }
            else if (uri.StartsWith("data:") && uri.Contains(";base64,"))
                data = Convert.FromBase64String(uri.Substring(uri.IndexOf(";base64,") + 8));
            else
                throw new NotSupportedException("glTF: external buffer " + uri);
            stride = (int?)view["byteStride"] ?? 0;
            return new ArraySegment<byte>(data, (int?)view["byteOffset"] ?? 0, (int)view["byteLength"]);
        }

        static int ComponentSize(int componentType)
        {
            switch (componentType)
            {
                case 5120: case 5121: return 1;
                case 5122: case 5123: return 2;
                case 5125: case 5126: return 4;
                default: throw new FormatException("glTF: component type " + componentType);
            }
        }

        static double ReadComponent(byte[] b, int at, int componentType, bool normalized)
        {
            switch (componentType)
            {
                case 5126: return BitConverter.ToSingle(b, at);
                case 5120: return normalized ? Math.Max((sbyte)b[at] / 127.0, -1.0) : (sbyte)b[at];
                case 5121: return normalized ? b[at] / 255.0 : b[at];
                case 5122: return normalized ? Math.Max(BitConverter.ToInt16(b, at) / 32767.0, -1.0) : BitConverter.ToInt16(b, at);
                case 5123: return normalized ? BitConverter.ToUInt16(b, at) / 65535.0 : BitConverter.ToUInt16(b, at);
                case 5125: return BitConverter.ToUInt32(b, at);
                default: throw new FormatException("glTF: component type " + componentType);
            }
        }

        // The values of an accessor, `width` numbers per element, with its sparse substitutions applied.
        double[] ReadAccessor(int accessorIndex, int width)
        {
            var acc = (JObject)GLTF["accessors"][accessorIndex];
            int count = (int)acc["count"];
            int type = (int)acc["componentType"];
            bool normalized = (bool?)acc["normalized"] ?? false;
            int size = ComponentSize(type);
            var values = new double[count * width];
            if (acc["bufferView"] != null)
            {
                ArraySegment<byte> seg = BufferView((int)acc["bufferView"], out int stride);
                if (stride == 0) stride = size * width;
                int start = seg.Offset + ((int?)acc["byteOffset"] ?? 0);
                for (int i = 0; i < count; i++)
                    for (int c = 0; c < width; c++)
                        values[i * width + c] = ReadComponent(seg.Array, start + i * stride + c * size, type, normalized);
            }
            if (acc["sparse"] is JObject sparse)
            {
                int n = (int)sparse["count"];
                var ind = (JObject)sparse["indices"];
                var val = (JObject)sparse["values"];
                ArraySegment<byte> iseg = BufferView((int)ind["bufferView"], out _);
                ArraySegment<byte> vseg = BufferView((int)val["bufferView"], out _);
                int itype = (int)ind["componentType"], isize = ComponentSize(itype);
                int istart = iseg.Offset + ((int?)ind["byteOffset"] ?? 0);
                int vstart = vseg.Offset + ((int?)val["byteOffset"] ?? 0);
                for (int k = 0; k < n; k++)
                {
                    int at = (int)ReadComponent(iseg.Array, istart + k * isize, itype, false);
                    for (int c = 0; c < width; c++)
                        values[at * width + c] = ReadComponent(vseg.Array, vstart + (k * width + c) * size, type, normalized);
                }
            }
            return values;
        }

        Vector3[] ReadVec3(int accessorIndex)
        {
            double[] f = ReadAccessor(accessorIndex, 3);
            var v = new Vector3[f.Length / 3];
            for (int i = 0; i < v.Length; i++) v[i] = new Vector3((float)f[i * 3], (float)f[i * 3 + 1], (float)f[i * 3 + 2]);
            return v;
        }

        int[] ReadInts(int accessorIndex) => ReadAccessor(accessorIndex, 1).Select(d => (int)d).ToArray();
    }
}
