// Stands in for Unity's engine: UnityEngine.GameObject, its components and activation, lookup
// by name and tag, and BroadcastMessage; plus SendMessageOptions.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool isAssetRoot;        // made by Engine.CreateAsset: a prefab that never wakes
        internal bool keepOnLoad;         // DontDestroyOnLoad was called on this root
        internal bool activeSelfValue = true;

        public GameObject(string name)
        {
            this.name = name;
            Attach(new Transform());
            Engine.objects.Add(this);
        }

        public Transform transform { get; private set; }

        public GameObject gameObject { get { return this; } }

        // Stand-in: the game reads tags only; the host sets them on the objects it builds.
        public string tag { get; set; } = "Untagged";

        public bool activeSelf { get { return activeSelfValue; } }

        public bool activeInHierarchy { get { return ActiveChain && !IsAsset; } }

        // Active itself and all parents, whether live or asset.
        internal bool ActiveChain
        {
            get { return activeSelfValue && (ReferenceEquals(transform.parentT, null) || transform.parentT.gameObject.ActiveChain); }
        }

        internal bool IsAsset { get { return transform.root.gameObject.isAssetRoot; } }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value) return;
            activeSelfValue = value;
            Lifecycle.SyncTree(this);
        }

        internal void Attach(Component component)
        {
            component.gameObject = this;
            Transform asTransform = component as Transform;
            if (asTransform != null)
            {
                if (transform != null) components.Remove(transform);
                transform = asTransform;
                components.Insert(0, asTransform);
            }
            else
            {
                components.Add(component);
            }
        }

        public T GetComponent<T>()
        {
            foreach (Component component in components)
            {
                if (component is T && !component.destroyed) return (T)(object)component;
            }
            return default(T);
        }

        internal Component GetComponent(Type type)
        {
            foreach (Component component in components)
            {
                if (type.IsInstanceOfType(component) && !component.destroyed) return component;
            }
            return null;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        // Required components first, then the component with its serialized fields set up as
        // Unity's loader leaves them; Awake and OnEnable at once if the object is active.
        internal Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform) && transform is RectTransform) return transform;
            if (type == typeof(Transform)) return null;
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (require.type != null && GetComponent(require.type) == null) AddComponent(require.type);
            }
            Component component = (Component)Activator.CreateInstance(type, true);
            SerializedFields.Initialise(component);
            Add(component);
            Lifecycle.Sync(component);
            return component;
        }

        // A new component, not set up or woken (Instantiate copies its fields first).
        internal Component AddComponentRaw(Type type)
        {
            Component component = (Component)Activator.CreateInstance(type, true);
            Add(component);
            return component;
        }

        void Add(Component component)
        {
            if (component is RectTransform) transform.ReplaceWith((RectTransform)component);
            else Attach(component);
            Engine.Register(component);
        }

        public T GetComponentInChildren<T>()
        {
            return transform.FindInChildren<T>();
        }

        public void BroadcastMessage(string methodName, SendMessageOptions options)
        {
            bool received = false;
            foreach (GameObject go in transform.Subtree())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component component in go.components.ToArray())
                {
                    if (!(component is MonoBehaviour) || component.destroyed) continue;
                    MethodInfo method = Lifecycle.FindMessage(component.GetType(), methodName);
                    if (method == null) continue;
                    received = true;
                    Lifecycle.Invoke(component, method);
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
            }
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject go in Engine.objects)
            {
                // Only the whole name is compared. Unity's Find also reads a name containing / as
                // a path through the hierarchy.
                if (!go.destroyed && go.activeInHierarchy && go.name == name) return go;
            }
            return null;
        }

        /// <summary>
        /// A tag nobody uses gives null here. Unity throws when the tag is not defined in the
        /// project.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject go in Engine.objects)
            {
                if (!go.destroyed && go.activeInHierarchy && go.tag == tag) return go;
            }
            return null;
        }
    }
}
