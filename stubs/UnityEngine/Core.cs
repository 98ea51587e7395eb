// Stand-in for the game engine's core (namespace UnityEngine): not the engine, only the members that
// src/ calls, written from its callers. Engine.Frame, Engine.SetField and Engine.Reset are the host's
// calls (a scene file and the engine's loop would make them).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public class RequireComponent : Attribute { public RequireComponent(Type type) { } }

    /// <summary>
    /// Destroyed objects are only marked by destroyed, and == is not overloaded, so they still
    /// compare unequal to null here, unlike Unity, where a destroyed object equals null.
    /// </summary>
    public class Object
    {
        public virtual string name { get; set; }
        public bool destroyed { get; internal set; }

        public static T Instantiate<T>(T original, Transform parent = null) where T : Object
        {
            // Rebuilds the object from the prefab file it came from, so changes made to original
            // after it was built are not copied, unlike Unity, which clones the current object; a
            // component passed as original fails the cast, where Unity clones its object.
            GameObject go = Prefab.Build(((GameObject)(Object)original).source, false);
            if (parent != null) go.transform.SetParent(parent, false);
            else Engine.Refresh(go);
            return (T)(Object)go;
        }

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void Destroy(Object obj) { Engine.pendingDestroy.Add(obj); }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal JObject source;
        internal bool isPrefab;
        public bool activeSelf { get; private set; } = true;
        public RectTransform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            // Every object gets a RectTransform here, unlike Unity, where new GameObject gets a
            // plain Transform.
            transform = (RectTransform)Attach(typeof(RectTransform));
        }

        public bool activeInHierarchy => activeSelf && !destroyed &&
            (transform.parent == null ? !isPrefab : transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            activeSelf = value;
            Engine.Refresh(this);
        }

        internal Component Attach(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        public T AddComponent<T>() where T : Component
        {
            var c = (T)Attach(typeof(T));
            Engine.Refresh(this);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        internal Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

        /// <summary>Of this object and its descendants that are active in the hierarchy.</summary>
        public T[] GetComponentsInChildren<T>()
        {
            var found = new List<T>();
            void Walk(Transform t)
            {
                if (!t.gameObject.activeInHierarchy) return;
                found.AddRange(t.gameObject.components.OfType<T>());
                foreach (Transform child in t) Walk(child);
            }
            Walk(transform);
            return found.ToArray();
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// Setting enabled sends no OnEnable or OnDisable here, unlike Unity; a behaviour switched
        /// on is only picked up by the next Refresh of its object.
        /// </summary>
        public bool enabled { get; set; } = true;
        internal bool awoken, live, started;
    }

    public class MonoBehaviour : Behaviour { }

    public class CanvasGroup : Behaviour { public bool interactable { get; set; } = true; }
    public class CanvasRenderer : Component { }
    public class Camera : Behaviour { }

    public class Transform : Component, IEnumerable
    {
        Transform m_Parent;
        readonly List<Transform> m_Children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get => m_Parent; set => SetParent(value); }
        public int childCount => m_Children.Count;
        public Transform GetChild(int index) => m_Children[index];
        public IEnumerator GetEnumerator() => m_Children.ToList().GetEnumerator();

        public void SetParent(Transform parent, bool worldPositionStays = true)
        {
            Vector3 world = position;
            Link(parent);
            // Only position is kept when worldPositionStays is true; Unity also keeps world
            // rotation and scale.
            if (worldPositionStays) position = world;
            Engine.Refresh(gameObject);
        }

        internal void Link(Transform parent)
        {
            m_Parent?.m_Children.Remove(this);
            m_Parent = parent;
            parent?.m_Children.Add(this);
        }

        public int GetSiblingIndex() => m_Parent == null ? 0 : m_Parent.m_Children.IndexOf(this);
        public void SetSiblingIndex(int index)
        {
            if (m_Parent == null) return;
            m_Parent.m_Children.Remove(this);
            m_Parent.m_Children.Insert(Math.Clamp(index, 0, m_Parent.m_Children.Count), this);
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        internal Vector3 TransformPoint(Vector3 p)
        {
            Vector3 q = localPosition + localRotation * Vector3.Scale(localScale, p);
            return m_Parent == null ? q : m_Parent.TransformPoint(q);
        }

        internal Vector3 InverseTransformPoint(Vector3 world)
        {
            Vector3 q = m_Parent == null ? world : m_Parent.InverseTransformPoint(world);
            q = Quaternion.Inverse(localRotation) * (q - localPosition);
            return new Vector3(q.x / localScale.x, q.y / localScale.y, q.z / localScale.z);
        }

        public Vector3 position
        {
            get => m_Parent == null ? localPosition : m_Parent.TransformPoint(localPosition);
            set => localPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value);
        }

        Quaternion rotation => m_Parent == null ? localRotation : m_Parent.rotation * localRotation;
        public Vector3 lossyScale => m_Parent == null ? localScale : Vector3.Scale(m_Parent.lossyScale, localScale);

        public Vector3 localEulerAngles
        {
            get => new Vector3(0f, 0f, localRotation.z);
            // Only the z angle is kept: x and y read as zero and are dropped, and Rotate ignores
            // them likewise, unlike Unity's full 3D rotation.
            set => localRotation = Quaternion.Euler(0f, 0f, value.z);
        }

        /// <summary>Moves along the object's own axes.</summary>
        public void Translate(Vector3 translation) => position += rotation * translation;
        public void Rotate(float x, float y, float z) => localRotation = localRotation * Quaternion.Euler(0f, 0f, z);
    }

    /// <summary>Every object's transform. Positions are relative to the parent's pivot.</summary>
    public class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }
        Vector2 m_Size;
        public Vector2 pivot = new Vector2(0.5f, 0.5f);

        /// <summary>
        /// There are no anchors here: sizeDelta is the rect's whole size and anchoredPosition is
        /// localPosition, whereas in Unity both are measured relative to the anchors.
        /// </summary>
        public Vector2 sizeDelta
        {
            get => m_Size;
            set
            {
                m_Size = value;
                foreach (var g in gameObject.components.OfType<UI.Graphic>()) g.SetAllDirty();
            }
        }

        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        public Rect rect => new Rect(-pivot.x * m_Size.x, -pivot.y * m_Size.y, m_Size.x, m_Size.y);

        public void SetSizeWithCurrentAnchors(Axis axis, float size) =>
            sizeDelta = axis == Axis.Horizontal ? new Vector2(size, m_Size.y) : new Vector2(m_Size.x, size);
    }

    public static class RectTransformUtility
    {
        /// <summary>Screen and world coordinates are the same here.</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            // Ignores cam and always returns true; Unity returns false when the point misses the
            // rect's plane.
            localPoint = rect.InverseTransformPoint(screenPoint);
            return true;
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }

    public class Texture : Object { }
    public class Texture2D : Texture { public static Texture2D whiteTexture { get; } = new Texture2D { name = "white" }; }
    public class Sprite : Object { }

    public static class Debug { public static void Log(object message) => Console.WriteLine(message); }
    public static class Input { public static Vector3 mousePosition; }
    public static class Time { public static float deltaTime; }

    public static class Application
    {
        public static string lastURL;
        /// <summary>
        /// Opens nothing: it records the URL in lastURL and prints it, unlike Unity, which opens it
        /// in a browser.
        /// </summary>
        public static void OpenURL(string url)
        {
            lastURL = url;
            Console.WriteLine("OpenURL " + url);
        }
    }

    public static class Resources
    {
        static readonly Dictionary<string, GameObject> s_Loaded = new Dictionary<string, GameObject>();

        /// <summary>Reads Resources/&lt;path&gt;.json beside the assemblies; the prefab is never in the scene.</summary>
        public static T Load<T>(string path) where T : Object
        {
            if (!s_Loaded.TryGetValue(path, out GameObject prefab))
            {
                string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
                s_Loaded[path] = prefab = Prefab.Build(JObject.Parse(File.ReadAllText(file)), true);
            }
            return prefab as T;
        }
    }

    /// <summary>Builds objects from the prefab files: see README.</summary>
    static class Prefab
    {
        internal static GameObject Build(JObject node, bool isPrefab)
        {
            GameObject root = Create(node, null);
            root.isPrefab = isPrefab;
            root.source = node;
            Bind(node, root, root);
            return root;
        }

        static GameObject Create(JObject node, Transform parent)
        {
            var go = new GameObject((string)node["name"]);
            go.isPrefab = parent == null; // no message reaches it while it is built
            go.transform.Link(parent);
            foreach (var c in (JObject)node["components"] ?? new JObject())
                if (c.Key != typeof(RectTransform).FullName) go.Attach(FindType(c.Key));
            foreach (JObject child in (JArray)node["children"] ?? new JArray()) Create(child, go.transform);
            return go;
        }

        static void Bind(JObject node, GameObject go, GameObject root)
        {
            foreach (var c in (JObject)node["components"] ?? new JObject())
            {
                Component target = go.GetComponent(FindType(c.Key));
                foreach (var f in (JObject)c.Value)
                {
                    Type type = Engine.Member(target, f.Key, out Action<object> set);
                    set(Convert(f.Value, type, root));
                }
            }
            int i = 0;
            foreach (JObject child in (JArray)node["children"] ?? new JArray()) Bind(child, go.transform.GetChild(i++).gameObject, root);
        }

        static Type FindType(string name) => AppDomain.CurrentDomain.GetAssemblies()
            .Select(a => a.GetType(name)).FirstOrDefault(t => t != null) ?? throw new ArgumentException("No type " + name);

        static GameObject Find(GameObject root, string path) => path == "" ? root :
            path.Split('/').Aggregate((Transform)root.transform, (t, n) => t.Cast<Transform>().First(c => c.name == n)).gameObject;

        static object Convert(JToken value, Type type, GameObject root)
        {
            if (value.Type != JTokenType.String || type == typeof(string)) return value.ToObject(type);
            string s = (string)value;
            if (typeof(Events.UnityEventBase).IsAssignableFrom(type))
            {
                int colon = s.LastIndexOf(':');
                GameObject target = Find(root, s.Substring(0, colon));
                string method = s.Substring(colon + 1);
                var ev = (Events.UnityEventBase)Activator.CreateInstance(type);
                ev.persistent.Add(arg =>
                {
                    Component c = target.components.First(k => k.GetType().GetMethod(method) != null);
                    MethodInfo m = c.GetType().GetMethod(method);
                    m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { arg });
                });
                return ev;
            }
            if (type == typeof(Sprite)) return new Sprite { name = s };
            if (typeof(Texture).IsAssignableFrom(type)) return new Texture { name = s };
            if (s.StartsWith("prefab:")) return Resources.Load<GameObject>(s.Substring(7));
            GameObject go = Find(root, s);
            return type == typeof(GameObject) ? go : go.GetComponent(type);
        }
    }

    /// <summary>The host's calls: the engine's loop and what a scene file would set.</summary>
    public static class Engine
    {
        static readonly List<Behaviour> s_Behaviours = new List<Behaviour>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly Dictionary<(Type, string), MethodInfo> s_Messages = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Empties the scene.</summary>
        public static void Reset()
        {
            s_Behaviours.Clear();
            pendingDestroy.Clear();
            Input.mousePosition = Vector3.zero;
            Application.lastURL = null;
        }

        /// <summary>The roots of the scene's objects.</summary>
        public static IEnumerable<GameObject> Roots() => s_Behaviours.Where(b => !b.destroyed)
            .Select(b => { Transform t = b.transform; while (t.parent != null) t = t.parent; return t.gameObject; }).Distinct();

        /// <summary>Start, Update of every active behaviour, graphics rebuilt, then pending Destroys.</summary>
        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            List<Behaviour> running = s_Behaviours.Where(b => b.live && b.enabled && !b.destroyed).ToList();
            foreach (Behaviour b in running.Where(b => !b.started)) { b.started = true; Send(b, "Start"); }
            foreach (Behaviour b in running) if (b.live && b.enabled && !b.destroyed) Send(b, "Update");
            foreach (var g in s_Behaviours.OfType<UI.Graphic>().Where(g => g.dirty && !g.destroyed)) g.UpdateGeometry();
            // Destroyed behaviours get no OnDisable or OnDestroy here, unlike Unity.
            foreach (Object o in pendingDestroy.ToList())
            {
                if (o is GameObject go)
                {
                    go.transform.Link(null);
                    foreach (Component c in go.transform.GetComponentsInAll()) c.destroyed = c.gameObject.destroyed = true;
                }
                else if (o is Component c) { c.destroyed = true; c.gameObject.components.Remove(c); }
            }
            pendingDestroy.Clear();
            s_Behaviours.RemoveAll(b => b.destroyed);
        }

        static IEnumerable<Component> GetComponentsInAll(this Transform t) =>
            t.gameObject.components.Concat(t.Cast<Transform>().SelectMany(c => c.GetComponentsInAll()));

        /// <summary>Awake and OnEnable for what has become active in the hierarchy.</summary>
        internal static void Refresh(GameObject go)
        {
            foreach (Behaviour b in go.transform.GetComponentsInAll().OfType<Behaviour>().ToList())
            {
                // An object that goes inactive only loses live: no OnDisable is sent, unlike
                // Unity.
                if (!b.gameObject.activeInHierarchy) { b.live = false; continue; }
                if (!b.awoken) { b.awoken = true; s_Behaviours.Add(b); Send(b, "Awake"); }
                if (!b.live && b.enabled && b.gameObject.activeInHierarchy) { b.live = true; Send(b, "OnEnable"); }
            }
        }

        static void Send(Behaviour b, string message)
        {
            if (!s_Messages.TryGetValue((b.GetType(), message), out MethodInfo m))
            {
                for (Type t = b.GetType(); m == null && t != null; t = t.BaseType)
                    m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                s_Messages[(b.GetType(), message)] = m;
            }
            m?.Invoke(b, null);
        }

        /// <summary>Sets a serialized field (or property) as a scene would.</summary>
        public static void SetField(object target, string name, object value)
        {
            Member(target, name, out Action<object> set);
            set(value);
        }

        internal static Type Member(object target, string name, out Action<object> set)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                FieldInfo f = t.GetField(name, all);
                if (f != null) { set = v => f.SetValue(target, v); return f.FieldType; }
                PropertyInfo p = t.GetProperty(name, all);
                if (p != null) { set = v => p.SetValue(target, v); return p.PropertyType; }
            }
            throw new ArgumentException(target.GetType().Name + " has no " + name);
        }
    }
}
