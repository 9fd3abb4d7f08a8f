// Stands in for Unity's engine objects: Object (destroyed objects compare equal to null), GameObject,
// Component, Behaviour, MonoBehaviour, Transform, RectTransform, Instantiate/Destroy, the serialization
// attributes, and the prefab contents a component gets when it is added (see Prefabs below).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Player")]

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string mName = "";
        public virtual string name { get { return mName; } set { mName = value; } }

        static bool Dead(Object o) { return o is null || o.destroyed; }
        public static bool operator ==(Object a, Object b) { return Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !Dead(o); }
        public override bool Equals(object o) { return o is Object u ? this == u : o is null && destroyed; }
        public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }
        internal Object Clone() { return (Object)MemberwiseClone(); }

        public static T Instantiate<T>(T original) where T : Object { return (T)Prefabs.Instantiate(original); }
        /// <summary>
        /// A Transform given to Destroy or DestroyImmediate is silently left alone here, while
        /// Unity refuses it and logs an error.
        /// </summary>
        public static void Destroy(Object obj) { Engine.DestroyLater(obj); }
        public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }

        // Keeps the object's root across SceneManager.LoadScene.
        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject go = obj as GameObject ?? (obj as Component)?.go;
            if (go is null) return;
            while (go.transform.mParent is not null) go = go.transform.mParent.go;
            // Unity applies DontDestroyOnLoad only to root objects and warns for a child; here a
            // child's root is kept instead, together with everything under it.
            go.kept = true;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal readonly bool inScene; // false for prefab assets, which run no lifecycle
        internal bool kept, dying, active = true;
        public Transform transform { get; }
        /// <summary>
        /// Any string is accepted as a tag here, while Unity throws when the tag is not defined in
        /// the project.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public GameObject() : this("New Game Object", true) { }
        public GameObject(string name) : this(name, true) { }
        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            this.inScene = inScene;
            // Unity gives a GameObject made this way a plain Transform, not a RectTransform.
            transform = new RectTransform { go = this };
            components.Add(transform);
            if (inScene) Engine.roots.Add(transform);
        }

        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return active && (transform.mParent is null || transform.mParent.go.activeInHierarchy); } }

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            // Changing the active state runs no OnEnable or OnDisable in this stub, unlike Unity.
            Engine.ActiveChanged(this, was);
        }

        /// <summary>
        /// Unity's AddComponent leaves serialized reference fields null, while Prefabs.Add here
        /// fills them with new child objects.
        /// </summary>
        public T AddComponent<T>() where T : Component { return (T)Prefabs.Add(this, typeof(T), 0); }

        // Finds subclasses too; a missing concrete component is added, as the stand-in's prefabs hold
        // whatever the scripts ask of them.
        public T GetComponent<T>()
        {
            object c = Find(typeof(T));
            // Unity returns null here when no such component is on the object.
            if (c == null && typeof(Component).IsAssignableFrom(typeof(T)) && !typeof(T).IsAbstract) c = Prefabs.Add(this, typeof(T), 0);
            return (T)c;
        }

        internal Component Find(Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c)); }

        public T[] GetComponentsInChildren<T>()
        {
            List<T> list = new List<T>();
            Collect(this, list);
            return list.ToArray();
        }

        static void Collect<T>(GameObject go, List<T> list)
        {
            if (!go.activeInHierarchy) return;
            foreach (Component c in go.components) if (c is T t) list.Add(t);
            foreach (Transform child in go.transform.children) Collect(child.go, list);
        }

        /// <summary>
        /// An undefined tag gives null here, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) { return Engine.Walk().FirstOrDefault(g => g.tag == tag); }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject go;
        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.transform; } }
        public override string name { get { return go.name; } set { go.name = value; } }
        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(); }
    }

    public class Behaviour : Component
    {
        bool mEnabled = true;
        /// <summary>
        /// Setting this runs no OnEnable or OnDisable here, unlike Unity.
        /// </summary>
        public bool enabled { get { return mEnabled; } set { mEnabled = value; } }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, started;
        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
        public void StopAllCoroutines() { Engine.StopCoroutines(this); }
    }

    // Position and scale only (no rotation); world values follow the parents' scales.
    public class Transform : Component
    {
        [NonSerialized] internal Transform mParent;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();
        Vector3 mLocalPosition, mLocalScale = Vector3.one;

        public Vector3 localPosition { get { return mLocalPosition; } set { mLocalPosition = value; } }
        public Vector3 localScale { get { return mLocalScale; } set { mLocalScale = value; } }
        public Vector3 lossyScale { get { return mParent is null ? mLocalScale : Vector3.Scale(mParent.lossyScale, mLocalScale); } }
        public Vector3 position
        {
            get { return mParent is null ? mLocalPosition : mParent.position + Vector3.Scale(mParent.lossyScale, mLocalPosition); }
            set
            {
                if (mParent is null) { mLocalPosition = value; return; }
                Vector3 d = value - mParent.position, s = mParent.lossyScale;
                mLocalPosition = new Vector3(s.x == 0 ? 0 : d.x / s.x, s.y == 0 ? 0 : d.y / s.y, s.z == 0 ? 0 : d.z / s.z);
            }
        }

        public Transform parent { get { return mParent; } set { SetParent(value); } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }

        List<Transform> Siblings() { return mParent is not null ? mParent.children : go.inScene ? Engine.roots : null; }

        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            if (ReferenceEquals(p, mParent)) return;
            bool was = go.activeInHierarchy;
            Vector3 world = position;
            Engine.RemoveRef(Siblings(), this);
            mParent = p;
            Siblings()?.Add(this);
            if (worldPositionStays) position = world;
            Engine.ActiveChanged(go, was);
        }

        public void SetAsFirstSibling() { List<Transform> s = Siblings(); if (s == null) return; Engine.RemoveRef(s, this); s.Insert(0, this); }
        public void SetAsLastSibling() { List<Transform> s = Siblings(); if (s == null) return; Engine.RemoveRef(s, this); s.Add(this); }
    }

    // Every object's transform is a RectTransform. Anchors stretch over the parent by default.
    public class RectTransform : Transform
    {
        Vector2 mSizeDelta, mAnchorMin = Vector2.zero, mAnchorMax = Vector2.one;
        public Vector2 sizeDelta { get { return mSizeDelta; } set { mSizeDelta = value; } }
        public Vector2 anchorMin { get { return mAnchorMin; } set { mAnchorMin = value; } }
        public Vector2 anchorMax { get { return mAnchorMax; } set { mAnchorMax = value; } }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class SpaceAttribute : Attribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }

    // What a prefab would hold, and Instantiate. A serialized field is public or [SerializeField],
    // not static, not a delegate. When a component is added, each null serialized field of type
    // GameObject, Transform, Material or a Component gets a new child object named after the field
    // (holding that component); a GameObject field named sourceX holds the MonoBehaviour X.
    static class Prefabs
    {
        const int MaxDepth = 4;
        static readonly Dictionary<string, Type> behaviours = new Dictionary<string, Type>();

        internal static void Clear() { behaviours.Clear(); }

        internal static Component Add(GameObject go, Type type, int depth)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.go = go;
            go.components.Add(c);
            MonoBehaviour b = c as MonoBehaviour;
            if (b is not null && go.inScene) Engine.behaviours.Add(b);
            if (depth < MaxDepth) Fill(c, depth);
            if (b is not null && go.inScene && !go.destroyed && go.activeInHierarchy) Engine.Awake(b);
            return c;
        }

        // Serialized fields (copy: also every field of the engine's own types except its links).
        static IEnumerable<FieldInfo> Fields(Type t, bool copy)
        {
#pragma warning disable SYSLIB0050 // [NonSerialized] marks the engine's own links
            for (; t != null && t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.Attributes & FieldAttributes.NotSerialized) == 0 && !typeof(Delegate).IsAssignableFrom(f.FieldType) && (f.IsPublic || f.IsDefined(typeof(SerializeField))
                        || copy && (t.Namespace ?? "").StartsWith("UnityEngine")))
                        yield return f;
#pragma warning restore SYSLIB0050
        }

        static void Fill(Component c, int depth)
        {
            foreach (FieldInfo f in Fields(c.GetType(), false))
            {
                Type t = f.FieldType;
                if (f.GetValue(c) != null) continue;
                if (t == typeof(Material)) { f.SetValue(c, new Material(f.Name)); continue; }
                if (t != typeof(GameObject) && !(typeof(Component).IsAssignableFrom(t) && !t.IsAbstract)) continue;
                GameObject child = new GameObject(f.Name, c.go.inScene);
                child.transform.SetParent(c.transform, false);
                Type x = t == typeof(GameObject) && f.Name.StartsWith("source") ? FindBehaviour(f.Name.Substring(6)) : null;
                if (x != null) Add(child, x, depth + 1);
                f.SetValue(c, t == typeof(GameObject) ? child : t.IsInstanceOfType(child.transform) ? child.transform : Add(child, t, depth + 1));
            }
        }

        // A concrete MonoBehaviour class of that name in a loaded assembly that uses the engine.
        internal static Type FindBehaviour(string name)
        {
            if (behaviours.TryGetValue(name, out Type found)) return found;
            Assembly engine = typeof(Object).Assembly;
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (a != engine && !a.GetReferencedAssemblies().Any(n => n.Name == engine.GetName().Name)) continue;
                found = a.GetTypes().FirstOrDefault(t => t.Name == name && t.IsSubclassOf(typeof(MonoBehaviour)) && !t.IsAbstract && !t.IsGenericType);
                if (found != null) break;
            }
            if (found != null) behaviours[name] = found; // a miss may be an assembly not loaded yet
            return found;
        }

        // Copies the whole hierarchy into the scene; references into it point at the copies.
        internal static Object Instantiate(Object original)
        {
            if (original is null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.go;
            if (src is null) return original.Clone();
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<(Component from, Component to)> pairs = new List<(Component, Component)>();
            GameObject copy = CloneTree(src, map, pairs);
            foreach ((Component from, Component to) in pairs)
                foreach (FieldInfo f in Fields(from.GetType(), true))
                    f.SetValue(to, Remap(f.GetValue(from), map));
            copy.name = src.name + "(Clone)";
            copy.transform.localPosition = src.transform.position;
            Engine.ActiveChanged(copy, false);
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            GameObject go = new GameObject(src.name, true) { tag = src.tag, active = src.active };
            map[src] = go;
            foreach (Component c in src.components)
            {
                Component d = go.transform;
                if (c is not Transform)
                {
                    d = (Component)Activator.CreateInstance(c.GetType(), true);
                    d.go = go;
                    go.components.Add(d);
                    if (d is MonoBehaviour b) Engine.behaviours.Add(b);
                }
                map[c] = d;
                pairs.Add((c, d));
            }
            foreach (Transform child in src.transform.children)
                CloneTree(child.go, map, pairs).transform.SetParent(go.transform, false);
            return go;
        }

        static object Remap(object v, Dictionary<object, object> map)
        {
            if (v is null) return null;
            if (map.TryGetValue(v, out object m)) return m;
            if (v is Array a)
            {
                Array r = (Array)a.Clone();
                for (int i = 0; i < r.Length; i++) r.SetValue(Remap(r.GetValue(i), map), i);
                return r;
            }
            if (v is IList list && v.GetType().IsGenericType)
            {
                IList r = (IList)Activator.CreateInstance(v.GetType());
                foreach (object o in list) r.Add(Remap(o, map));
                return r;
            }
            return v;
        }
    }
}
