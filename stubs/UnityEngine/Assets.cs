// Stand-in for the Unity engine's assets: Resources.Load reads a named asset from a JSON file under
// the Resources folder (a data asset, or a prefab as a GameObject tree), and Instantiate copies a
// hierarchy with its serialized fields, pointing references inside the copy at the copies.
// Own code, written from the game's calls; the file format is this stand-in's own.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class Resources
    {
        public static string folder = Path.Combine(AppContext.BaseDirectory, "Resources");
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        /// <summary>
        /// Unlike Unity, which loads from the built game's packed resources, this parses the path's
        /// .json file under folder once, keeps one asset per path whatever type was asked for, and
        /// returns null when that asset is not of the requested type.
        /// </summary>
        public static Object Load(string path, Type type)
        {
            Object asset;
            if (!loaded.TryGetValue(path, out asset))
            {
                string file = Path.Combine(folder, path + ".json");
                if (!File.Exists(file)) return null;
                JsonDocumentOptions options = new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };
                List<Action> references = new List<Action>();
                using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file), options))
                    asset = AssetReader.Read(doc.RootElement, Path.GetFileName(path), references);
                // Cached before its references are resolved, so two assets may name each other.
                loaded[path] = asset;
                foreach (Action resolve in references) resolve();
            }
            return type.IsInstanceOfType(asset) ? asset : null;
        }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        internal static void Unload() { loaded.Clear(); }
    }

    static class AssetReader
    {
        internal static Object Read(JsonElement root, string name, List<Action> refs)
        {
            if (root.TryGetProperty("class", out JsonElement cls) && !root.TryGetProperty("components", out _))
            {
                Object asset = (Object)Create(Scene.FindType(cls.GetString()));
                asset.name = name;
                if (root.TryGetProperty("fields", out JsonElement fields)) SetFields(asset, fields, null, refs);
                return asset;
            }
            GameObject go = Build(root, null, refs);
            go.name = name;
            return go;
        }

        static object Create(Type type)
        {
            if (type == null) throw new InvalidOperationException("Unknown class in asset");
            return Cloner.New(type);
        }

        static GameObject Build(JsonElement e, Transform parent, List<Action> refs)
        {
            GameObject go = new GameObject(StringOr(e, "name", "GameObject"), false);
            go.tag = StringOr(e, "tag", "Untagged");
            if (e.TryGetProperty("layer", out JsonElement layer)) go.layer = layer.GetInt32();
            if (e.TryGetProperty("active", out JsonElement active)) go.selfActive = active.GetBoolean();
            Transform t = go.transform;
            if (parent != null) t.SetParentLocal(parent);
            if (e.TryGetProperty("position", out JsonElement pos)) t.localPosition = (Vector3)Value(pos, typeof(Vector3), go, refs, null);
            if (e.TryGetProperty("rotation", out JsonElement rot)) t.localRotation = (Quaternion)Value(rot, typeof(Quaternion), go, refs, null);
            if (e.TryGetProperty("scale", out JsonElement scale)) t.localScale = (Vector3)Value(scale, typeof(Vector3), go, refs, null);
            if (e.TryGetProperty("components", out JsonElement comps))
                foreach (JsonElement c in comps.EnumerateArray())
                {
                    Type type = Scene.FindType(c.GetProperty("class").GetString());
                    // An unknown class throws here, whereas Unity keeps the object and reports a
                    // missing script.
                    if (type == null) throw new InvalidOperationException("Unknown component " + c.GetProperty("class").GetString());
                    Component comp = go.GetComponent(type);
                    if (comp == null || type != comp.GetType()) comp = go.AttachComponent((Component)Create(type), false);
                    if (c.TryGetProperty("fields", out JsonElement fields)) SetFields(comp, fields, go, refs);
                }
            if (e.TryGetProperty("children", out JsonElement children))
                foreach (JsonElement child in children.EnumerateArray()) Build(child, t, refs);
            return go;
        }

        static string StringOr(JsonElement e, string prop, string fallback)
        {
            return e.TryGetProperty(prop, out JsonElement v) ? v.GetString() : fallback;
        }

        static void SetFields(object target, JsonElement fields, GameObject context, List<Action> refs)
        {
            foreach (JsonProperty p in fields.EnumerateObject())
            {
                // Any field is set by name, including private ones without SerializeField, and
                // failing that a writable public property; Unity's deserializer sets only
                // serialized fields.
                FieldInfo f = Cloner.FindField(target.GetType(), p.Name);
                if (f != null)
                {
                    object captured = target;
                    f.SetValue(target, Value(p.Value, f.FieldType, context, refs, v => f.SetValue(captured, v)));
                    continue;
                }
                PropertyInfo prop = target.GetType().GetProperty(p.Name);
                // Unity silently drops data for a name the class no longer has; here it throws.
                if (prop == null || !prop.CanWrite) throw new InvalidOperationException("No field " + p.Name + " on " + target.GetType().Name);
                prop.SetValue(target, Value(p.Value, prop.PropertyType, context, refs, v => prop.SetValue(target, v)));
            }
        }

        static float FloatAt(JsonElement a, int i) { return a.GetArrayLength() > i ? a[i].GetSingle() : 0f; }

        static object Value(JsonElement e, Type type, GameObject context, List<Action> refs, Action<object> assignLater)
        {
            if (e.ValueKind == JsonValueKind.Null) return null;
            if (type == typeof(string)) return e.GetString();
            if (type == typeof(bool)) return e.GetBoolean();
            if (type == typeof(int)) return e.GetInt32();
            if (type == typeof(float)) return e.GetSingle();
            if (type == typeof(double)) return e.GetDouble();
            if (type == typeof(long)) return e.GetInt64();
            if (type.IsEnum)
                return e.ValueKind == JsonValueKind.Number ? Enum.ToObject(type, e.GetInt32()) : Enum.Parse(type, e.GetString());
            if (type == typeof(Vector3)) return e.ValueKind == JsonValueKind.Array ? new Vector3(FloatAt(e, 0), FloatAt(e, 1), FloatAt(e, 2)) : new Vector3(e.GetProperty("x").GetSingle(), e.GetProperty("y").GetSingle(), e.GetProperty("z").GetSingle());
            if (type == typeof(Vector2)) return new Vector2(FloatAt(e, 0), FloatAt(e, 1));
            if (type == typeof(Vector4)) return new Vector4(FloatAt(e, 0), FloatAt(e, 1), FloatAt(e, 2), FloatAt(e, 3));
            if (type == typeof(Quaternion)) return e.GetArrayLength() == 4 ? new Quaternion(FloatAt(e, 0), FloatAt(e, 1), FloatAt(e, 2), FloatAt(e, 3)) : Quaternion.Euler(FloatAt(e, 0), FloatAt(e, 1), FloatAt(e, 2));
            if (type == typeof(Color)) return new Color(FloatAt(e, 0), FloatAt(e, 1), FloatAt(e, 2), e.GetArrayLength() > 3 ? FloatAt(e, 3) : 1f);
            if (type == typeof(Rect)) return new Rect(FloatAt(e, 0), FloatAt(e, 1), FloatAt(e, 2), FloatAt(e, 3));
            if (type == typeof(LayerMask)) return (LayerMask)e.GetInt32();
            if (type.IsArray)
            {
                Type element = type.GetElementType();
                Array arr = Array.CreateInstance(element, e.GetArrayLength());
                int i = 0;
                foreach (JsonElement item in e.EnumerateArray())
                {
                    int index = i++;
                    arr.SetValue(Value(item, element, context, refs, v => arr.SetValue(v, index)), index);
                }
                return arr;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type element = type.GetGenericArguments()[0];
                IList list = (IList)Activator.CreateInstance(type);
                foreach (JsonElement item in e.EnumerateArray())
                {
                    int index = list.Add(null);
                    list[index] = Value(item, element, context, refs, v => list[index] = v);
                }
                return list;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                if (e.ValueKind == JsonValueKind.String)
                {
                    string assetName = e.GetString();
                    refs.Add(() => assignLater(Resources.Load(assetName, type)));
                    return null;
                }
                if (e.TryGetProperty("ref", out JsonElement path))
                {
                    GameObject root = context.transform.root.gameObject;
                    string p = path.GetString();
                    refs.Add(() =>
                    {
                        Transform t = p == "" || p == "." ? root.transform : root.transform.Find(p);
                        if (t == null) throw new InvalidOperationException("No object at " + p + " in " + root.name);
                        assignLater(type == typeof(GameObject) ? (object)t.gameObject : type == typeof(Transform) ? t : (object)t.gameObject.GetComponent(type));
                    });
                    return null;
                }
                Object inline = (Object)Create(e.TryGetProperty("class", out JsonElement cls) ? Scene.FindType(cls.GetString()) : type);
                if (e.TryGetProperty("name", out JsonElement n)) inline.name = n.GetString();
                if (e.TryGetProperty("fields", out JsonElement inner)) SetFields(inline, inner, context, refs);
                return inline;
            }
            object obj = Create(e.TryGetProperty("class", out JsonElement sub) ? Scene.FindType(sub.GetString()) : type);
            SetFields(obj, e, context, refs);
            return obj;
        }
    }

    static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly engine = typeof(Object).Assembly;
        static readonly HashSet<Type> bookkeeping = new HashSet<Type> { typeof(Object), typeof(Component), typeof(MonoBehaviour), typeof(GameObject), typeof(Transform) };

        // Like Unity's serializer: the parameterless constructor where there is one, else an object with no constructor run.
        internal static object New(Type type)
        {
            if (type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                return Activator.CreateInstance(type, true);
            return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
        }

        internal static FieldInfo FindField(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, Fields);
                if (f != null) return f;
            }
            return null;
        }

        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            GameObject go = original as GameObject;
            Component comp = original as Component;
            if (go == null && comp == null)
            {
                // Unlike Unity, which copies only serialized data, every field of a plain asset is
                // copied by reference, private and non-serialized ones too.
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                foreach (FieldInfo f in AllFields(original.GetType())) f.SetValue(copy, f.GetValue(original));
                copy.name = original.name + "(Clone)";
                return copy;
            }
            GameObject source = go ?? comp.gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject root = CopyTree(source, null, map);
            root.name = source.name + "(Clone)";
            root.transform.localPosition = position ?? source.transform.position;
            root.transform.localRotation = rotation ?? source.transform.rotation;
            root.transform.localScale = source.transform.localScale;
            foreach (KeyValuePair<Object, Object> pair in map)
                if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
            if (root.activeInHierarchy)
                foreach (Transform t in root.transform.SelfAndDescendants())
                    if (t.gameObject.activeInHierarchy)
                        foreach (Component c in t.gameObject.components.ToArray()) Scene.Wake(c);
            return comp != null ? map[comp] : root;
        }

        static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name, true);
            copy.tag = source.tag;
            copy.layer = source.layer;
            copy.selfActive = source.selfActive;
            map[source] = copy;
            map[source.transform] = copy.transform;
            if (parent != null)
            {
                copy.transform.SetParentLocal(parent);
                copy.transform.localPosition = source.transform.localPosition;
                copy.transform.localRotation = source.transform.localRotation;
                copy.transform.localScale = source.transform.localScale;
            }
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                Component copied = copy.AttachComponent((Component)Activator.CreateInstance(c.GetType(), true), false);
                if (c is Behaviour) ((Behaviour)copied).isEnabled = ((Behaviour)c).isEnabled;
                map[c] = copied;
            }
            foreach (Transform child in source.transform.children) CopyTree(child.gameObject, copy.transform, map);
            return copy;
        }

        static IEnumerable<FieldInfo> AllFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Fields)) yield return f;
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != null && !bookkeeping.Contains(t); t = t.BaseType)
            {
                bool engineType = t.Assembly == engine;
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    if (f.IsInitOnly) continue;
                    if (engineType) f.SetValue(to, Shallow(f.GetValue(from), map));
                    else if (Serialized(f)) f.SetValue(to, Deep(f.GetValue(from), f.FieldType, map, 0));
                }
            }
        }

        static bool Serialized(FieldInfo f)
        {
            if (f.IsNotSerialized || f.IsLiteral) return false;
            if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) return false;
            return SerializableType(f.FieldType);
        }

        static bool SerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && ElementType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return ElementType(t.GetGenericArguments()[0]);
            // Any struct counts as serialized here; Unity serializes a custom struct only when it
            // is marked Serializable.
            if (t.IsValueType) return true;
            return t.IsSerializable && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t) && (t.Namespace == null || !t.Namespace.StartsWith("System"));
        }

        static bool ElementType(Type t)
        {
            return !t.IsArray && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) && SerializableType(t);
        }

        static object Shallow(object value, Dictionary<Object, Object> map)
        {
            Object o = value as Object;
            if (o != null) { Object mapped; return map.TryGetValue(o, out mapped) ? mapped : o; }
            Array arr = value as Array;
            if (arr != null)
            {
                Array copy = (Array)arr.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Shallow(copy.GetValue(i), map), i);
                return copy;
            }
            return value;
        }

        static object Deep(object value, Type type, Dictionary<Object, Object> map, int depth)
        {
            if (value == null) return null;
            Object o = value as Object;
            if (!ReferenceEquals(o, null)) { Object mapped; return map.TryGetValue(o, out mapped) ? mapped : o; }
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || t.IsValueType || value is string) return value;
            if (depth > 7) return null;
            Array arr = value as Array;
            if (arr != null)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) copy.SetValue(Deep(arr.GetValue(i), t.GetElementType(), map, depth + 1), i);
                return copy;
            }
            IList list = value as IList;
            if (list != null)
            {
                IList copy = (IList)Activator.CreateInstance(t);
                foreach (object item in list) copy.Add(Deep(item, null, map, depth + 1));
                return copy;
            }
            object clone = New(t);
            for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
                foreach (FieldInfo f in bt.GetFields(Fields))
                    if (!f.IsInitOnly && Serialized(f)) f.SetValue(clone, Deep(f.GetValue(value), f.FieldType, map, depth + 1));
            return clone;
        }
    }
}
