// Stand-in for the Unity engine's object model (UnityEngine): objects, game objects, components,
// script messages, transforms, and EngineHost, the small loop through which the start and the tests
// load scenes and feed frames. Not the real engine: nothing is rendered, simulated or loaded from
// assets; it does only what the game's scripts and the start call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string _name = "";
        internal bool destroyed;

        public virtual string name { get { return _name; } set { _name = value; } }
        internal virtual bool IsGone { get { return destroyed; } }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.IsGone, bNull = b is null || b.IsGone;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !(o is null) && !o.IsGone; }
        /// <summary>
        /// Equals compares references only, so a destroyed object does not equal null through
        /// Equals here, though it does through == and through Unity's Equals.
        /// </summary>
        public override bool Equals(object o) { return ReferenceEquals(this, o); }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name; }

        /// <summary>Takes effect at the end of the current frame.</summary>
        public static void Destroy(Object o)
        {
            // Only a live GameObject is queued; destroying a component or any other object does
            // nothing in this stub, unlike Unity, which removes a destroyed component from its
            // object.
            if (o is GameObject go && go) EngineHost.destroyQueue.Add(go);
        }

        /// <summary>
        /// Clones a game object with its children and components. Public fields are copied; those that
        /// point inside the cloned hierarchy point to the clone's own parts.
        /// </summary>
        public static Object Instantiate(Object original)
        {
            // The original must be a GameObject or this cast throws, while Unity also clones a
            // single component along with its object; private fields marked SerializeField are not
            // copied here, though Unity copies them.
            var source = (GameObject)original;
            var map = new Dictionary<Object, Object>();
            bool wasBuilding = EngineHost.building;
            EngineHost.building = true;
            GameObject copy;
            try
            {
                copy = CloneTree(source, null, map);
                copy.name = source.name + "(Clone)";
                foreach (var pair in map)
                {
                    if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
                }
            }
            finally { EngineHost.building = wasBuilding; }
            EngineHost.RefreshTree(copy);
            return copy;
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name) { tag = source.tag };
            go.active = source.active;
            map[source] = go;
            map[source.transform] = go.transform;
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localScale = source.transform.localScale;
            if (parent != null) go.transform.parent = parent;
            foreach (var c in source.components)
            {
                if (c is Transform) continue;
                var n = (Component)Activator.CreateInstance(c.GetType());
                n.gameObject = go;
                go.components.Add(n);
                map[c] = n;
            }
            foreach (var child in source.transform.children.ToList()) CloneTree(child.gameObject, go.transform, map);
            return go;
        }

        static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            if (source is Behaviour b) ((Behaviour)target).isEnabled = b.isEnabled;
            for (var t = source.GetType(); t != null && t != typeof(Object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                {
                    f.SetValue(target, CloneValue(f.GetValue(source), map));
                }
            }
        }

        static object CloneValue(object v, Dictionary<Object, Object> map)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
            if (v is Array a)
            {
                var copy = (Array)a.Clone();
                for (int i = 0; i < a.Length; i++) copy.SetValue(CloneValue(a.GetValue(i), map), i);
                return copy;
            }
            var t = v.GetType();
            if (v is IList list && t.IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(t);
                foreach (var e in list) copy.Add(CloneValue(e, map));
                return copy;
            }
            if (t.Assembly == typeof(Object).Assembly && t.IsClass && t.IsDefined(typeof(SerializableAttribute), false))
            {
                var copy = Activator.CreateInstance(t);
                CopyFields(v, copy, map);
                return copy;
            }
            return v;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        internal bool prefab;
        public string tag = "Untagged";
        public Transform transform { get; private set; }

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            EngineHost.roots.Add(this);
        }

        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy
        {
            get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }
        /// <summary>In the loaded scene: not destroyed and not part of a prefab.</summary>
        internal bool Live { get { return !destroyed && !transform.root.gameObject.prefab; } }

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            EngineHost.RefreshTree(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            EngineHost.Refresh(c);
            return c;
        }

        public T GetComponent<T>() where T : class
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : class
        {
            return EngineHost.Tree(this, includeInactive).SelectMany(g => g.components.OfType<T>()).ToArray();
        }

        /// <summary>Calls the method on every script of this object that has one, whatever its access.</summary>
        public void SendMessage(string methodName, object value = null)
        {
            // A method name that no script defines is skipped silently here, while Unity's
            // SendMessage logs an error by default when nothing receives the message.
            foreach (var c in components.ToList()) EngineHost.Send(c, methodName, value);
        }
    }

    public class Component : Object
    {
        internal bool awoken, enabledState, started;
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        internal override bool IsGone { get { return gameObject is null || gameObject.destroyed; } }

        public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : class
        {
            return gameObject.GetComponentsInChildren<T>(includeInactive);
        }
    }

    public class Behaviour : Component
    {
        internal bool isEnabled = true;
        public bool enabled
        {
            get { return isEnabled; }
            set { if (isEnabled == value) return; isEnabled = value; EngineHost.Refresh(this); }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Camera camera { get { return GetComponent<Camera>(); } }
        public static void print(object message) { Debug.Log(message); }
    }

    public class Transform : Component
    {
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                if (parentTransform != null) parentTransform.children.Remove(this);
                else EngineHost.roots.Remove(gameObject);
                // localPosition is left as it was, so the object's world position moves with its
                // new parent; Unity's parent setter keeps the world position and changes the local
                // one instead.
                parentTransform = value;
                if (value != null) value.children.Add(this);
                else EngineHost.roots.Add(gameObject);
                EngineHost.RefreshTree(gameObject);
            }
        }
        public Transform root { get { return parentTransform == null ? this : parentTransform.root; } }
        Vector3 lossyScale { get { return parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); } }
        public Vector3 position
        {
            get { return parentTransform == null ? localPosition : parentTransform.position + Vector3.Scale(parentTransform.lossyScale, localPosition); }
        }
        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 d = point - position, s = lossyScale;
            return new Vector3(d.x / s.x, d.y / s.y, d.z / s.z);
        }
    }

    /// <summary>
    /// What Unity's player does for the game: scenes registered by name and built in code, frames fed
    /// with a given delta time, the scripts' messages sent, destroys and level loads done at the end of
    /// a frame. A script's exception is logged and kept in Errors, and the frame goes on, as in Unity.
    /// </summary>
    public static class EngineHost
    {
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<GameObject> destroyQueue = new List<GameObject>();
        internal static bool building;
        internal static string levelToLoad;
        public static readonly List<Exception> Errors = new List<Exception>();

        public static void Register(string sceneName, Action build) { scenes[sceneName] = build; }

        /// <summary>Marks an object as a prefab: it is not in the scene and gets no messages.</summary>
        public static GameObject Prefab(GameObject go)
        {
            go.prefab = true;
            return go;
        }

        /// <summary>Every object of the loaded scene, in hierarchy order.</summary>
        public static List<GameObject> Objects()
        {
            return roots.Where(r => r.Live).SelectMany(r => Tree(r, true)).ToList();
        }

        /// <summary>Destroys the loaded scene (OnDestroy runs), builds the named one and wakes it.</summary>
        public static void Load(string sceneName)
        {
            Unload();
            Application.loadedLevelName = sceneName;
            Time.timeSinceLevelLoad = 0;
            building = true;
            try { scenes[sceneName](); }
            finally { building = false; }
            foreach (var root in roots.ToList()) RefreshTree(root);
        }

        public static void Unload()
        {
            foreach (var go in roots.ToList()) DestroyNow(go);
            roots.Clear();
            destroyQueue.Clear();
        }

        /// <summary>One frame: Start for new scripts, Update, LateUpdate, then destroys and a level load.</summary>
        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.timeSinceLevelLoad += deltaTime;
            Time.realtimeSinceStartup += deltaTime;
            List<Component> toStart;
            do
            {
                toStart = Scripts().Where(c => c.enabledState && !c.started).ToList();
                foreach (var c in toStart)
                {
                    if (!c.enabledState || c.started) continue;
                    c.started = true;
                    Send(c, "Start");
                }
            } while (toStart.Count > 0);
            foreach (var message in new[] { "Update", "LateUpdate" })
            {
                foreach (var c in Scripts()) if (c.enabledState && c.started) Send(c, message);
            }
            Input.EndFrame();
            foreach (var go in destroyQueue.ToList()) DestroyNow(go);
            destroyQueue.Clear();
            if (levelToLoad != null)
            {
                string sceneName = levelToLoad;
                levelToLoad = null;
                Load(sceneName);
            }
        }

        public static void Quit()
        {
            foreach (var c in Scripts()) if (c.awoken) Send(c, "OnApplicationQuit");
        }

        static List<Component> Scripts()
        {
            return Objects().SelectMany(g => g.components).ToList();
        }

        internal static IEnumerable<GameObject> Tree(GameObject go, bool includeInactive)
        {
            if (!includeInactive && !go.activeInHierarchy) yield break;
            yield return go;
            foreach (var child in go.transform.children.ToList())
            {
                foreach (var g in Tree(child.gameObject, includeInactive)) yield return g;
            }
        }

        internal static void RefreshTree(GameObject go)
        {
            foreach (var g in Tree(go, true).ToList())
            {
                foreach (var c in g.components.ToList()) Refresh(c);
            }
        }

        /// <summary>Awake on first activation; OnEnable and OnDisable as the script turns on and off.</summary>
        internal static void Refresh(Component c)
        {
            var go = c.gameObject;
            if (building || !go.Live) return;
            if (go.activeInHierarchy && !c.awoken)
            {
                c.awoken = true;
                Send(c, "Awake");
            }
            bool on = go.Live && go.activeInHierarchy && (!(c is Behaviour b) || b.isEnabled);
            if (on == c.enabledState) return;
            c.enabledState = on;
            Send(c, on ? "OnEnable" : "OnDisable");
        }

        static void DestroyNow(GameObject go)
        {
            if (go.destroyed) return;
            var tree = Tree(go, true).ToList();
            foreach (var c in tree.SelectMany(g => g.components).ToList())
            {
                if (c.enabledState)
                {
                    c.enabledState = false;
                    Send(c, "OnDisable");
                }
                if (c.awoken) Send(c, "OnDestroy");
            }
            foreach (var g in tree) g.destroyed = true;
            if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
            roots.Remove(go);
        }

        internal static void Send(Component c, string methodName, object value = null)
        {
            var key = (c.GetType(), methodName);
            if (!methods.TryGetValue(key, out var method))
            {
                for (var t = c.GetType(); t != null && method == null; t = t.BaseType)
                {
                    method = t.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length <= 1);
                }
                methods[key] = method;
            }
            if (method == null) return;
            try
            {
                method.Invoke(c, method.GetParameters().Length == 0 ? null : new[] { value });
            }
            catch (TargetInvocationException e)
            {
                Errors.Add(e.InnerException);
                Debug.Log(e.InnerException);
            }
        }
    }
}
