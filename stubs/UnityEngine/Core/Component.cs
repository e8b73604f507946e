// Stand-in for Unity's Component, Behaviour, MonoBehaviour and ScriptableObject: lifecycle messages found by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject gameObjectRef;

        public GameObject gameObject { get { return gameObjectRef; } }
        public Transform transform { get { return gameObjectRef?.transformRef; } }
        public override string name { get { return gameObjectRef?.name; } set { gameObjectRef.name = value; } }
        public string tag { get { return gameObjectRef.tag; } set { gameObjectRef.tag = value; } }

        /// <summary>
        /// Only a string comparison: an undefined tag just gives false, where Unity reports an
        /// error for it.
        /// </summary>
        public bool CompareTag(string tag) { return gameObjectRef.CompareTag(tag); }
        public T GetComponent<T>() { return gameObjectRef.GetComponent<T>(); }
        public Component GetComponent(Type type) { return gameObjectRef.GetComponent(type); }
        /// <summary>
        /// A method that no component declares is skipped silently, where Unity's default
        /// SendMessage logs an error when nothing receives it.
        /// </summary>
        public void SendMessage(string methodName, object value = null) { gameObjectRef.SendMessage(methodName, value); }
    }

    public class Behaviour : Component
    {
        internal bool enabledSelf = true;
        internal bool awoken, enabledApplied, started;

        public bool enabled
        {
            get { return enabledSelf; }
            set { if (enabledSelf == value) return; enabledSelf = value; Sync(); }
        }

        public bool isActiveAndEnabled { get { return enabledApplied; } }

        // Sends Awake, OnEnable and OnDisable as the object's activation and the enabled flag ask.
        internal void Sync()
        {
            if (destroyed || gameObjectRef.building) return;
            bool live = gameObjectRef.applied;
            if (live && !awoken)
            {
                awoken = true;
                Send(this, "Awake");
                if (destroyed) return;
            }
            bool want = live && enabledSelf && !gameObjectRef.destroyed;
            if (want == enabledApplied) return;
            enabledApplied = want;
            Send(this, want ? "OnEnable" : "OnDisable");
        }

        #region Messages

        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo Find(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var found)) return found;
            for (var t = type; t != null && found == null; t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition) { found = m; break; }
            return methods[(type, name)] = found;
        }

        internal static bool Has(object target, string name) { return Find(target.GetType(), name) != null; }

        // Calls the named message if the target declares it; an exception is logged, as Unity does.
        internal static object Send(object target, string name, object arg = null)
        {
            var m = Find(target.GetType(), name);
            if (m == null) return null;
            try
            {
                return m.Invoke(target, m.GetParameters().Length == 1 ? new[] { arg } : null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        #endregion
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) { return Host.StartCoroutine(this, routine); }

        public void Invoke(string methodName, float time) { Host.invokes.Add(new Host.Call { target = this, method = methodName, time = Time.time + time }); }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            Behaviour.Send(so, "Awake");
            Behaviour.Send(so, "OnEnable");
            return so;
        }
    }
}
