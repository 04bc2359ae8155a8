// Stand-in for the Unity engine (UnityEngine): its serialization rules, used by scene loading's fill of
// serialized references, by Instantiate's copy and by JsonUtility (backed by Newtonsoft.Json).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using UnityEngine.Events;

namespace UnityEngine
{
    static class Serial
    {
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        internal static bool IsEngine(Type t) => t.Assembly == typeof(Object).Assembly;

        // Fields Unity serializes: public or [SerializeField], not static, readonly or [NonSerialized].
        internal static IEnumerable<FieldInfo> Fields(Type t)
        {
            var chain = new List<Type>();
            for (; t != null && t != typeof(object); t = t.BaseType) chain.Insert(0, t);
            return chain.SelectMany(b => b.GetFields(Declared)).Where(f => !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)));
        }

        // Plain [Serializable] classes and structs of the project or the engine (not the framework's).
        internal static bool IsPlain(Type t) => t.IsDefined(typeof(SerializableAttribute), false) && !t.IsPrimitive && !t.IsEnum && t.Assembly != typeof(object).Assembly && !typeof(Object).IsAssignableFrom(t) && !t.IsAbstract;

        internal static Type ListElement(Type t) => t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;

        internal static bool IsData(Type t, bool inList = false)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || IsPlain(t) && !t.IsGenericType) return true;
            var e = ListElement(t);
            return e != null && !inList && IsData(e, true);
        }

        internal static object New(Type t) => t.IsValueType || t.GetConstructor(Declared, null, Type.EmptyTypes, null) != null ? Activator.CreateInstance(t, true) : FormatterServices.GetUninitializedObject(t);
    }

    static class Filler
    {
        static List<Object> made;

        internal static void Fill(List<Component> list)
        {
            made = Engine.objects.ToList();
            var queue = new Queue<Component>(list);
            var done = new HashSet<Component>();
            while (queue.Count > 0)
            {
                var c = queue.Dequeue();
                if (!c || Serial.IsEngine(c.GetType()) || !done.Add(c)) continue;
                FillFields(c, c, queue, 0);
            }
        }

        static void FillFields(object target, Component owner, Queue<Component> queue, int depth)
        {
            foreach (var f in Serial.Fields(target.GetType()))
            {
                var v = f.GetValue(target);
                if (v == null) f.SetValue(target, v = Make(f.FieldType, f.Name, owner, queue, depth));
                else if (Project(f.FieldType) && depth < 7) FillFields(v, owner, queue, depth + 1);
            }
        }

        static object Make(Type t, string name, Component owner, Queue<Component> queue, int depth)
        {
            if (t == typeof(string)) return "";
            if (Serial.ListElement(t) != null) return t.IsArray ? Array.CreateInstance(t.GetElementType(), 0) : Activator.CreateInstance(t);
            // A null GameObject field gets a new child object named after the field, which Unity
            // would leave null.
            if (t == typeof(GameObject)) return Child(owner, name);
            // A null Component or ScriptableObject field of a project type takes the first live
            // object of that type, else a new ScriptableObject or a component on a new child
            // object named after the field, whereas in Unity an unassigned reference stays null
            // after loading.
            if (typeof(Component).IsAssignableFrom(t) || typeof(ScriptableObject).IsAssignableFrom(t))
            {
                if (!Serial.IsEngine(t))
                {
                    var found = made.FirstOrDefault(o => o && t.IsInstanceOfType(o));
                    if (found != null) return found;
                }
                if (t.IsAbstract) return null;
                if (typeof(ScriptableObject).IsAssignableFrom(t)) return ScriptableObject.CreateInstance(t);
                var go = Child(owner, name);
                var c = t == typeof(Transform) ? go.transform : go.AddComponent(t);
                queue.Enqueue(c);
                return c;
            }
            // Unassigned Texture2D and other engine-object fields get a new object named after the
            // field here, where Unity leaves them null.
            if (t == typeof(Texture2D)) return new Texture2D(32, 32) { name = name };
            if (typeof(Object).IsAssignableFrom(t) && !t.IsAbstract && Serial.IsEngine(t)) { var a = (Object)Serial.New(t); a.name = name; return a; }
            // Plain classes nest at most 7 levels here (Make creates objects at depth 0 to 6 and
            // gives null at 7), while Unity's serialization depth limit is 10.
            if ((Project(t) || typeof(UnityEventBase).IsAssignableFrom(t)) && depth < 7)
            {
                var o = Serial.New(t);
                FillFields(o, owner, queue, depth + 1);
                return o;
            }
            return null;
        }

        static bool Project(Type t) => Serial.IsPlain(t) && !t.IsValueType && !Serial.IsEngine(t);

        static GameObject Child(Component owner, string name)
        {
            var g = new GameObject(name);
            g.transform.SetParent(owner.transform, false);
            return g;
        }
    }

    static class Cloner
    {
        internal static Object Copy(Object original, Transform parent)
        {
            var root = original is Component oc ? oc.gameObject : (GameObject)original;
            var map = new Dictionary<Object, Object>();
            var pairs = new List<(Component, Component)>();
            var clone = Tree(root, map, pairs);
            clone.name = root.name + "(Clone)";
            clone.transform.SetParent(parent, false);
            foreach (var (a, b) in pairs) CopyFields(a, b, map);
            return map[original];
        }

        static GameObject Tree(GameObject g, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var n = new GameObject(g.name);
            n.SetActive(g.activeSelf);
            map[g] = n;
            foreach (var c in g.components)
            {
                var k = c is Transform ? (c is RectTransform ? n.AddComponent<RectTransform>() : n.transform) : n.AddComponent(c.GetType());
                map[c] = k;
                if (c is Transform t) { k.transform.localPosition = t.localPosition; k.transform.localRotation = t.localRotation; k.transform.localScale = t.localScale; }
                pairs.Add((c, k));
            }
            foreach (var ch in g.transform.children) Tree(ch.gameObject, map, pairs).transform.SetParent(n.transform, false);
            return n;
        }

        // Engine components copy all their own state, project ones their serialized fields.
        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (var t = from.GetType(); t != typeof(Component) && t != typeof(Transform) && t != typeof(object); t = t.BaseType)
                foreach (var f in Serial.IsEngine(t) && typeof(Object).IsAssignableFrom(t) ? t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) : Serial.Fields(t).Where(f => f.DeclaringType == t))
                    f.SetValue(to, Map(f.GetValue(from), map));
        }

        static object Map(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case UnityEventBase e: return Activator.CreateInstance(e.GetType());
                case Array a:
                    var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(Map(a.GetValue(i), map), i);
                    return arr;
                case IList l when Serial.ListElement(v.GetType()) != null:
                    var list = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var x in l) list.Add(Map(x, map));
                    return list;
            }
            if (!Serial.IsPlain(v.GetType()) || v.GetType().IsValueType) return v;
            var copy = Serial.New(v.GetType());
            CopyFields(v, copy, map);
            return copy;
        }
    }
}
