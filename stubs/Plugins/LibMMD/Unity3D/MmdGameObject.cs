// Stand-in for LibMMD's MmdGameObject (plugin stand-in): the component that shows a PMX model and plays a VMD
// motion on it. LoadModel reads the model file and builds one object per bone (named after it, at its position)
// and a "Model" object whose mesh holds the vertex positions; while Playing, each frame poses the bones and moves
// the vertices by the motion's bone and morph frames, and, after InitAIDrive, by the program's face-capture drive
// (the MmdDrive component: bone rotations from GetBonePoseImage, vertex offsets from CalculateMorphVertexOffset).
// Nothing is drawn: the engine stand-in's renderer is blank. Bones are posed directly (no IK, physics or skinning).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using LibMMD.Model;
using LibMMD.Motion;
using UnityEngine;

namespace LibMMD.Unity3D
{
    public class MmdGameObject : MonoBehaviour
    {
        /// <summary>While true, the motion advances and the pose is written every frame.</summary>
        public bool Playing;

        MmdModel m_Model;
        VmdMotion m_Motion;
        float m_MotionTime;

        Transform[] m_Bones = new Transform[0];
        Vector3[] m_BoneRest = new Vector3[0];
        GameObject m_ModelObject;
        Mesh m_Mesh;
        Vector3[] m_RestVertices = new Vector3[0];
        Vector3[] m_Offsets = new Vector3[0];

        Component m_AIDrive;
        MethodInfo m_MorphOffsets, m_BonePose;

        /// <summary>A new object named name, holding an MmdGameObject with no model yet.</summary>
        public static GameObject CreateGameObject(string name)
        {
            var go = new GameObject(name);
            go.AddComponent<MmdGameObject>();
            return go;
        }

        /// <summary>Reads the PMX file at path and builds its bones and mesh, replacing the model shown before.</summary>
        public void LoadModel(string path)
        {
            MmdModel model = PmxReader.Read(path);
            ReleaseModel();
            m_Model = model;

            m_Bones = new Transform[model.Bones.Length];
            for (int i = 0; i < m_Bones.Length; i++) m_Bones[i] = new GameObject(model.Bones[i].Name).transform;
            m_BoneRest = new Vector3[m_Bones.Length];
            for (int i = 0; i < m_Bones.Length; i++)
            {
                int parent = model.Bones[i].ParentIndex;
                bool hasParent = parent >= 0 && parent < m_Bones.Length && parent != i;
                m_Bones[i].SetParent(hasParent ? m_Bones[parent] : transform, false);
                m_BoneRest[i] = hasParent ? model.Bones[i].Position - model.Bones[parent].Position : model.Bones[i].Position;
                m_Bones[i].localPosition = m_BoneRest[i];
            }

            m_ModelObject = new GameObject("Model");
            m_ModelObject.transform.SetParent(transform, false);
            m_RestVertices = model.Vertices.Select(v => v.Coordinate).ToArray();
            m_Offsets = new Vector3[m_RestVertices.Length];
            m_Mesh = new Mesh { name = model.Name };
            m_Mesh.vertices = m_RestVertices;
            m_Mesh.triangles = model.TriangleIndexes;
            m_ModelObject.AddComponent<SkinnedMeshRenderer>().sharedMesh = m_Mesh;
        }

        /// <summary>Reads the VMD file at path and plays it from its first frame.</summary>
        public void LoadMotion(string path)
        {
            m_Motion = VmdMotion.Read(path);
            m_MotionTime = 0f;
        }

        /// <summary>Shadow settings, for the renderer, which is blank: nothing to keep.</summary>
        public void UpdateConfig(MmdUnityConfig config)
        {
        }

        /// <summary>
        /// Hands the model to the program's face-capture drive: adds its MmdDrive component (a script of the
        /// program, found by name among the loaded assemblies) and calls its Init with the model.
        /// </summary>
        public void InitAIDrive()
        {
            if (m_Model == null) throw new InvalidOperationException("LoadModel first");
            Type type = AppDomain.CurrentDomain.GetAssemblies()
                .Select(a => a.GetType("MmdDrive", false))
                .FirstOrDefault(t => t != null && typeof(Component).IsAssignableFrom(t));
            if (type == null)
            {
                Debug.LogError("MmdGameObject: no MmdDrive script is loaded");
                return;
            }
            m_AIDrive = gameObject.GetComponent(type) ?? gameObject.AddComponent(type);
            m_MorphOffsets = type.GetMethod("CalculateMorphVertexOffset", new[] { typeof(MmdModel), typeof(Vector3[]) });
            m_BonePose = type.GetMethod("GetBonePoseImage", new[] { typeof(MmdModel) });
            Call(type.GetMethod("Init", new[] { typeof(MmdModel) }), m_Model);
        }

        object Call(MethodInfo method, params object[] args)
        {
            try { return method.Invoke(m_AIDrive, args); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw(); throw; }
        }

        void Update()
        {
            if (!Playing || m_Model == null) return;

            float frame = 0f;
            if (m_Motion != null)
            {
                m_MotionTime += Time.deltaTime;
                frame = m_MotionTime * VmdMotion.FramesPerSecond;
                // The motion loops from its first frame after its last one.
                if (m_Motion.LastFrame > 0) frame %= m_Motion.LastFrame;
            }

            // Bones: the motion's translation from rest and rotation, then the drive's rotation on top.
            var rotations = new Quaternion[m_Bones.Length];
            for (int i = 0; i < m_Bones.Length; i++)
            {
                Vector3 move = Vector3.zero;
                Quaternion rot = Quaternion.identity;
                if (m_Motion != null) m_Motion.SampleBone(m_Model.Bones[i].Name, frame, out move, out rot);
                m_Bones[i].localPosition = m_BoneRest[i] + move;
                rotations[i] = rot;
            }
            if (m_AIDrive != null && m_BonePose != null)
            {
                var pose = (Dictionary<int, Quaternion>)Call(m_BonePose, m_Model);
                foreach (var kv in pose)
                    if (kv.Key >= 0 && kv.Key < rotations.Length) rotations[kv.Key] = rotations[kv.Key] * kv.Value;
            }
            for (int i = 0; i < m_Bones.Length; i++) m_Bones[i].localRotation = rotations[i];

            // Vertices: the drive's morph offsets (it clears the array first), plus the motion's morphs.
            if (m_AIDrive != null && m_MorphOffsets != null) Call(m_MorphOffsets, m_Model, m_Offsets);
            else Array.Clear(m_Offsets, 0, m_Offsets.Length);
            if (m_Motion != null)
                for (int i = 0; i < m_Model.Morphs.Length; i++)
                    if (m_Motion.SampleMorph(m_Model.Morphs[i].Name, frame, out float weight))
                        AddMorph(i, weight, 0);
            var vertices = new Vector3[m_RestVertices.Length];
            for (int i = 0; i < vertices.Length; i++) vertices[i] = m_RestVertices[i] + m_Offsets[i];
            m_Mesh.vertices = vertices;
        }

        // Adds a morph's vertex offsets at rate; a group morph adds its members at their rates times rate.
        void AddMorph(int index, float rate, int depth)
        {
            if (Math.Abs(rate) < 1e-7f || index < 0 || index >= m_Model.Morphs.Length || depth > 8) return;
            Morph morph = m_Model.Morphs[index];
            if (morph.Type == Morph.MorphType.MorphTypeGroup)
                foreach (Morph.GroupMorph g in morph.MorphDatas) AddMorph(g.MorphIndex, g.MorphRate * rate, depth + 1);
            else if (morph.Type == Morph.MorphType.MorphTypeVertex)
                foreach (Morph.VertexMorph v in morph.MorphDatas)
                    if (v.VertexIndex >= 0 && v.VertexIndex < m_Offsets.Length) m_Offsets[v.VertexIndex] += v.Offset * rate;
        }

        void ReleaseModel()
        {
            foreach (Transform t in m_Bones) if (t != null && t.parent == transform) DestroyImmediate(t.gameObject);
            if (m_ModelObject != null) DestroyImmediate(m_ModelObject);
            if (m_Mesh != null) Destroy(m_Mesh);
            m_Bones = new Transform[0];
            m_Model = null;
        }

        void OnDestroy()
        {
            if (m_Mesh != null) Destroy(m_Mesh);
        }
    }
}
