// Stand-in for the Unity engine: GameObject, its components, activation and the name and tag lookups.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] bool active = true;
        [NonSerialized] internal bool dontDestroy, isAsset;
        [NonSerialized] internal long order;
        public string tag = "Untagged";
        public int layer;

        public GameObject(string name) : this(name, false) { }

        internal GameObject(string name, bool rect)
        {
            this.name = name;
            AttachRaw(rect ? new RectTransform() : new Transform());
            Engine.Register(this);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy
        {
            get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public bool CompareTag(string t) { return tag == t; }

        internal void SetActiveRaw(bool value) { active = value; }
        internal void AttachRaw(Component c) { c.gameObject = this; components.Add(c); }

        public void SetActive(bool value)
        {
            if (value == active) return;
            bool was = activeInHierarchy;
            active = value;
            bool now = activeInHierarchy;
            if (was != now) Engine.ActivationChanged(this, now);
        }

        internal void MarkDontDestroy()
        {
            foreach (var go in Engine.Hierarchy(this)) go.dontDestroy = true;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var rt in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (rt != null && GetComponent(rt) == null) AddComponent(rt);
            if (type == typeof(Transform)) return transform;
            if (type == typeof(RectTransform)) return MakeRect();
            if ((type == typeof(Rigidbody2D) || type.IsSubclassOf(typeof(Rigidbody2D))) && GetComponent<Rigidbody2D>() != null
                || Engine.IsGraphic(type) && components.Any(c => Engine.IsGraphic(c.GetType())))
            {
                Debug.LogError("Can't add component '" + type.Name + "' to " + name + " because such a component is already added to the game object!");
                return null;
            }
            var comp = (Component)Activator.CreateInstance(type, true);
            Engine.InitSerialized(comp);
            AttachRaw(comp);
            if (!isAsset) Engine.Added(comp);
            return comp;
        }

        RectTransform MakeRect()
        {
            if (transform is RectTransform r) return r;
            var old = transform;
            var rt = new RectTransform { gameObject = this };
            rt.TakeOver(old);
            components[0] = rt;
            old.destroyed = true;
            return rt;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (var c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T[] GetComponents<T>() { return components.Where(c => !c.destroyed).OfType<T>().ToArray(); }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return Engine.Hierarchy(this).Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.GetComponents<T>()).ToArray();
        }
        public T GetComponentInParent<T>() { return GetComponentsInParent<T>().FirstOrDefault(); }
        /// <summary>
        /// Every ancestor is searched whether or not it is active, while Unity's overload without
        /// includeInactive returns only components on active GameObjects.
        /// </summary>
        public T[] GetComponentsInParent<T>()
        {
            var found = new List<T>();
            for (var t = transform; t != null; t = t.parent) found.AddRange(t.gameObject.GetComponents<T>());
            return found.ToArray();
        }

        // Calls methodName on every MonoBehaviour of this object, as Unity's collision messages do.
        internal void SendMessageToScripts(string methodName, object arg)
        {
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed) Engine.Call(mb, methodName, arg);
        }

        /// <summary>
        /// Only an exact name match on an active object counts here, whereas Unity also reads a
        /// name containing '/' as a path down the hierarchy.
        /// </summary>
        public static GameObject Find(string name)
        {
            return Engine.SceneObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }
        /// <summary>
        /// A tag that is not defined just gives null in this stub, unlike Unity, which throws; the
        /// match is on the public tag string alone.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            return Engine.SceneObjects().FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
        }
    }
}
