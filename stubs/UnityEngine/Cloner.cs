// Stand-in for Unity's serialization: Instantiate copies a GameObject with its children and the
// serialized fields of its components (references inside the copy point at the copy), and a newly
// added component gets for its null serialized fields what Unity's scene data would hand it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        const int MaxDepth = 5;
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        static readonly Assembly engine = typeof(Object).Assembly;
        static readonly Stack<Type> filling = new Stack<Type>();

        static FieldInfo[] Fields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var f)) return f;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component)
                 && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(Transform); t = t.BaseType)
                list.AddRange(t.GetFields(All).Where(x => !x.IsInitOnly && !x.IsLiteral && (t.Assembly == engine || Serialized(x))));
            return fieldCache[type] = list.ToArray();
        }

        static bool Serialized(FieldInfo f) =>
            !f.IsStatic && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && SerializableType(f.FieldType);

        static bool SerializableType(Type t)
        {
            // A jagged array passes whenever its innermost element type does, and a list of lists
            // passes the same way on the next line, while Unity serializes neither arrays nor
            // lists whose elements are themselves arrays or lists.
            if (t.IsArray) return t.GetArrayRank() == 1 && SerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return SerializableType(t.GetGenericArguments()[0]);
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.Assembly == engine && t.IsValueType) return true;
            return t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly && !t.IsGenericType;
        }

        // ---- Autofill ----
        internal static void Autofill(Component c)
        {
            var type = c.GetType();
            if (type.Assembly == engine || filling.Count > MaxDepth) return;
            bool placeholders = EngineHost.building || !c.owner.InScene;
            filling.Push(type);
            try
            {
                foreach (var f in Fields(type))
                {
                    if (f.GetValue(c) != null) continue;
                    var ft = f.FieldType;
                    if (ft == typeof(string)) f.SetValue(c, "");
                    else if (ft.IsArray) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(ft));
                    // A field hidden from the inspector was never set in scene data: it stays null.
                    else if (placeholders && typeof(Object).IsAssignableFrom(ft) && !ft.IsAbstract && !filling.Contains(ft)
                             && !f.IsDefined(typeof(HideInInspector), false))
                        f.SetValue(c, Placeholder(c, f.Name, ft));
                }
            }
            finally { filling.Pop(); }
        }

        static Object Placeholder(Component owner, string name, Type type)
        {
            if (!typeof(Component).IsAssignableFrom(type) && type != typeof(GameObject))
            {
                var ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                if (ctor == null) return null;
                var asset = (Object)ctor.Invoke(null);
                asset.name = name;
                return asset;
            }
            // A prefab's own parts (engine objects: texts, images, transforms...) are its children; a
            // scene object's references, a prefab's references to other prefabs (the p_ fields) and to
            // other game scripts are detached prefab assets, which run only as an Instantiate clone.
            bool child = !owner.owner.InScene && !name.StartsWith("p_") && type.Assembly == engine;
            var go = EngineHost.InPrefabScope(() => new GameObject(name));
            if (child) go.transform.SetParent(owner.transform, false);
            if (type == typeof(GameObject)) return go;
            if (type == typeof(Transform)) return go.transform;
            if (type == typeof(RectTransform)) return go.AddComponent<RectTransform>();
            return go.AddComponent(type);
        }

        // ---- Instantiate ----
        internal static Object Instantiate(Object original, Vector3? pos, Quaternion? rot, Transform parent, bool worldStays)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null) return original.CloneAsset();

            var map = new Dictionary<Object, Object>();
            var pairs = new List<KeyValuePair<Component, Component>>();
            var clone = CloneObject(src, map, pairs);
            foreach (var p in pairs) CopyFields(p.Key, p.Value, map);
            clone.name = src.name + "(Clone)";
            if (parent != null) clone.transform.SetParent(parent, worldStays && pos == null);
            if (pos != null) { clone.transform.position = pos.Value; clone.transform.rotation = rot.Value; }
            if (clone.InScene && clone.activeInHierarchy && !EngineHost.building) EngineHost.Activate(clone);
            return original is GameObject ? clone : map[original];
        }

        static GameObject CloneObject(GameObject src, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var go = new GameObject(src.name) { tag = src.tag, layer = src.layer };
            go.activeSelfFlag = src.activeSelfFlag;
            map[src] = go;
            foreach (var c in src.components)
            {
                if (c.isDestroyed) continue;
                Component d;
                if (c is Transform t)
                {
                    if (t is RectTransform) go.Attach(new RectTransform());
                    go.transform.CopyTransform(t);
                    d = go.transform;
                }
                else { d = (Component)Activator.CreateInstance(c.GetType(), true); go.Attach(d); }
                if (c is Behaviour b) ((Behaviour)d).enabled = b.enabled;
                map[c] = d;
                pairs.Add(new KeyValuePair<Component, Component>(c, d));
            }
            foreach (var child in src.transform.children)
                if (!child.isDestroyed) CloneObject(child.owner, map, pairs).transform.SetParent(go.transform, false);
            return go;
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            foreach (var f in Fields(src.GetType()))
            {
                if (f.IsStatic) continue;
                f.SetValue(dst, Map(f.GetValue(src), map, 0));
            }
        }

        static object Map(object v, Dictionary<Object, Object> map, int depth)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string _: return v;
                case Array a:
                    var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) na.SetValue(Map(a.GetValue(i), map, depth + 1), i);
                    return na;
                case IList l when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var nl = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var e in l) nl.Add(Map(e, map, depth + 1));
                    return nl;
            }
            var t = v.GetType();
            // A serializable class is copied only up to depth 8, and past that the clone shares
            // the original's object, while Unity stops serializing nested classes at its own depth
            // limit of 10 and never shares them.
            if (t.IsPrimitive || t.IsEnum || t.Assembly == engine || depth > 8 || !t.IsSerializable || t.Assembly == typeof(object).Assembly) return v;
            var copy = RuntimeHelpers.GetUninitializedObject(t);
            // Every instance field of the nested object is copied, private and NonSerialized ones
            // too, onto an object made without running its constructor, whereas Unity copies only
            // the serialized fields of a nested class.
            for (var bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
                foreach (var f in bt.GetFields(All)) if (!f.IsStatic) f.SetValue(copy, Map(f.GetValue(v), map, depth + 1));
            return copy;
        }
    }
}
