// Stand-in for UnityEngine.GameObject: components, activity, tag and layer (headless; see Engine.cs for the lifecycle).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        internal bool asset;

        // A Transform (or the RectTransform named among the types) comes first; the other types are added.
        public GameObject(string name, params Type[] components)
            : this(name, false, components.FirstOrDefault(typeof(Transform).IsAssignableFrom) ?? typeof(Transform))
        {
            transform.Attach(null);
            foreach (var type in components.Where(t => !typeof(Transform).IsAssignableFrom(t)))
            {
                AddComponent(type);
            }
        }

        internal GameObject(string name, bool asset, Type transformType)
        {
            this.name = name;
            this.asset = asset;
            transform = (Transform)Activator.CreateInstance(transformType, true);
            transform.go = this;
            components.Add(transform);
        }

        public Transform transform { get; }

        public GameObject gameObject => this;

        public string tag { get; set; } = "Untagged";

        public int layer { get; set; }

        public bool activeSelf => active;

        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        // Active in the scene: not destroyed, active in hierarchy, and not part of a prefab asset.
        internal bool Live
        {
            get
            {
                var root = transform;
                while (root.parent != null)
                {
                    root = root.parent;
                }
                return !destroyed && !root.gameObject.asset && activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (active != value)
            {
                var was = Live;
                active = value;
                Engine.ActiveChanged(this, was);
            }
        }

        public bool CompareTag(string tag) => this.tag == tag;

        public T GetComponent<T>()
        {
            foreach (var c in components)
            {
                if (c is T t)
                {
                    return t;
                }
            }
            return default;
        }

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

        // Choice (Unity 2023+ docs): the receiver's own object is always searched, even when inactive; below it,
        // only objects that are themselves active (activeSelf) are searched.
        public T[] GetComponentsInChildren<T>()
        {
            var found = new List<T>();
            Collect(this, found);
            return found.ToArray();
        }

        static void Collect<T>(GameObject go, List<T> found)
        {
            found.AddRange(go.components.OfType<T>());
            foreach (var child in go.transform.children)
            {
                if (child.gameObject.active)
                {
                    Collect(child.gameObject, found);
                }
            }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        // [RequireComponent] types are added first, as in Unity; on an active scene object Awake/OnEnable run at once.
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (!components.Exists(r.m_Type0.IsInstanceOfType))
                {
                    AddComponent(r.m_Type0);
                }
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            Engine.Wake(c);
            return c;
        }
    }
}
