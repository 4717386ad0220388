// Stand-in for Unity's serialization: Instantiate copies a tree with its serialized field values (references inside
// the tree point at the copies), and scene or prefab objects get their unset serialized references filled.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public sealed partial class GameObject
    {
        internal void AttachLoaded(Component c) { c.m_GameObject = this; m_Components.Add(c); }
    }

    internal static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly s_Engine = typeof(Object).Assembly;

        internal static bool IsSerialized(FieldInfo f) =>
            !f.IsInitOnly && !f.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(f.FieldType)
            && (f.IsPublic || f.IsDefined(typeof(SerializeField), true));

        static IEnumerable<FieldInfo> CopiedFields(Type t)
        {
            for (Type k = t; k != null && k != typeof(Component) && k != typeof(Object); k = k.BaseType)
                foreach (FieldInfo f in k.GetFields(Fields))
                {
                    if (k.Assembly == s_Engine) { if (!f.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(f.FieldType)) yield return f; }
                    else if (IsSerialized(f)) yield return f;
                }
        }

        internal static Object Clone(Object original, Transform parent, bool worldSpace)
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                // A non-GameObject object is copied memberwise in this stub, so its reference
                // fields stay shared with the original, while Unity makes a serialized deep copy.
                Object copy = original.ShallowCopy();
                copy.m_Destroyed = false;
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            Engine.BeginLoad();
            GameObject root;
            try
            {
                root = CopyTree(source, map);
                root.name += "(Clone)";
                foreach (var pair in map.ToArray())
                    if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
                if (parent != null) root.transform.SetParent(parent, worldSpace);
            }
            finally { Engine.Loading--; }
            if (root.activeInHierarchy) Engine.Activate(root);
            return original is GameObject ? root : map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name) { m_ActiveSelf = src.m_ActiveSelf, tag = src.tag };
            map[src] = go;
            RectTransform st = (RectTransform)src.transform, dt = (RectTransform)go.transform;
            map[st] = dt;
            dt.localPosition = st.localPosition; dt.localRotation = st.localRotation; dt.localScale = st.localScale;
            dt.anchorMin = st.anchorMin; dt.anchorMax = st.anchorMax; dt.pivot = st.pivot; dt.sizeDelta = st.sizeDelta;
            foreach (Component c in src.m_Components.ToArray())
            {
                if (c is Transform || c.m_Destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.AttachLoaded(copy);
                map[c] = copy;
            }
            foreach (Transform child in src.transform.m_Children.ToArray())
            {
                GameObject cc = CopyTree(child.gameObject, map);
                cc.transform.m_Parent = go.transform;
                go.transform.m_Children.Add(cc.transform);
            }
            return go;
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in CopiedFields(from.GetType()))
                f.SetValue(to, CopyValue(f.GetValue(from), map, 0));
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out Object m) ? m : o;
                case string _: return v;
                // The copy gets a fresh event with no listeners in this stub, while Unity's
                // Instantiate keeps the listeners set in the Inspector.
                case UnityEventBase e: return Activator.CreateInstance(e.GetType(), true);
                case Array a:
                    {
                        Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                        for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                        return copy;
                    }
            }
            Type t = v.GetType();
            if (t.IsValueType || depth > 8) return v;
            if (v is IList list && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(t);
                foreach (object item in list) copy.Add(CopyValue(item, map, depth + 1));
                return copy;
            }
            if (t.IsSerializable && !(v is Delegate) && t.GetConstructor(Type.EmptyTypes) != null)
            {
                object copy = Activator.CreateInstance(t, true);
                for (Type k = t; k != null && k != typeof(object); k = k.BaseType)
                    foreach (FieldInfo f in k.GetFields(Fields)) f.SetValue(copy, CopyValue(f.GetValue(v), map, depth + 1));
                return copy;
            }
            return v;
        }

        // Unity's deserializer leaves no serialized field null: strings are empty, arrays and lists empty, serializable
        // classes made. A reference to a scene object that the scene table does not name becomes a child object named
        // after the field, holding that component.
        internal static void FillSerializedFields(Component c, int depth = 0)
        {
            for (Type k = c.GetType(); k != null && k.Assembly != s_Engine; k = k.BaseType)
                foreach (FieldInfo f in k.GetFields(Fields))
                {
                    if (!IsSerialized(f) || f.GetValue(c) != null) continue;
                    Type t = f.FieldType;
                    if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
                    {
                        if (t.IsAbstract || depth > 3) continue;
                        // Unity leaves an unassigned object reference null; this child object and
                        // its component are made only by this stub.
                        var child = new GameObject(f.Name);
                        child.transform.SetParent(c.transform, false);
                        if (t == typeof(GameObject)) f.SetValue(c, child);
                        else if (typeof(Transform).IsAssignableFrom(t)) f.SetValue(c, child.transform);
                        else
                        {
                            Component added = child.AddComponent(t);
                            f.SetValue(c, added);
                            FillSerializedFields(added, depth + 1);
                        }
                    }
                    else f.SetValue(c, EmptyValue(t, 0));
                }
        }

        static object EmptyValue(Type t, int depth)
        {
            if (t == typeof(string)) return "";
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
            if (t.IsClass && !t.IsAbstract && t.IsSerializable && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
                && t.GetConstructor(Type.EmptyTypes) != null && depth < 4)
            {
                object o = Activator.CreateInstance(t);
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (IsSerialized(f) && f.GetValue(o) == null && !typeof(Object).IsAssignableFrom(f.FieldType))
                        f.SetValue(o, EmptyValue(f.FieldType, depth + 1));
                return o;
            }
            return null;
        }
    }
}
