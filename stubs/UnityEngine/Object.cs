// Stand-in for the Unity engine (UnityEngine): objects, components, the lifecycle and the frame loop.
// A caller drives it (stand-in control surface, not Unity API):
//   Engine.LoadScene(Action build): objects made inside `build` get no Awake/OnEnable yet; then every
//     still-null serialized field (public or [SerializeField], not static/readonly/[NonSerialized]) of
//     the project's components (not the engine's) is filled: GameObject, Component and ScriptableObject
//     types get an object; a project type (MonoBehaviour/ScriptableObject subclass outside the engine)
//     reuses a live instance of that type made before the fill (by `build` or earlier) if any, else one is
//     made on a fresh child GameObject named after the field (one per field); engine types (GameObject,
//     Transform, Text, Toggle, ...) are always a fresh child of the owner. Fresh objects are filled the
//     same way. Null arrays/lists become empty, null strings "", null fields of the project's
//     [Serializable] classes and UnityEvents a new instance (filled too).
//     Then Awake+OnEnable run for every component whose GameObject is active (creation order); Start
//     runs before each one's first Update.
//   Engine.Step(int frames = 1) / Step(float deltaTime): frames of FrameTime (or the given length):
//     Time advances, Start for new ones, FixedUpdate (once per frame), trigger checks, Update,
//     coroutines, LateUpdate, end-of-frame destroys. Engine.Advance(float seconds) steps FrameTime frames
//     until that much time passed. Engine.FrameTime (default 1/60). Engine.QuitRequested (set by
//     Application.Quit, which first sends OnApplicationQuit). Engine.Focus(bool) sends
//     OnApplicationFocus(bool) (both go to the components of active objects).
//   Outside LoadScene, Unity's rules: AddComponent on an active object calls Awake and OnEnable at once.
//   Time follows the loop, never the wall clock. Colliders are spheres of diameter 1 in their transform's
//   scale; pairs starting/stopping to overlap (one a trigger) get OnTriggerEnter/OnTriggerExit(other).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum FindObjectsInactive { Exclude, Include }
    public enum FindObjectsSortMode { None, InstanceID }

    public class Object
    {
        static int nextId;
        internal readonly int id = ++nextId;
        internal bool destroyed;
        public virtual string name { get; set; }
        public override string ToString() => name + " (" + GetType().Name + ")";
        public override bool Equals(object o) => o is Object x ? this == x : o == null && !this;
        public override int GetHashCode() => id;
        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
        public static bool operator ==(Object a, Object b) => a ? ReferenceEquals(a, b) : !b;
        public static bool operator !=(Object a, Object b) => !(a == b);

        public static void Destroy(Object o) { if (o) Engine.doomed.Add(o); }
        public static void DestroyImmediate(Object o) => Engine.Kill(o);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Engine.Clone(original, parent);

        public static T FindAnyObjectByType<T>() where T : Object => FindAnyObjectByType<T>(FindObjectsInactive.Exclude);
        public static T FindAnyObjectByType<T>(FindObjectsInactive inactive) where T : Object => Engine.Find<T>(inactive == FindObjectsInactive.Include).FirstOrDefault();
        public static T FindObjectOfType<T>(bool includeInactive = false) where T : Object => Engine.Find<T>(includeInactive).FirstOrDefault();
        public static T[] FindObjectsByType<T>(FindObjectsInactive inactive, FindObjectsSortMode mode) where T : Object => Engine.Find<T>(inactive == FindObjectsInactive.Include).ToArray();
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type t) { var s = (ScriptableObject)Activator.CreateInstance(t, true); s.name = ""; Engine.objects.Add(s); return s; }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        internal bool awoken, enabledCalled, started;
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        internal virtual bool On => gameObject.activeInHierarchy;
    }

    public class Behaviour : Component
    {
        bool en = true;
        public bool enabled
        {
            get => en;
            set { if (en == value) return; en = value; if (Engine.hold == 0 && awoken) Engine.Sync(this); }
        }
        public bool isActiveAndEnabled => en && gameObject.activeInHierarchy;
        internal override bool On => isActiveAndEnabled;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy) { Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!"); return null; }
            var c = new Coroutine { owner = this, root = routine };
            c.stack.Push(routine);
            Engine.coroutines.Add(c);
            c.Run();
            return c;
        }
        public void StopCoroutine(Coroutine c) { if (c != null) c.done = true; }
        public void StopCoroutine(IEnumerator routine) { foreach (var c in Engine.coroutines) if (c.owner == (object)this && c.root == routine) c.done = true; }
        public void StopAllCoroutines() { foreach (var c in Engine.coroutines) if (c.owner == (object)this) c.done = true; }
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal float s; public WaitForSeconds(float seconds) { s = seconds; } }
    public class WaitForSecondsRealtime : YieldInstruction { internal float s; public WaitForSecondsRealtime(float time) { s = time; } }
    public sealed class WaitUntil : YieldInstruction { internal Func<bool> f; public WaitUntil(Func<bool> predicate) { f = predicate; } }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal float until;
        internal int frame;
        internal bool done;

        internal bool Ready()
        {
            if (Time.frameCount == frame) return false;
            switch (wait)
            {
                case WaitForSeconds _: return Time.time >= until;
                case WaitForSecondsRealtime _: return Time.realtimeSinceStartup >= until;
                case WaitUntil w: return w.f();
                case Coroutine c: return c.done;
                default: return true;
            }
        }

        internal void Run()
        {
            while (!done && stack.Count > 0)
            {
                var top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception x) { Debug.LogException(x); break; }
                if (!more) { stack.Pop(); continue; }
                wait = top.Current;
                if (wait is IEnumerator e) { stack.Push(e); continue; }
                frame = Time.frameCount;
                if (wait is WaitForSeconds s) until = Time.time + s.s;
                if (wait is WaitForSecondsRealtime r) until = Time.realtimeSinceStartup + r.s;
                return;
            }
            done = true;
        }
    }
}
