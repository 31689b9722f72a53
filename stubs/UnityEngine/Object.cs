// Stand-in for UnityEngine.Object and ScriptableObject: names, "fake null", Instantiate (deep copy of a hierarchy) and deferred Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static readonly Dictionary<Type, FieldInfo[]> serialized = new Dictionary<Type, FieldInfo[]>();
        string objectName;
        internal bool destroyed;

        public virtual string name
        {
            get => objectName;
            set => objectName = value;
        }

        // Destroyed objects compare equal to null and are false, as in Unity.
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => !IsNull(o);

        /// <summary>
        /// Equality here is by reference alone, so a destroyed object's Equals(null) is false;
        /// Unity's Equals uses the same fake-null comparison as ==, which makes it true.
        /// </summary>
        public override bool Equals(object other) => ReferenceEquals(this, other);

        public override int GetHashCode() => base.GetHashCode();

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null, true);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);

        // Clones the whole hierarchy: new components (initializers run), serialized fields copied, references
        // into the hierarchy re-pointed at the copies; Awake/OnEnable run at once when the clone is active in the scene.
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            var source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                // A plain object such as a ScriptableObject gets a shallow member copy that keeps
                // its name, whereas Unity copies serialized data into a new instance and appends
                // "(Clone)" to the name; a null original throws NullReferenceException here
                // instead of Unity's ArgumentException.
                return (T)original.MemberwiseClone();
            }
            var map = new Dictionary<Object, Object>();
            var copy = CloneTree(source, map);
            copy.name = source.name + "(Clone)";
            foreach (var pair in map)
            {
                if (pair.Key is Component)
                {
                    CopyFields(pair.Key, pair.Value, map);
                }
            }
            copy.transform.Attach(parent);
            if (parent == null || worldPositionStays)
            {
                copy.transform.position = source.transform.position;
                copy.transform.rotation = source.transform.rotation;
            }
            Engine.Activate(copy);
            return (T)map[original];
        }

        public static void Destroy(Object obj) => Destroy(obj, 0f);

        public static void Destroy(Object obj, float t)
        {
            if (obj)
            {
                Engine.ScheduleDestroy(obj, t);
            }
        }

        // The first scene object of type T, inactive ones only when asked.
        public static T FindObjectOfType<T>(bool includeInactive) where T : Object => Engine.FindAll<T>(includeInactive).FirstOrDefault();

        /// <summary>
        /// Does nothing in this stub; Unity keeps the target's root object alive when a new scene
        /// is loaded.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, false, source.transform.GetType());
            copy.tag = source.tag;
            copy.layer = source.layer;
            copy.active = source.active;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (var c in source.components)
            {
                if (!(c is Transform))
                {
                    var n = (Component)Activator.CreateInstance(c.GetType(), true);
                    n.go = copy;
                    copy.components.Add(n);
                    map[c] = n;
                }
            }
            foreach (var child in source.transform.children)
            {
                CloneTree(child.gameObject, map).transform.Attach(copy.transform);
            }
            return copy;
        }

        static void CopyFields(object source, object copy, Dictionary<Object, Object> map)
        {
            foreach (var f in SerializedFields(source.GetType()))
            {
                f.SetValue(copy, CopyValue(f.GetValue(source), map));
            }
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                case string _:
                case ValueType _:
                    return value;
                case Delegate d:
                    // A listener bound to a component inside the copied hierarchy calls the copy, as a persistent listener does.
                    return d.Target is Object t && map.TryGetValue(t, out var target) ? Delegate.CreateDelegate(d.GetType(), target, d.Method) : d;
                case Object o:
                    return map.TryGetValue(o, out var inside) ? inside : o;
                case Array array:
                    var a = (Array)array.Clone();
                    for (int i = 0; i < a.Length; i++)
                    {
                        a.SetValue(CopyValue(array.GetValue(i), map), i);
                    }
                    return a;
                case IList list:
                    var l = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list)
                    {
                        l.Add(CopyValue(item, map));
                    }
                    return l;
            }
            var copy = Activator.CreateInstance(value.GetType(), true);
            CopyFields(value, copy, map);
            return copy;
        }

        // Unity's rule: public or [SerializeField], not [NonSerialized]/static/const/readonly, of a serializable type.
        internal static FieldInfo[] SerializedFields(Type type)
        {
            if (serialized.TryGetValue(type, out var fields))
            {
                return fields;
            }
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var ft = f.FieldType;
                    // Any struct and any kind of array passes this test, whereas Unity serializes
                    // a custom struct only when it is marked [Serializable] and skips
                    // multidimensional and jagged arrays.
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField)))
                        && (ft.IsValueType || ft.IsArray || ft == typeof(string) || typeof(Object).IsAssignableFrom(ft)
                            || ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)
                            || ft.IsDefined(typeof(SerializableAttribute), false) && !(ft.Namespace ?? "").StartsWith("System")))
                    {
                        list.Add(f);
                    }
                }
            }
            return serialized[type] = list.ToArray();
        }
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// Only the constructor and field initializers run here; Unity also calls Awake and
        /// OnEnable on the new instance.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject => (T)Activator.CreateInstance(typeof(T), true);
    }
}
