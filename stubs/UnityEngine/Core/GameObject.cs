// Stand-in for Unity's GameObject (headless): components, tag, layer, activation cascading to children.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform transformRef;
        internal bool activeSelfFlag = true;
        internal bool applied;   // the behaviours were told this object is active in hierarchy
        internal bool building;  // made by Instantiate, not live yet
        internal SceneManagement.Scene scene;

        /// <summary>
        /// Any string is kept here, where Unity rejects a tag that is not defined in the project.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any int is kept here, where Unity accepts only 0 to 31 and logs an error for other
        /// values.
        /// </summary>
        public int layer { get; set; }

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components) : this(name, Array.IndexOf(components, typeof(RectTransform)) >= 0, true)
        {
            scene = SceneManagement.SceneManager.GetActiveScene();
            building = false;
            Refresh();
            foreach (var type in components)
                if (type != typeof(Transform) && type != typeof(RectTransform)) AddComponent(type);
        }

        internal GameObject(string name, bool rect, bool active)
        {
            this.name = name;
            activeSelfFlag = active;
            building = true;
            transformRef = rect ? new RectTransform() : new Transform();
            Attach(transformRef);
            Host.objects.Add(this);
        }

        internal void Attach(Component c)
        {
            c.gameObjectRef = this;
            components.Add(c);
            if (c is Behaviour b) Host.behaviours.Add(b);
        }

        public Transform transform { get { return transformRef; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return activeSelfFlag; } }
        public bool activeInHierarchy { get { return activeSelfFlag && (transformRef.parentRef == null || transformRef.parentRef.gameObject.activeInHierarchy); } }
        public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

        public void SetActive(bool value)
        {
            if (destroyed || activeSelfFlag == value) return;
            activeSelfFlag = value;
            Refresh();
        }

        public bool CompareTag(string tag) { return this.tag == tag; }

        // Brings the behaviours of this object and its children in line with activeInHierarchy.
        internal void Refresh()
        {
            if (building || destroyed) return;
            bool now = activeInHierarchy;
            if (now != applied)
            {
                applied = now;
                foreach (var c in components.ToArray())
                {
                    if (c is Behaviour b) b.Sync();
                    if (!now && c is MonoBehaviour m) Host.StopCoroutines(m);
                }
            }
            foreach (var child in transformRef.children.ToArray()) child.gameObject.Refresh();
        }

        // A clone made by Instantiate goes live: Awake and OnEnable run, parents first.
        internal void Activate()
        {
            Unbuild();
            Refresh();
        }

        void Unbuild()
        {
            building = false;
            foreach (var child in transformRef.children) child.gameObject.Unbuild();
        }

        /// <summary>
        /// A tag that is not defined gives null here, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindWithTag(string tag)
        {
            foreach (var go in Host.objects)
                if (!go.destroyed && !go.building && go.activeInHierarchy && go.tag == tag) return go;
            return null;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform)) return transformRef;
            if (type == typeof(RectTransform))
            {
                if (!(transformRef is RectTransform)) transformRef.ReplaceWith(new RectTransform());
                return transformRef;
            }
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var t in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
                    if (t != null && GetComponent(t) == null) AddComponent(t);
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (c is Behaviour b) b.Sync();
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (var c in components)
                if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public void SendMessage(string methodName, object value = null)
        {
            foreach (var c in components.ToArray())
                if (c is Behaviour b && !c.destroyed) Behaviour.Send(b, methodName, value);
        }
    }
}
