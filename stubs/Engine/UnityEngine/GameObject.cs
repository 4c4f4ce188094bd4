// Stand-in for Unity's UnityEngine.GameObject (engine not available here).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        // A template (prefab asset or clone being built) is outside the scene.
        internal bool template;
        internal bool activeSelfField = true;

        /// <summary>
        /// Any int is stored here; Unity accepts only layers 0 to 31 and logs an error otherwise.
        /// </summary>
        public int layer;
        /// <summary>
        /// Any string is stored here; Unity throws when assigned a tag that is not defined in the
        /// tag list.
        /// </summary>
        public string tag = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, false)
        {
        }

        internal GameObject(string name, bool template)
        {
            this.name = name;
            this.template = template;
            components.Add(new Transform { go = this });
            if (!template)
            {
                EngineLoop.Attach();
                EngineLoop.objects.Add(this);
            }
        }

        public Transform transform
        {
            get { return (Transform)components[0]; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return activeSelfField; }
        }

        public bool activeInHierarchy
        {
            get { return !template && !destroyed && ActiveInTree; }
        }

        internal bool ActiveInTree
        {
            get
            {
                Transform parent = transform.parentT;
                return activeSelfField && (parent == null || parent.gameObject.ActiveInTree);
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelfField == value)
            {
                return;
            }
            bool was = activeInHierarchy;
            activeSelfField = value;
            if (was != activeInHierarchy)
            {
                Propagate(this, !was);
            }
        }

        // Sends Awake/OnEnable or OnDisable down the subtree whose activeInHierarchy changed.
        internal static void Propagate(GameObject go, bool active)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (go.activeInHierarchy != active)
                {
                    return;
                }
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null)
                {
                    if (active)
                    {
                        mb.Activate();
                    }
                    else
                    {
                        mb.Deactivate();
                    }
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeSelfField)
                {
                    Propagate(child.gameObject, active);
                }
            }
        }

        // Puts a built template into the scene, then wakes what is active.
        internal void GoLive()
        {
            MakeLive();
            if (activeInHierarchy)
            {
                Propagate(this, true);
            }
        }

        void MakeLive()
        {
            template = false;
            EngineLoop.Attach();
            EngineLoop.objects.Add(this);
            foreach (Component c in components)
            {
                if (c is MonoBehaviour)
                {
                    EngineLoop.Register((MonoBehaviour)c);
                }
            }
            foreach (Transform child in transform.children)
            {
                child.gameObject.MakeLive();
            }
        }

        internal RectTransform EnsureRectTransform()
        {
            RectTransform rect = components[0] as RectTransform;
            if (rect == null)
            {
                Transform old = transform;
                rect = new RectTransform { go = this };
                rect.TakeOver(old);
                components[0] = rect;
                old.destroyed = true;
            }
            return rect;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            return AddComponentInternal(componentType, true);
        }

        internal Component AddComponentInternal(Type type, bool addRequired)
        {
            if (type == typeof(RectTransform))
            {
                return EnsureRectTransform();
            }
            if (type == typeof(Transform))
            {
                return transform;
            }
            // DisallowMultipleComponent is not checked here, so a second copy is always added;
            // Unity refuses it and returns null.
            if (addRequired)
            {
                foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                {
                    if (GetComponent(r.m_Type0) == null)
                    {
                        AddComponentInternal(r.m_Type0, true);
                    }
                }
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            Serialization.FillDefaults(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && !template)
            {
                EngineLoop.Register(mb);
                if (activeInHierarchy)
                {
                    mb.Activate();
                }
            }
            return c;
        }

        public T GetComponent<T>()
        {
            // A type that is neither a component nor an interface just gives default here; Unity
            // throws an ArgumentException.
            return GetComponent(typeof(T)) is T c ? c : default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (!c.destroyed && type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            var found = new List<T>();
            foreach (Component c in components)
            {
                if (!c.destroyed && c is T t)
                {
                    found.Add(t);
                }
            }
            return found.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.ActiveInTree)
            {
                return;
            }
            found.AddRange(go.GetComponents<T>());
            foreach (Transform child in go.transform.children)
            {
                Collect(child.gameObject, includeInactive, found);
            }
        }

        internal override void DestroyNow()
        {
            if (destroyed)
            {
                return;
            }
            DestroyTree();
            Transform parent = transform.parentT;
            if (parent != null)
            {
                parent.children.Remove(transform);
                transform.parentT = null;
            }
        }

        void DestroyTree()
        {
            foreach (Transform child in transform.children.ToArray())
            {
                child.gameObject.DestroyTree();
            }
            for (int i = components.Count - 1; i >= 1; i--)
            {
                components[i].DestroyNow();
            }
            transform.destroyed = true;
            destroyed = true;
            EngineLoop.objects.Remove(this);
        }
    }
}
