// Stand-in for the Unity engine: Transform and RectTransform (the hierarchy, local and world placement).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        [NonSerialized] internal Transform parentT;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        internal void TakeOver(Transform old)
        {
            localPosition = old.localPosition; localRotation = old.localRotation; localScale = old.localScale;
            parentT = old.parentT;
            if (parentT != null) parentT.children[parentT.children.IndexOf(old)] = this;
            children.AddRange(old.children);
            foreach (var c in children) c.parentT = this;
        }

        public Transform parent { get { return parentT; } set { SetParent(value, true); } }
        public Transform root { get { return parentT == null ? this : parentT.root; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }

        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position; Quaternion rot = rotation; Vector3 scale = lossyScale;
            bool wasActive = gameObject.activeInHierarchy;
            if (parentT != null) parentT.children.Remove(this);
            parentT = p;
            if (p != null)
            {
                p.children.Add(this);
                if (p.gameObject.isAsset) foreach (var g in Engine.Hierarchy(gameObject)) g.isAsset = true;
                if (p.gameObject.dontDestroy) gameObject.MarkDontDestroy();
            }
            if (worldPositionStays)
            {
                position = pos; rotation = rot;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            bool isActive = gameObject.activeInHierarchy;
            if (wasActive != isActive) Engine.ActivationChanged(gameObject, isActive);
        }
        static float Div(float a, float b) { return b == 0f ? a : a / b; }

        public Vector3 position
        {
            get { return parentT == null ? localPosition : parentT.TransformPoint(localPosition); }
            set { localPosition = parentT == null ? value : parentT.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return parentT == null ? localRotation : parentT.rotation * localRotation; }
            set { localRotation = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
        }
        public Vector3 lossyScale
        {
            get { return parentT == null ? localScale : Vector3.Scale(parentT.lossyScale, localScale); }
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = localPosition + localRotation * Vector3.Scale(localScale, p);
            return parentT == null ? v : parentT.TransformPoint(v);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (parentT != null) p = parentT.InverseTransformPoint(p);
            Vector3 v = Quaternion.Inverse(localRotation) * (p - localPosition);
            return new Vector3(Div(v.x, localScale.x), Div(v.y, localScale.y), Div(v.z, localScale.z));
        }

        public Transform Find(string n)
        {
            Transform t = this;
            foreach (var part in n.Split('/'))
            {
                Transform next = null;
                foreach (var c in t.children) if (c.name == part) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }
        public bool IsChildOf(Transform p) { for (var t = this; t != null; t = t.parentT) if (t == p) return true; return false; }
        /// <summary>
        /// A root always reports 0, and SetSiblingIndex ignores roots, whereas Unity orders root
        /// objects within their scene.
        /// </summary>
        public int GetSiblingIndex() { return parentT == null ? 0 : parentT.children.IndexOf(this); }
        public void SetSiblingIndex(int index)
        {
            if (parentT == null) return;
            parentT.children.Remove(this);
            parentT.children.Insert(Math.Max(0, Math.Min(index, parentT.children.Count)), this);
        }
        public void SetAsLastSibling() { if (parentT != null) SetSiblingIndex(parentT.children.Count); }
        public void SetAsFirstSibling() { SetSiblingIndex(0); }
    }

    public sealed class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f), anchorMax = new Vector2(0.5f, 0.5f), pivot = new Vector2(0.5f, 0.5f);
        public Vector2 anchoredPosition;
        public Vector2 sizeDelta = new Vector2(100f, 100f);

        Vector2 ParentSize()
        {
            return parentT is RectTransform p && p.GetComponent<Canvas>() == null
                ? p.rect.size : new Vector2(Screen.width, Screen.height);
        }
        public Rect rect
        {
            get
            {
                Vector2 ps = parentT is RectTransform || parentT == null ? ParentSize() : Vector2.zero;
                Vector2 size = sizeDelta + Vector2.Scale(anchorMax - anchorMin, ps);
                return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
            }
        }
        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            int i = (int)axis;
            Vector2 ps = ParentSize();
            Vector2 sd = sizeDelta;
            if (i == 0) sd.x = size - (anchorMax.x - anchorMin.x) * ps.x; else sd.y = size - (anchorMax.y - anchorMin.y) * ps.y;
            sizeDelta = sd;
        }
    }
}
