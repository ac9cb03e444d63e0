// The host's stand-in for Unity's inspector: it makes GameObjects, sets serialized fields (private
// ones too) by reflection, and gives a component the child objects that its fields point at (a
// Text, an Image, an Animation, a plain GameObject...), as a scene saved in the editor would hold
// them. Art is left blank.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Host
{
    static class Wire
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static readonly Assembly GameAssembly = typeof(UserDataManager).Assembly;

        /// <summary>A new GameObject (a UI one, with a RectTransform), under parent if given.</summary>
        public static GameObject Go(string name, Transform parent = null)
        {
            var go = new GameObject(name);
            go.AddComponent<RectTransform>();
            if (parent != null)
            {
                go.transform.SetParent(parent, false);
            }
            return go;
        }

        public static GameObject Go(string name, GameObject parent)
        {
            return Go(name, parent.transform);
        }

        /// <summary>A prefab: an asset GameObject that only Instantiate brings to life.</summary>
        public static GameObject Prefab(string name)
        {
            GameObject go = Engine.CreateAsset(name);
            go.AddComponent<RectTransform>();
            return go;
        }

        /// <summary>Adds T, sets the given fields, then fills the fields still empty.</summary>
        public static T Add<T>(GameObject go, params object[] fieldsAndValues) where T : Component
        {
            T c = go.GetComponent<T>() ?? go.AddComponent<T>();
            Set(c, fieldsAndValues);
            Fill(c);
            return c;
        }

        /// <summary>Sets serialized fields by name: Set(c, "_field", value, "_other", value2...).</summary>
        public static T Set<T>(T target, params object[] fieldsAndValues)
        {
            for (int i = 0; i + 1 < fieldsAndValues.Length; i += 2)
            {
                string name = (string)fieldsAndValues[i];
                FieldInfo f = Field(target.GetType(), name);
                if (f == null)
                {
                    throw new ArgumentException(target.GetType().Name + " has no field " + name);
                }
                f.SetValue(target, Value(fieldsAndValues[i + 1], f.FieldType));
            }
            return target;
        }

        public static object Get(object target, string name)
        {
            return Field(target.GetType(), name).GetValue(target);
        }

        static FieldInfo Field(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, Fields);
                if (f != null)
                {
                    return f;
                }
            }
            return null;
        }

        /// <summary>Lets a plain array stand for a serialized List or array of the field's type.</summary>
        static object Value(object value, Type fieldType)
        {
            var items = value as Array;
            if (items == null || fieldType.IsInstanceOfType(value))
            {
                return value;
            }
            Type element = fieldType.IsArray ? fieldType.GetElementType() : fieldType.GetGenericArguments()[0];
            Array typed = Array.CreateInstance(element, items.Length);
            for (int i = 0; i < items.Length; i++)
            {
                typed.SetValue(items.GetValue(i), i);
            }
            if (fieldType.IsArray)
            {
                return typed;
            }
            var list = (System.Collections.IList)Activator.CreateInstance(fieldType);
            foreach (object o in typed)
            {
                list.Add(o);
            }
            return list;
        }

        /// <summary>
        /// Gives every empty serialized field of an engine or plugin type (GameObject, Transform,
        /// Text, Image, Animation, Button, Slider...) a child object of that name holding it. A
        /// GameObject field named as a prefab gets a blank prefab. The game's own component types
        /// are wired by the scene builders.
        /// </summary>
        public static void Fill(Component c)
        {
            for (Type t = c.GetType(); t != null && t.Assembly == GameAssembly; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    if (!Serialized(f) || !Empty(f.GetValue(c)))
                    {
                        continue;
                    }
                    Type type = f.FieldType;
                    if (type == typeof(GameObject))
                    {
                        f.SetValue(c, f.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0
                            ? Prefab(f.Name.TrimStart('_')) : Go(f.Name.TrimStart('_'), c.transform));
                    }
                    else if (typeof(Transform).IsAssignableFrom(type))
                    {
                        f.SetValue(c, Go(f.Name.TrimStart('_'), c.transform).transform);
                    }
                    else if (typeof(Component).IsAssignableFrom(type) && type.Assembly != GameAssembly && !type.IsAbstract)
                    {
                        f.SetValue(c, AddComponent(Go(f.Name.TrimStart('_'), c.transform), type));
                    }
                }
            }
        }

        /// <summary>AddComponent with a type known only at run time.</summary>
        public static Component AddComponent(GameObject go, Type type)
        {
            return (Component)typeof(GameObject).GetMethod("AddComponent", Type.EmptyTypes).MakeGenericMethod(type).Invoke(go, null);
        }

        static Type[] _behaviours;

        /// <summary>The behaviours on a GameObject (the game's, then the engine's and plugins': a Text, an AudioSource...), shown or hidden.</summary>
        public static IEnumerable<Component> Components(GameObject go)
        {
            _behaviours = _behaviours ?? GameAssembly.GetTypes().Concat(typeof(MonoBehaviour).Assembly.GetTypes()).Where(t => typeof(Behaviour).IsAssignableFrom(t) && !t.IsGenericTypeDefinition).ToArray();
            MethodInfo get = typeof(GameObject).GetMethod("GetComponent", Type.EmptyTypes);
            return _behaviours.Select(t => (Component)get.MakeGenericMethod(t).Invoke(go, null)).Where(c => c != null).Distinct();
        }

        /// <summary>FindObjectsOfType with a type known only at run time.</summary>
        public static UnityEngine.Object[] FindObjectsOfType(Type type)
        {
            return (UnityEngine.Object[])typeof(UnityEngine.Object).GetMethod("FindObjectsOfType", Type.EmptyTypes).MakeGenericMethod(type).Invoke(null, null);
        }

        static bool Serialized(FieldInfo f)
        {
            return !f.IsStatic && f.GetCustomAttributes(typeof(NonSerializedAttribute), false).Length == 0 && !f.IsInitOnly
                && (f.IsPublic || f.GetCustomAttributes(typeof(SerializeField), false).Length > 0);
        }

        static bool Empty(object value)
        {
            var o = value as UnityEngine.Object;
            return value == null || (o != null && o == null);
        }

        /// <summary>A legacy Animation whose default clip has the given name.</summary>
        public static Animation Anim(GameObject go, string clip = null)
        {
            Animation a = go.GetComponent<Animation>() ?? go.AddComponent<Animation>();
            if (clip != null)
            {
                a.clip = a.GetClip(clip);
            }
            return a;
        }

        /// <summary>A UI child holding one component of type T.</summary>
        public static T Child<T>(GameObject parent, string name, params object[] fieldsAndValues) where T : Component
        {
            return Add<T>(Go(name, parent), fieldsAndValues);
        }

        public static List<T> List<T>(params T[] items)
        {
            return new List<T>(items);
        }
    }
}
