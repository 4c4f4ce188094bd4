// Stand-in for Unity's UnityEngine.Object, HideFlags and the serialization attributes (engine not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags
    {
        DontSave = 52,
        HideAndDontSave = 61
    }

    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;

        public RequireComponent(Type requiredComponent)
        {
            m_Type0 = requiredComponent;
        }
    }

    public sealed class ExecuteInEditMode : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class DefaultExecutionOrder : Attribute
    {
        public DefaultExecutionOrder(int order)
        {
            this.order = order;
        }

        public int order { get; private set; }
    }

    public class Object
    {
        static int nextId;
        int id = Interlocked.Increment(ref nextId);
        string objectName = string.Empty;
        internal bool destroyed;

        public HideFlags hideFlags;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (other != null && (object)o == null)
            {
                return false;
            }
            return this == o;
        }

        public override int GetHashCode()
        {
            return id;
        }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = (object)x == null || x.destroyed;
            bool yNull = (object)y == null || y.destroyed;
            if (xNull || yNull)
            {
                return xNull && yNull;
            }
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public static implicit operator bool(Object exists)
        {
            return exists != null;
        }

        internal virtual void DestroyNow()
        {
            destroyed = true;
        }

        public static void Destroy(Object obj)
        {
            if ((object)obj != null)
            {
                EngineLoop.QueueDestroy(obj);
            }
        }

        public static void DestroyImmediate(Object obj)
        {
            if ((object)obj != null)
            {
                obj.DestroyNow();
            }
        }

        // Scenes are never unloaded here.
        public static void DontDestroyOnLoad(Object target)
        {
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var found = new List<T>();
            foreach (GameObject go in EngineLoop.objects.ToArray())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                if (go is T g)
                {
                    found.Add(g);
                }
                foreach (Component c in go.components)
                {
                    if (c is T t)
                    {
                        found.Add(t);
                    }
                }
            }
            return found.ToArray();
        }

        public static GameObject Instantiate(GameObject original)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject clone = CloneTree(original, map);
            clone.name = original.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component && !(pair.Key is Transform))
                {
                    Serialization.CopyFields((Component)pair.Key, (Component)pair.Value, map);
                }
            }
            clone.GoLive();
            return clone;
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var clone = new GameObject(source.name, true);
            clone.activeSelfField = source.activeSelf;
            clone.layer = source.layer;
            clone.tag = source.tag;
            clone.hideFlags = source.hideFlags;
            if (source.transform is RectTransform)
            {
                clone.EnsureRectTransform();
            }
            clone.transform.CopyLocal(source.transform);
            map[source] = clone;
            map[source.transform] = clone.transform;
            for (int i = 1; i < source.components.Count; i++)
            {
                Component c = source.components[i];
                Component copy = clone.AddComponentInternal(c.GetType(), false);
                if (c is Behaviour)
                {
                    ((Behaviour)copy).enabledField = ((Behaviour)c).enabledField;
                }
                map[c] = copy;
            }
            foreach (Transform child in source.transform.children.ToArray())
            {
                CloneTree(child.gameObject, map).transform.SetParent(clone.transform, false);
            }
            return clone;
        }
    }

    // Like Unity's serializer: fills empty collections and events, copies fields on Instantiate.
    static class Serialization
    {
        static readonly Dictionary<Type, FieldInfo[]> fields = new Dictionary<Type, FieldInfo[]>();

        static FieldInfo[] Fields(Type type)
        {
            lock (fields)
            {
                FieldInfo[] result;
                if (fields.TryGetValue(type, out result))
                {
                    return result;
                }
                var list = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                {
                    bool engine = t.Assembly == typeof(Object).Assembly;
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && !typeof(Delegate).IsAssignableFrom(f.FieldType)
                            && (engine || f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
                        {
                            list.Add(f);
                        }
                    }
                }
                result = list.ToArray();
                fields[type] = result;
                return result;
            }
        }

        static bool IsEvent(Type t)
        {
            for (; t != null; t = t.BaseType)
            {
                if (t.Namespace == "UnityEngine.Events" && t.Name.StartsWith("UnityEvent", StringComparison.Ordinal))
                {
                    return true;
                }
            }
            return false;
        }

        internal static void FillDefaults(Component c)
        {
            foreach (FieldInfo f in Fields(c.GetType()))
            {
                Type t = f.FieldType;
                if (f.GetValue(c) != null)
                {
                    continue;
                }
                if (t.IsArray)
                {
                    f.SetValue(c, Array.CreateInstance(t.GetElementType(), 0));
                }
                else if ((t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) || (IsEvent(t) && !t.IsAbstract))
                {
                    f.SetValue(c, Activator.CreateInstance(t));
                }
            }
        }

        internal static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in Fields(from.GetType()))
            {
                f.SetValue(to, Copy(f.GetValue(from), map));
            }
        }

        static object Copy(object value, Dictionary<Object, Object> map)
        {
            if (value == null)
            {
                return null;
            }
            Type t = value.GetType();
            if (value is Object)
            {
                Object mapped;
                return map.TryGetValue((Object)value, out mapped) ? mapped : value;
            }
            if (IsEvent(t))
            {
                return Activator.CreateInstance(t);
            }
            if (value is Array)
            {
                var array = (Array)((Array)value).Clone();
                for (int i = 0; i < array.Length; i++)
                {
                    array.SetValue(Copy(array.GetValue(i), map), i);
                }
                return array;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value)
                {
                    list.Add(Copy(item, map));
                }
                return list;
            }
            return value;
        }
    }
}
