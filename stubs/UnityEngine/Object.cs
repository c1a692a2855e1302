// Stand-in for the Unity engine: Object, the base of what the engine owns, with Unity's fake null,
// Destroy, Instantiate and the Find family.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Only None exists here, while Unity's enum also offers InstanceID.
    /// </summary>
    public enum FindObjectsSortMode { None }

    public class Object
    {
        [NonSerialized] internal bool destroyed;
        [NonSerialized] string objectName;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && IsNull(this); }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return IsNull(this) ? "null" : name + " (" + GetType().FullName + ")"; }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t) { if (!IsNull(obj)) Engine.ScheduleDestroy(obj, t); }
        public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) Engine.DestroyNow(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            if (go.transform.parent != null) { Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects."); return; }
            go.MarkDontDestroy();
        }

        public static T FindAnyObjectByType<T>() where T : Object { return Engine.FindAll<T>().FirstOrDefault(); }
        public static T FindFirstObjectByType<T>() where T : Object { return Engine.FindAll<T>().FirstOrDefault(); }
        public static T[] FindObjectsByType<T>(FindObjectsSortMode sortMode) where T : Object { return Engine.FindAll<T>().ToArray(); }

        public static T Instantiate<T>(T original, Transform parent) where T : Object { return Clone(original, null, parent, false); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return Clone(original, (position, rotation), null, true); }

        // Deep copy of the GameObject hierarchy: serialized fields are copied, and references into the
        // copied hierarchy are remapped; Awake and OnEnable run once the whole copy stands.
        static T Clone<T>(T original, (Vector3, Quaternion)? place, Transform parent, bool worldStays) where T : Object
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            // The original must be a GameObject: a component passed here fails this cast, whereas
            // Unity clones the component's whole GameObject and returns the copied component.
            var source = (GameObject)(Object)original;
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyHierarchy(source, map);
            copy.name = source.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
            if (parent != null) copy.transform.SetParent(parent, worldStays && place == null);
            if (place != null) { copy.transform.position = place.Value.Item1; copy.transform.rotation = place.Value.Item2; }
            Engine.Awaken(copy);
            return (T)(Object)copy;
        }

        static GameObject CopyHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name, source.transform is RectTransform);
            map[source] = go;
            go.tag = source.tag; go.layer = source.layer;
            go.SetActiveRaw(source.activeSelf);
            var st = source.transform; var t = go.transform;
            map[st] = t;
            t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
            if (st is RectTransform sr && t is RectTransform tr)
            {
                tr.anchorMin = sr.anchorMin; tr.anchorMax = sr.anchorMax; tr.pivot = sr.pivot;
                tr.anchoredPosition = sr.anchoredPosition; tr.sizeDelta = sr.sizeDelta;
            }
            foreach (var c in source.components)
            {
                if (c is Transform) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                go.AttachRaw(nc);
                map[c] = nc;
            }
            for (int i = 0; i < st.childCount; i++)
                CopyHierarchy(st.GetChild(i).gameObject, map).transform.SetParent(t, false);
            return go;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (Type type = from.GetType(); type != typeof(Component) && type != null; type = type.BaseType)
            {
                bool engine = type.Assembly == typeof(Object).Assembly;
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly) continue;
                    if (!engine && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    f.SetValue(to, CopyValue(f.GetValue(from), map));
                }
            }
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out var m) ? m : o;
            if (value != null && Engine.IsUnityEvent(value.GetType())) return Activator.CreateInstance(value.GetType());
            if (value is Array a)
            {
                var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map), i);
                return na;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                var nl = (IList)Activator.CreateInstance(value.GetType());
                foreach (var item in list) nl.Add(CopyValue(item, map));
                return nl;
            }
            // Any other reference, such as an instance of a plain serializable class, is shared
            // between original and clone here, whereas Unity's serializer gives the clone its own
            // copy.
            return value;
        }
    }
}
