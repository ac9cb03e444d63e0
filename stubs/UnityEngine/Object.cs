// Stands in for Unity's engine: UnityEngine.Object. A destroyed object compares equal to null;
// Destroy is deferred to the end of the frame; Instantiate deep-clones a hierarchy and remaps the
// references that point inside it; FindObjectOfType searches the live, active objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        private string _name = "";
        internal bool destroyed;          // gone: compares equal to null
        internal bool destroyPending;     // Destroy was called; goes at the end of the frame

        public string name
        {
            get
            {
                Component component = this as Component;
                return !ReferenceEquals(component, null) && !ReferenceEquals(component.gameObject, null) ? component.gameObject.name : _name;
            }
            set
            {
                Component component = this as Component;
                if (!ReferenceEquals(component, null) && !ReferenceEquals(component.gameObject, null)) component.gameObject.name = value;
                else _name = value;
            }
        }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        public static bool operator ==(Object x, Object y)
        {
            if (IsNull(x) || IsNull(y)) return IsNull(x) && IsNull(y);
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) { return !(x == y); }

        public static implicit operator bool(Object exists) { return !IsNull(exists); }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            return (other == null || o != null) && this == o;
        }

        public override int GetHashCode() { return base.GetHashCode(); }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (T found in Find<T>()) return found;
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return new List<T>(Find<T>()).ToArray();
        }

        // Live objects on active GameObjects, in creation order; assets are left out.
        static IEnumerable<T> Find<T>() where T : Object
        {
            foreach (GameObject go in Engine.objects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                if (go is T) yield return (T)(Object)go;
                foreach (Component component in go.components.ToArray())
                {
                    T match = component as T;
                    if (match != null && !component.destroyed) yield return match;
                }
            }
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Clone.Make(original, false, Vector3.zero, Quaternion.identity);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Clone.Make(original, true, position, rotation);
        }

        public static void Destroy(Object obj)
        {
            if (IsNull(obj) || obj.destroyPending) return;
            if (obj is Transform)
            {
                Debug.LogError("Destroying the Transform component is not allowed; destroy the GameObject instead.");
                return;
            }
            obj.destroyPending = true;
            Engine.pendingDestroys.Add(obj);
        }

        // The object's root survives Single scene loads.
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (go == null && target is Component) go = ((Component)target).gameObject;
            if (go == null) return;
            go.transform.root.gameObject.keepOnLoad = true;
        }
    }

    // Unity's serialized fields: public or [SerializeField], not static, readonly or
    // [NonSerialized], of a type Unity serializes. Fields of the engine's own base classes are
    // the engine's business and left out.
    internal static class SerializedFields
    {
        private static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();
        private static readonly Type[] s_Core = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject), typeof(Transform), typeof(GameObject) };

        internal static FieldInfo[] Fields(Type type)
        {
            FieldInfo[] fields;
            if (s_Fields.TryGetValue(type, out fields)) return fields;
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                if (Array.IndexOf(s_Core, t) >= 0) continue;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                    if (IsSerializable(f.FieldType)) list.Add(f);
                }
            }
            fields = list.ToArray();
            s_Fields[type] = fields;
            return fields;
        }

        static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            // Arrays or lists whose elements are themselves arrays or lists pass this check.
            // Unity's serializer does not serialize such nested collections.
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
            if (IsList(t)) return IsSerializable(t.GetGenericArguments()[0]);
            if (t.IsValueType) return t.Namespace == "UnityEngine" || t.IsDefined(typeof(SerializableAttribute), false);
            return IsPlainClass(t);
        }

        static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

        // A [Serializable] class of the game or a stand-in (not a System collection).
        static bool IsPlainClass(Type t)
        {
            return t.IsClass && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t) && !typeof(Object).IsAssignableFrom(t)
                && t.IsDefined(typeof(SerializableAttribute), false) && (t.Namespace == null || !t.Namespace.StartsWith("System"));
        }

        static object New(Type t)
        {
            return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
        }

        // As Unity's loader leaves a new object: strings empty, lists and arrays empty,
        // [Serializable] classes constructed (to a limited depth).
        internal static void Initialise(object target) { Initialise(target, 0); }

        static void Initialise(object target, int depth)
        {
            // Depths 0 to 7 are filled, so nested classes are set up eight levels deep. Unity's
            // serializer stops at a depth of ten.
            if (depth > 7) return;
            foreach (FieldInfo f in Fields(target.GetType()))
            {
                Type t = f.FieldType;
                object value = f.GetValue(target);
                if (value == null)
                {
                    if (t == typeof(string)) value = "";
                    else if (t.IsArray) value = Array.CreateInstance(t.GetElementType(), 0);
                    else if (IsList(t)) value = Activator.CreateInstance(t);
                    else if (IsPlainClass(t)) value = New(t);
                    f.SetValue(target, value);
                }
                if (value != null && IsPlainClass(t)) Initialise(value, depth + 1);
            }
        }

        // Copies the serialized fields of source into copy; references to objects that were
        // cloned (keys of map) point at their clones.
        internal static void CopyFields(object source, object copy, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in Fields(source.GetType()))
            {
                f.SetValue(copy, CopyValue(f.GetValue(source), map));
            }
        }

        static object CopyValue(object value, Dictionary<object, object> map)
        {
            if (value == null || value is string || value.GetType().IsValueType) return value;
            object mapped;
            // Through map, an object shared by several fields stays shared in the copy, and cycles
            // end here. Unity's serializer stores plain classes inline, so after its Instantiate
            // each field holds its own copy.
            if (map.TryGetValue(value, out mapped)) return mapped;
            if (value is Object) return value;
            Array array = value as Array;
            if (array != null)
            {
                Array arrayCopy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                map[value] = arrayCopy;
                for (int i = 0; i < array.Length; i++) arrayCopy.SetValue(CopyValue(array.GetValue(i), map), i);
                return arrayCopy;
            }
            IList list = value as IList;
            if (list != null)
            {
                IList listCopy = (IList)Activator.CreateInstance(value.GetType());
                map[value] = listCopy;
                foreach (object item in list) listCopy.Add(CopyValue(item, map));
                return listCopy;
            }
            object copy = New(value.GetType());
            map[value] = copy;
            CopyFields(value, copy, map);
            return copy;
        }
    }

    // Instantiate: a deep copy of a GameObject hierarchy with all its components, or of an asset.
    internal static class Clone
    {
        internal static Object Make(Object original, bool place, Vector3 position, Quaternion rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            Component component = original as Component;
            GameObject source = component != null ? component.gameObject : original as GameObject;
            if (source == null)
            {
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                map[original] = copy;
                SerializedFields.CopyFields(original, copy, map);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            GameObject root = CopyTree(source, map, pairs);
            foreach (KeyValuePair<Component, Component> pair in pairs)
            {
                SerializedFields.CopyFields(pair.Key, pair.Value, map);
                SerializedFields.Initialise(pair.Value);
            }
            root.name = source.name + "(Clone)";
            if (place)
            {
                root.transform.position = position;
                root.transform.rotation = rotation;
            }
            Lifecycle.SyncTree(root);
            return (Object)map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject copy = new GameObject(source.name);
            copy.tag = source.tag;
            copy.activeSelfValue = source.activeSelf;
            map[source] = copy;
            foreach (Component component in source.components.ToArray())
            {
                if (component.destroyed) continue;
                Component componentCopy = component is Transform && !(component is RectTransform) ? copy.transform : copy.AddComponentRaw(component.GetType());
                Behaviour behaviour = component as Behaviour;
                if (behaviour != null) ((Behaviour)componentCopy).enabledValue = behaviour.enabledValue;
                map[component] = componentCopy;
                pairs.Add(new KeyValuePair<Component, Component>(component, componentCopy));
            }
            Transform from = source.transform;
            Transform to = copy.transform;
            to.localPositionV = from.localPositionV;
            to.localRotationQ = from.localRotationQ;
            to.localScaleV = from.localScaleV;
            foreach (Transform child in from.children.ToArray())
            {
                GameObject childCopy = CopyTree(child.gameObject, map, pairs);
                childCopy.transform.parentT = to;
                to.children.Add(childCopy.transform);
            }
            return copy;
        }
    }
}
