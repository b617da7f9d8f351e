// Stand-in for the Unity engine (UnityEngine): objects, the scene hierarchy, components and the
// messages Unity sends them (Awake, Start, Update, OnDestroy, OnApplicationQuit).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private string _name;
        internal bool destroyed;

        public virtual string name { get => _name; set => _name = value; }

        private static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
        public static implicit operator bool(Object o) => Alive(o);
        public static bool operator ==(Object a, Object b) => Alive(a) || Alive(b) ? ReferenceEquals(a, b) : true;
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object other ? this == other : o == null && !Alive(this);
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name;

        public static T Instantiate<T>(T original) where T : Object => Clone(original, null, false, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Clone(original, parent, false, null, null);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object =>
            Clone(original, parent, worldPositionStays, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            Clone(original, null, false, position, rotation);

        /// <summary>Copies the hierarchy and its components' fields; references inside the copy point to the copy.</summary>
        private static T Clone<T>(T original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            var map = new Dictionary<object, object>();
            GameObject copy = CopyTree(source, map);
            foreach (var pair in map.ToList())
                if (pair.Value is Component c && !(c is Transform))
                    CopyFields((Component)pair.Key, c, map);
            copy.name = source.name + "(Clone)";
            copy.transform.Attach(parent);
            if (worldPositionStays)
            {
                copy.transform.position = source.transform.position;
                copy.transform.rotation = source.transform.rotation;
            }
            if (position.HasValue)
            {
                copy.transform.position = position.Value;
                copy.transform.rotation = rotation.Value;
            }
            copy.Activated();
            return (T)map[original];
        }

        private static GameObject CopyTree(GameObject source, Dictionary<object, object> map)
        {
            var copy = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            PlayerLoop.roots.Remove(copy);
            copy.activeSelf = source.activeSelf;
            Transform from = source.transform, to = copy.transform;
            to.localPosition = from.localPosition;
            to.localRotation = from.localRotation;
            to.localScale = from.localScale;
            if (from is RectTransform r) ((RectTransform)to).rect = r.rect;
            map[source] = copy;
            map[from] = to;
            foreach (var c in source.components)
                if (!(c is Transform))
                {
                    var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                    cc.gameObject = copy;
                    copy.components.Add(cc);
                    map[c] = cc;
                }
            foreach (var child in from.children)
            {
                GameObject childCopy = CopyTree(child.gameObject, map);
                childCopy.transform.parentTransform = to;
                to.children.Add(childCopy.transform);
            }
            return copy;
        }

        /// <summary>
        /// Copies every instance field, private ones too, and shares arrays and other objects with
        /// the original, unlike Unity, which copies only serialized fields and gives the clone its
        /// own copies of serialized arrays and classes.
        /// </summary>
        private static void CopyFields(Component from, Component to, Dictionary<object, object> map)
        {
            for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = f.GetValue(from);
                    if (value != null && map.TryGetValue(value, out var mapped)) value = mapped;
                    else if (value is Events.UnityEventBase) value = Activator.CreateInstance(value.GetType());
                    else if (value is System.Collections.IList list && value.GetType().IsGenericType)
                    {
                        var newList = (System.Collections.IList)Activator.CreateInstance(value.GetType());
                        foreach (var item in list) newList.Add(item != null && map.TryGetValue(item, out var m) ? m : item);
                        value = newList;
                    }
                    f.SetValue(to, value);
                }
        }

        public static void Destroy(Object obj) => PlayerLoop.toDestroy.Add(obj);

        /// <summary>The first component of the type on an active object in the scene (disabled components count).</summary>
        public static T FindObjectOfType<T>() where T : Object =>
            PlayerLoop.SceneComponents(false).OfType<T>().FirstOrDefault();
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool isPrefab;
        public bool activeSelf { get; internal set; } = true;
        public Transform transform { get; }
        public GameObject gameObject => this;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            transform.gameObject = this;
            this.components.Add(transform);
            PlayerLoop.roots.Add(this);
            foreach (var type in components.Where(t => t != typeof(RectTransform))) AddComponent(type);
        }

        /// <summary>Takes the object out of the scene: it is kept as a prefab, found and updated only once instantiated.</summary>
        public GameObject MarkAsPrefab()
        {
            isPrefab = true;
            transform.Attach(null);
            PlayerLoop.roots.Remove(this);
            return this;
        }

        internal bool InScene
        {
            get
            {
                Transform t = transform;
                while (t.parent != null) t = t.parent;
                return !t.gameObject.isPrefab && !t.gameObject.destroyed && PlayerLoop.roots.Contains(t.gameObject);
            }
        }

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            // Only Awake is sent on activation in this stub, unlike Unity, which also sends
            // OnEnable here and OnDisable when an object is deactivated.
            activeSelf = value;
            if (value) Activated();
        }

        /// <summary>Awakes the components of the subtree that have become active in the scene.</summary>
        internal void Activated()
        {
            if (!InScene || !activeInHierarchy) return;
            foreach (var c in components.ToList())
                if (!c.awoken)
                {
                    c.awoken = true;
                    PlayerLoop.SendMessage(c, "Awake");
                }
            foreach (var child in transform.children.ToList()) child.gameObject.Activated();
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            if (InScene && activeInHierarchy)
            {
                c.awoken = true;
                PlayerLoop.SendMessage(c, "Awake");
            }
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var result = new List<T>();
            Collect(this, includeInactive, result);
            return result.ToArray();
        }

        private static void Collect<T>(GameObject go, bool includeInactive, List<T> result)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            result.AddRange(go.components.OfType<T>());
            foreach (var child in go.transform.children) Collect(child.gameObject, includeInactive, result);
        }

        /// <summary>An active object in the scene by name, or by a path from a root.</summary>
        public static GameObject Find(string name)
        {
            if (name.Contains('/'))
            {
                string[] parts = name.Trim('/').Split('/', 2);
                foreach (var root in PlayerLoop.roots.ToList())
                    if (root.name == parts[0] && root.activeInHierarchy)
                    {
                        var t = root.transform.Find(parts[1]);
                        if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                    }
                return null;
            }
            return PlayerLoop.SceneObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        /// <summary>Calls the named method on every component of this object that has it.</summary>
        public void SendMessage(string methodName)
        {
            // A name no component has is skipped silently, unlike Unity, whose default options log
            // an error when a message has no receiver.
            foreach (var c in components.ToList()) PlayerLoop.SendMessage(c, methodName);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        internal bool awoken, started;

        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>Calls the named method after the given seconds of the player clock.</summary>
        public void Invoke(string methodName, float time) =>
            PlayerLoop.Schedule(time, () => { if (this) PlayerLoop.SendMessage(this, methodName); });
    }
}
