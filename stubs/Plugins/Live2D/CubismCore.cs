// Stand-in for the Live2D Cubism SDK's core components (plugin stand-in): the model component and its parameters,
// parts and drawables, as the scripts read and write them. The SDK keeps these values in its native core, which
// also draws the model; here the renderer is a plain stand-in, so the components only hold their values. A model
// is built from its *.model3.json by Live2D.Cubism.Framework.Json.CubismModel3Json.ToModel: one child object per
// parameter under "Parameters" and per part under "Parts", the object's name being the id.
//
// What comes from the model's files and what is a plain default (the binary *.moc3 is not read):
// - parameter and part ids: from the files the model3.json names (see CubismModel3Json);
// - a parameter's range: 0..1, widened to every value that the model's own motion files give it; its default
//   and starting value: 0;
// - drawables: none (their meshes live in the moc);
// - canvas: 1 pixel high at 1 pixel per unit (the canvas data lives in the moc).
using System.Collections.Generic;
using UnityEngine;

namespace Live2D.Cubism.Core
{
    /// <summary>
    /// The model's root component: its parameters, parts, drawables and canvas.
    /// </summary>
    public sealed class CubismModel : MonoBehaviour
    {
        CubismParameter[] m_Parameters;
        CubismPart[] m_Parts;
        CubismDrawable[] m_Drawables;
        CubismCanvasInformation m_CanvasInformation;

        /// <summary>
        /// The parameters, from the children of the "Parameters" child, in order.
        /// </summary>
        public CubismParameter[] Parameters => m_Parameters ?? (m_Parameters = Collect<CubismParameter>("Parameters"));

        /// <summary>
        /// The parts, from the children of the "Parts" child, in order.
        /// </summary>
        public CubismPart[] Parts => m_Parts ?? (m_Parts = Collect<CubismPart>("Parts"));

        /// <summary>
        /// The drawables, from the children of the "Drawables" child, in order.
        /// </summary>
        public CubismDrawable[] Drawables => m_Drawables ?? (m_Drawables = Collect<CubismDrawable>("Drawables"));

        /// <summary>
        /// The size of the model's canvas.
        /// </summary>
        public CubismCanvasInformation CanvasInformation => m_CanvasInformation ?? (m_CanvasInformation = new CubismCanvasInformation(1f, 1f));

        /// <summary>
        /// The scripts call it after resetting the parameters; nothing reads a saved state, so none is kept.
        /// </summary>
        public void Save()
        {
        }

        T[] Collect<T>(string childName) where T : Component
        {
            Transform holder = transform.Find(childName);
            var list = new List<T>();
            if (holder != null)
            {
                for (int i = 0; i < holder.childCount; i++)
                {
                    T c = holder.GetChild(i).GetComponent<T>();
                    if (c != null) list.Add(c);
                }
            }
            return list.ToArray();
        }
    }

    /// <summary>
    /// One model parameter; its id is the object's name.
    /// </summary>
    public sealed class CubismParameter : MonoBehaviour
    {
        [SerializeField] float m_MinimumValue;
        [SerializeField] float m_MaximumValue = 1f;
        [SerializeField] float m_DefaultValue;

        /// <summary>
        /// The current value (not clamped to the range).
        /// </summary>
        public float Value;

        public string Id => name;
        public float MinimumValue => m_MinimumValue;
        public float MaximumValue => m_MaximumValue;
        public float DefaultValue => m_DefaultValue;

        internal void Init(float minimum, float maximum, float defaultValue)
        {
            m_MinimumValue = minimum;
            m_MaximumValue = maximum;
            m_DefaultValue = defaultValue;
            Value = defaultValue;
        }
    }

    /// <summary>
    /// One model part; its id is the object's name.
    /// </summary>
    public sealed class CubismPart : MonoBehaviour
    {
    }

    /// <summary>
    /// One drawable mesh of the model; its id is the object's name.
    /// </summary>
    public sealed class CubismDrawable : MonoBehaviour
    {
    }

    /// <summary>
    /// The model's canvas: its height in pixels and how many pixels make one world unit.
    /// </summary>
    public sealed class CubismCanvasInformation
    {
        public CubismCanvasInformation(float canvasHeight, float pixelsPerUnit)
        {
            CanvasHeight = canvasHeight;
            PixelsPerUnit = pixelsPerUnit;
        }

        public float CanvasHeight { get; }
        public float PixelsPerUnit { get; }
    }

    public static class ComponentExtensionMethods
    {
        /// <summary>
        /// The model the component belongs to: on its own object, or with includeParents on the nearest parent
        /// that has one; null when there is none.
        /// </summary>
        public static CubismModel FindCubismModel(this Component self, bool includeParents = false)
        {
            if (self == null) return null;
            CubismModel model = self.GetComponent<CubismModel>();
            if (model == null && includeParents) model = self.GetComponentInParent<CubismModel>();
            return model;
        }
    }

    public static class ArrayExtensionMethods
    {
        /// <summary>
        /// The parameter with the given id, or null when the model has none.
        /// </summary>
        public static CubismParameter FindById(this CubismParameter[] self, string id)
        {
            if (self == null) return null;
            foreach (CubismParameter p in self)
                if (p != null && p.Id == id) return p;
            return null;
        }
    }
}
