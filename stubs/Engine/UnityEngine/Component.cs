// Stand-in for Unity's UnityEngine.Component, Behaviour, MonoBehaviour and ScriptableObject (engine not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject
        {
            get { return go; }
        }

        public Transform transform
        {
            get { return go.transform; }
        }

        public override string name
        {
            get { return go == null ? base.name : go.name; }
            set
            {
                if (go == null)
                {
                    base.name = value;
                }
                else
                {
                    go.name = value;
                }
            }
        }

        public string tag
        {
            get { return go.tag; }
        }

        public T GetComponent<T>()
        {
            return go.GetComponent<T>();
        }

        public T[] GetComponents<T>()
        {
            return go.GetComponents<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return go.GetComponentInChildren<T>(includeInactive);
        }

        internal override void DestroyNow()
        {
            if (destroyed)
            {
                return;
            }
            if (this is Transform && !go.destroyed)
            {
                Debug.LogError("Can't destroy Transform component of '" + name + "'. Destroy the GameObject instead.");
                return;
            }
            go.components.Remove(this);
            base.DestroyNow();
        }
    }

    public class Behaviour : Component
    {
        internal bool enabledField = true;

        public bool enabled
        {
            get { return enabledField; }
            set
            {
                if (enabledField != value)
                {
                    enabledField = value;
                    EnabledChanged();
                }
            }
        }

        public bool isActiveAndEnabled
        {
            get { return enabledField && go.activeInHierarchy; }
        }

        internal virtual void EnabledChanged()
        {
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool running;
        internal bool started;

        internal object Send(string message, params object[] args)
        {
            return Messages.Send(this, message, args);
        }

        internal bool Has(string message)
        {
            return Messages.Find(GetType(), message) != null;
        }

        internal void Activate()
        {
            if (destroyed)
            {
                return;
            }
            if (!awoken)
            {
                awoken = true;
                Send("Awake");
            }
            if (enabledField && !running && !destroyed && go.activeInHierarchy)
            {
                running = true;
                Send("OnEnable");
            }
        }

        internal void Deactivate()
        {
            if (running)
            {
                running = false;
                Send("OnDisable");
            }
            StopAllCoroutines();
        }

        internal override void EnabledChanged()
        {
            if (enabledField)
            {
                if (awoken && go.activeInHierarchy)
                {
                    Activate();
                }
            }
            else if (running)
            {
                running = false;
                Send("OnDisable");
            }
        }

        internal override void DestroyNow()
        {
            if (destroyed)
            {
                return;
            }
            Deactivate();
            if (awoken)
            {
                Send("OnDestroy");
            }
            base.DestroyNow();
            EngineLoop.Unregister(this);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (!go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            EngineLoop.coroutines.Add(co);
            co.Step();
            return co;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                routine.done = true;
            }
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine co in EngineLoop.coroutines)
            {
                if (co.owner == this)
                {
                    co.done = true;
                }
            }
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            // Only the constructor runs here. Unity's CreateInstance also calls Awake and OnEnable
            // on the new ScriptableObject.
            return (ScriptableObject)Activator.CreateInstance(type, true);
        }
    }

    // Calls the engine messages (Awake, Update, ...) a script declares, public or not.
    static class Messages
    {
        static readonly Dictionary<Type, Dictionary<string, MethodInfo>> cache = new Dictionary<Type, Dictionary<string, MethodInfo>>();
        /// <summary>
        /// Only the messages named here are ever found or sent. Unity also sends many others, such
        /// as collision, trigger and mouse messages, which a script in this stub will never
        /// receive.
        /// </summary>
        static readonly string[] names = { "Awake", "OnEnable", "Start", "FixedUpdate", "Update", "LateUpdate", "OnGUI", "OnPreCull", "OnDisable", "OnDestroy", "OnApplicationPause", "OnApplicationFocus", "OnApplicationQuit" };

        internal static MethodInfo Find(Type type, string message)
        {
            Dictionary<string, MethodInfo> map;
            lock (cache)
            {
                if (!cache.TryGetValue(type, out map))
                {
                    map = new Dictionary<string, MethodInfo>();
                    for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    {
                        foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        {
                            int args = m.Name.StartsWith("OnApplication", StringComparison.Ordinal) && m.Name != "OnApplicationQuit" ? 1 : 0;
                            if (Array.IndexOf(names, m.Name) >= 0 && !map.ContainsKey(m.Name) && m.GetParameters().Length == args && !m.ContainsGenericParameters)
                            {
                                map[m.Name] = m;
                            }
                        }
                    }
                    cache[type] = map;
                }
            }
            MethodInfo found;
            return map.TryGetValue(message, out found) ? found : null;
        }

        internal static object Send(object target, string message, params object[] args)
        {
            MethodInfo m = Find(target.GetType(), message);
            if (m == null)
            {
                return null;
            }
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            return null;
        }
    }
}
