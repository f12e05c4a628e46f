// Stand-in for the Unity engine: the object model (Object, GameObject, Component, Behaviour,
// MonoBehaviour), Instantiate's copy and the inspector attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        internal virtual bool Dead => destroyed;

        private static bool Alive(Object o) => o is not null && !o.Dead;

        // A destroyed object compares equal to null and is false, as in Unity.
        public static bool operator ==(Object a, Object b) => Alive(a) ? ReferenceEquals(a, b) : !Alive(b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => Alive(o);
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => base.GetHashCode();

        /// <summary>Removes the object and its children at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject gameObject)
                gameObject.dying = true;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            var root = ((GameObject)target).transform;
            while (root.parent != null)
                root = root.parent;
            root.gameObject.kept = true;
        }

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation) =>
            Instantiate(original, position, rotation, null);

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent)
        {
            var copy = Clone(original);
            copy.transform.SetParent(parent, false);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            Host.Wake(copy);
            return copy;
        }

        public static GameObject Instantiate(GameObject original, Transform parent, bool instantiateInWorldSpace)
        {
            var copy = Clone(original);
            if (instantiateInWorldSpace)
            {
                copy.transform.localPosition = original.transform.position;
                copy.transform.localRotation = original.transform.rotation;
                copy.transform.localScale = original.transform.lossyScale;
            }
            copy.transform.SetParent(parent, instantiateInWorldSpace);
            Host.Wake(copy);
            return copy;
        }

        /// <summary>
        /// Copies the hierarchy with new component instances, then their public and [SerializeField]
        /// fields, pointing references into the original hierarchy at the copies.
        /// </summary>
        private static GameObject Clone(GameObject original)
        {
            var map = new Dictionary<object, object>();
            var copy = CopyTree(original, null, map);
            copy.name = original.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Component from && from is not Transform)
                    CopyFields(from, (Component)pair.Value, map);
            return copy;
        }

        private static GameObject CopyTree(GameObject from, Transform parent, Dictionary<object, object> map)
        {
            var to = new GameObject(from.name) { tag = from.tag, self = from.self };
            map[from] = to;
            map[from.transform] = to.transform;
            to.transform.SetParent(parent, false);
            to.transform.localPosition = from.transform.localPosition;
            to.transform.localRotation = from.transform.localRotation;
            to.transform.localScale = from.transform.localScale;
            foreach (var component in from.components.Skip(1))
                map[component] = to.Attach((Component)Activator.CreateInstance(component.GetType(), true));
            foreach (var child in from.transform.children)
                CopyTree(child.gameObject, to.transform, map);
            return to;
        }

        private static void CopyFields(Component from, Component to, Dictionary<object, object> map)
        {
            for (var type = from.GetType(); type != typeof(Component); type = type.BaseType)
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!field.IsDefined(typeof(NonSerializedAttribute)) && (field.IsPublic || field.IsDefined(typeof(SerializeField)) || type.Assembly == typeof(Object).Assembly))
                        field.SetValue(to, Map(field.GetValue(from), map));
        }

        private static object Map(object value, Dictionary<object, object> map)
        {
            switch (value)
            {
                case Object o:
                    return map.TryGetValue(o, out var copy) ? copy : o;
                case Array array:
                    var newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (var i = 0; i < array.Length; i++)
                        newArray.SetValue(Map(array.GetValue(i), map), i);
                    return newArray;
                case IList list when value.GetType().IsGenericType:
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list)
                        newList.Add(Map(item, map));
                    return newList;
                default:
                    return value;
            }
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool self = true, kept, dying;
        public string tag = "Untagged";

        public GameObject(string name)
        {
            this.name = name;
            Attach(new Transform());
            Host.objects.Add(this);
        }

        /// <summary>Pending destruction at the end of this frame, itself or through a parent.</summary>
        internal bool Gone => destroyed || dying || (transform.parent != null && transform.parent.gameObject.Gone);

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => self;
        public bool activeInHierarchy => self && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            self = value;
            if (value)
                Host.Wake(this);
        }

        internal Component Attach(Component component)
        {
            component.owner = this;
            components.Add(component);
            return component;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = (T)Attach(new T());
            if (!Host.building && activeInHierarchy && component is MonoBehaviour behaviour)
                Host.Awake(behaviour);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// These search inactive objects too, unlike Unity, whose overloads without includeInactive
        /// only return components on active objects.
        /// </summary>
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

        public T[] GetComponentsInChildren<T>() =>
            components.OfType<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>())).ToArray();

        public T GetComponentInParent<T>()
        {
            var found = GetComponent<T>();
            return found != null || transform.parent == null ? found : transform.parent.gameObject.GetComponentInParent<T>();
        }

        public bool CompareTag(string tag) => this.tag == tag;

        /// <summary>Calls the named method on every script of the object, with value where it takes one.</summary>
        public void SendMessage(string methodName, object value)
        {
            foreach (var behaviour in components.OfType<MonoBehaviour>().ToList())
                Host.Send(behaviour, methodName, value);
        }

        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();

        public static GameObject FindGameObjectWithTag(string tag) => FindWithTag(tag);

        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            Host.objects.Where(o => !o.destroyed && o.activeInHierarchy && o.tag == tag).ToArray();
    }

    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject => owner;
        public Transform transform => owner.transform;

        public override string name
        {
            get => owner.name;
            set => owner.name = value;
        }

        internal override bool Dead => owner.destroyed;

        public T GetComponent<T>() => owner.GetComponent<T>();
        public T GetComponentInChildren<T>() => owner.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => owner.GetComponentsInChildren<T>();
        public T GetComponentInParent<T>() => owner.GetComponentInParent<T>();
        public bool CompareTag(string tag) => owner.CompareTag(tag);
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, started;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SpaceAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ContextMenu : Attribute
    {
        public ContextMenu(string itemName)
        {
        }
    }
}
