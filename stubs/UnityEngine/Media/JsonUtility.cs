// Stand-in for Unity's JsonUtility (engine stand-in), on Newtonsoft.Json with Unity's rules: public fields and
// [SerializeField] private fields (base class first), no properties, no dictionaries or other unsupported members,
// nested [Serializable] types, arrays and List<T>; names match exactly; missing JSON members keep field initialisers;
// nulls are written as empty values, as Unity's serializer has no null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    /// <summary>
    /// Writing goes through Newtonsoft.Json with a contract resolver that exposes only the fields
    /// UnitySerialization.Fields picks and turns null values into empty ones. Reading parses the
    /// text to a JObject and fills fields by hand through Populate and Read. Populate skips a
    /// member whose JSON has the wrong shape and leaves its current value in place, and it stops
    /// descending past ten levels.
    /// </summary>
    public static class JsonUtility
    {
        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            Type t = obj.GetType();
            if (UnitySerialization.IsLeaf(t) || obj is IEnumerable) return "{}";
            // A reference loop is dropped from the written text here, while Unity writes nested
            // plain objects down to its depth limit of ten levels; this write path has no depth
            // limit of its own.
            var ser = JsonSerializer.Create(new JsonSerializerSettings
            {
                ContractResolver = UnitySerialization.Resolver,
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                Culture = CultureInfo.InvariantCulture,
                TypeNameHandling = TypeNameHandling.None,
            });
            using (var sw = new StringWriter(CultureInfo.InvariantCulture))
            using (var w = new JsonTextWriter(sw) { Formatting = prettyPrint ? Formatting.Indented : Formatting.None, Indentation = 4 })
            {
                ser.Serialize(w, obj, t);
                w.Flush();
                return sw.ToString();
            }
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (type == null) throw new ArgumentNullException(nameof(type));
            if (string.IsNullOrEmpty(json)) return null;
            if (typeof(Object).IsAssignableFrom(type)) throw new ArgumentException("JsonUtility makes no engine objects such as " + type.Name);
            if (type.IsAbstract || type.IsInterface || UnitySerialization.IsLeaf(type)) throw new ArgumentException("JsonUtility has no fields to fill in " + type.Name);
            JToken root;
            try { root = JToken.Parse(json); }
            catch (JsonReaderException) { throw new ArgumentException("the text is not JSON"); }
            if (!(root is JObject o)) throw new ArgumentException("the JSON is not an object");
            object target = UnitySerialization.Create(type);
            UnitySerialization.Populate(o, target, 0);
            return target;
        }
    }

    internal static class UnitySerialization
    {
        const int MaxDepth = 10;
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();
        static readonly HashSet<Type> s_UnityStructs = new HashSet<Type> { typeof(Vector2), typeof(Vector3), typeof(Vector4), typeof(Quaternion), typeof(Color), typeof(Color32), typeof(Rect) };
        internal static readonly UnityContractResolver Resolver = new UnityContractResolver();

        internal static bool IsLeaf(Type t) => t.IsPrimitive || t.IsEnum || t == typeof(string);
        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        static Type ElementOf(Type t) => t.IsArray ? t.GetElementType() : IsList(t) ? t.GetGenericArguments()[0] : null;

        // What Unity can serialize as a field: leaves, its own value types, one level of array/List, [Serializable] plain types.
        internal static bool Supported(Type t, bool inCollection = false)
        {
            if (IsLeaf(t) || s_UnityStructs.Contains(t)) return true;
            if ((t.IsArray && t.GetArrayRank() == 1) || IsList(t)) return !inCollection && Supported(ElementOf(t), true);
            if (typeof(Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.IsAbstract || t.IsInterface || t.IsGenericTypeDefinition || t.IsPointer || t.IsArray) return false;
            if (typeof(IEnumerable).IsAssignableFrom(t) || Nullable.GetUnderlyingType(t) != null) return false;
            if (t.Namespace != null && t.Namespace.StartsWith("System")) return false;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        internal static FieldInfo[] Fields(Type type)
        {
            lock (s_Fields)
            {
                if (s_Fields.TryGetValue(type, out FieldInfo[] cached)) return cached;
                var chain = new List<Type>();
                for (Type k = type; k != null && k != typeof(object) && k != typeof(ValueType); k = k.BaseType) chain.Insert(0, k);
                var list = new List<FieldInfo>();
                foreach (Type k in chain)
                    foreach (FieldInfo f in k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (!Cloner.IsSerialized(f) || !Supported(f.FieldType) || list.Any(g => g.Name == f.Name)) continue;
                        list.Add(f);
                    }
                return s_Fields[type] = list.ToArray();
            }
        }

        internal static object Create(Type t)
        {
            if (t.IsValueType) return Activator.CreateInstance(t);
            if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                return Activator.CreateInstance(t, true);
            return FormatterServices.GetUninitializedObject(t);
        }

        // Unity writes no nulls: a missing string, collection or nested object comes out empty.
        internal static object EmptyFor(Type t, Type declaring)
        {
            if (t == typeof(string)) return "";
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            if (IsList(t)) return Activator.CreateInstance(t);
            if (!t.IsValueType && t != declaring) return Create(t);
            return null;
        }

        internal static void Populate(JObject o, object target, int depth)
        {
            if (depth > MaxDepth) return;
            Type t = target.GetType();
            foreach (FieldInfo f in Fields(t))
            {
                if (!o.TryGetValue(f.Name, out JToken tok) || tok.Type == JTokenType.Null || tok.Type == JTokenType.Undefined) continue;
                try
                {
                    object v = Read(tok, f.FieldType, f.GetValue(target), depth + 1);
                    f.SetValue(target, v);
                }
                catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException || e is ArgumentException || e is JsonException) { }
            }
        }
        static void PopulateRect(JObject o, ref Rect r)
        {
            if (o.TryGetValue("x", out JToken x)) r.x = x.ToObject<float>();
            if (o.TryGetValue("y", out JToken y)) r.y = y.ToObject<float>();
            if (o.TryGetValue("width", out JToken w)) r.width = w.ToObject<float>();
            if (o.TryGetValue("height", out JToken h)) r.height = h.ToObject<float>();
        }

        static object Read(JToken tok, Type t, object existing, int depth)
        {
            if (t == typeof(string))
            {
                if (tok is JValue jv && tok.Type != JTokenType.Null) return Convert.ToString(jv.Value, CultureInfo.InvariantCulture);
                throw new FormatException();
            }
            if (t.IsEnum)
            {
                if (tok.Type == JTokenType.Integer) return Enum.ToObject(t, tok.ToObject<long>());
                if (tok.Type == JTokenType.String) return Enum.Parse(t, (string)tok);
                throw new FormatException();
            }
            if (t.IsPrimitive)
            {
                if (!(tok is JValue)) throw new FormatException();
                return tok.ToObject(t);
            }
            if (t == typeof(Rect))
            {
                if (!(tok is JObject ro)) throw new FormatException();
                var r = existing is Rect er ? er : new Rect();
                PopulateRect(ro, ref r);
                return r;
            }
            Type elem = ElementOf(t);
            if (elem != null)
            {
                if (!(tok is JArray arr)) throw new FormatException();
                var items = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(elem));
                foreach (JToken item in arr)
                {
                    object v;
                    try { v = item.Type == JTokenType.Null ? null : Read(item, elem, null, depth + 1); }
                    catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException || e is ArgumentException || e is JsonException) { v = null; }
                    if (v == null) v = elem.IsValueType ? Activator.CreateInstance(elem) : EmptyFor(elem, null);
                    items.Add(v);
                }
                if (!t.IsArray) return items;
                Array a = Array.CreateInstance(elem, items.Count);
                items.CopyTo(a, 0);
                return a;
            }
            if (!(tok is JObject o)) throw new FormatException();
            object target = existing ?? Create(t);
            Populate(o, target, depth);
            return target;
        }
    }

    internal sealed class UnityContractResolver : DefaultContractResolver
    {
        public UnityContractResolver() { IgnoreSerializableInterface = true; IgnoreSerializableAttribute = true; }

        protected override List<MemberInfo> GetSerializableMembers(Type objectType)
        {
            if (objectType == typeof(Rect))
                return new[] { "x", "y", "width", "height" }.Select(n => (MemberInfo)typeof(Rect).GetProperty(n)).ToList();
            return UnitySerialization.Fields(objectType).Cast<MemberInfo>().ToList();
        }

        protected override JsonObjectContract CreateObjectContract(Type objectType)
        {
            JsonObjectContract c = base.CreateObjectContract(objectType);
            c.Converter = null;
            c.ItemConverter = null;
            c.ExtensionDataGetter = null;
            c.ExtensionDataSetter = null;
            return c;
        }

        protected override JsonContract CreateContract(Type objectType)
        {
            // Nested plain types are always written field by field, whatever Newtonsoft attributes or interfaces they carry.
            if (!UnitySerialization.IsLeaf(objectType) && !objectType.IsArray && !(objectType.IsGenericType && objectType.GetGenericTypeDefinition() == typeof(List<>))
                && !typeof(IEnumerable).IsAssignableFrom(objectType) && objectType != typeof(object))
                return CreateObjectContract(objectType);
            JsonContract c = base.CreateContract(objectType);
            c.Converter = null;
            return c;
        }

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            JsonProperty p = base.CreateProperty(member, memberSerialization);
            p.PropertyName = member.Name;
            p.Ignored = false;
            p.Readable = true;
            p.Writable = true;
            p.Converter = null;
            p.ItemConverter = null;
            p.NullValueHandling = null;
            p.DefaultValueHandling = null;
            p.ShouldSerialize = null;
            p.TypeNameHandling = null;
            p.Order = null;
            if (member is FieldInfo f) p.ValueProvider = new NoNullValueProvider(p.ValueProvider, f.FieldType, f.DeclaringType);
            return p;
        }

        sealed class NoNullValueProvider : IValueProvider
        {
            readonly IValueProvider m_Inner;
            readonly Type m_Type, m_Declaring;
            public NoNullValueProvider(IValueProvider inner, Type type, Type declaring) { m_Inner = inner; m_Type = type; m_Declaring = declaring; }
            public object GetValue(object target) => m_Inner.GetValue(target) ?? UnitySerialization.EmptyFor(m_Type, m_Declaring);
            public void SetValue(object target, object value) => m_Inner.SetValue(target, value);
        }
    }
}
