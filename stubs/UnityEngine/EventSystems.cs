// Stand-in for the Unity engine: EventSystem and input modules, and the host's entry points that turn "press NAME" / "set NAME VALUE" into UI clicks under uGUI's raycast rules.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        // Clicks the nth (from 1) active Button or Toggle named name; null on success, else why it could not be reached.
        public static string HostPress(string name, int nth = 1)
        {
            return Reach(name, s => s is Button || s is Toggle, "Button or Toggle", s =>
            {
                if (s is Button b) b.Press(); else ((Toggle)s).Press();
                return null;
            }, nth);
        }

        // Moves the active Slider named name to value, or picks option value of the TMP_Dropdown named name.
        public static string HostSet(string name, string value)
        {
            return Reach(name, s => s is Slider || s is TMP_Dropdown, "Slider or TMP_Dropdown", s =>
            {
                if (s is Slider slider)
                {
                    if (!float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out float f)) return "\"" + value + "\" is not a number";
                    slider.value = f;
                    return null;
                }
                var dropdown = (TMP_Dropdown)s;
                if (!int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i)) return "\"" + value + "\" is not an option index";
                if (i < 0 || i >= dropdown.options.Count) return name + " has no option " + i + " (it has " + dropdown.options.Count + ")";
                dropdown.value = i;
                return null;
            });
        }

        // Candidates are counted in the order the host's screen lists them: by canvas sortingOrder, then in hierarchy order.
        static string Reach(string name, Func<Selectable, bool> kind, string kindName, Func<Selectable, string> act, int nth = 1)
        {
            var found = new List<Selectable>();
            foreach (var root in FindObjectsByType<Canvas>(FindObjectsSortMode.None).OrderBy(c => c.sortingOrder))
                if (root.GetComponentsInParent<Canvas>().Length == 1)
                    foreach (var s in root.GetComponentsInChildren<Selectable>())
                        if (kind(s) && s.name == name && s.gameObject.activeInHierarchy) found.Add(s);
            if (found.Count == 0) return "no active " + kindName + " named " + name;
            if (nth < 1 || nth > found.Count) return "no " + kindName + " number " + nth + " named " + name + " (" + found.Count + " active)";
            Selectable target = found[nth - 1];
            if (!HasInputModule()) return "no EventSystem with an input module";
            Canvas canvas = UIUtil.NearestCanvas(target.transform);
            if (canvas == null) return name + " is on no Canvas";
            if (!canvas.enabled) return name + "'s Canvas " + canvas.name + " is disabled";
            if (!HasRaycaster(canvas)) return name + "'s Canvas " + canvas.name + " has no enabled GraphicRaycaster";
            if (!target.enabled) return name + " is disabled";
            if (!target.interactable) return name + " is not interactable";
            Graphic g = target.HitGraphic;
            if (g == null) return name + " has no Graphic to click";
            if (!g.isActiveAndEnabled || !g.raycastTarget) return name + "'s graphic " + g.name + " is not a raycast target";
            foreach (var cg in UIUtil.Groups(target.transform))
            {
                if (!cg.interactable) return name + " is not interactable (CanvasGroup on " + cg.name + ")";
                if (!cg.blocksRaycasts) return name + " gets no clicks (CanvasGroup on " + cg.name + " does not block raycasts)";
            }
            Graphic blocker = FindBlocker(target.transform, canvas);
            if (blocker != null) return name + " is blocked by " + blocker.name;
            return act(target);
        }

        static bool HasInputModule()
        {
            foreach (var es in FindObjectsByType<EventSystem>(FindObjectsSortMode.None))
                if (es.isActiveAndEnabled)
                    foreach (var m in es.GetComponents<BaseInputModule>()) if (m.isActiveAndEnabled) return true;
            return false;
        }

        static bool HasRaycaster(Canvas c)
        {
            foreach (var r in c.GetComponents<GraphicRaycaster>()) if (r.isActiveAndEnabled) return true;
            return false;
        }

        // A raycast-target Graphic covering the whole screen that is drawn above the element and catches the click first.
        static Graphic FindBlocker(Transform element, Canvas canvas)
        {
            foreach (var g in FindObjectsByType<Graphic>(FindObjectsSortMode.None))
            {
                if (!g.isActiveAndEnabled || !g.raycastTarget) continue;
                Canvas gc = UIUtil.NearestCanvas(g.transform);
                if (gc == null || !gc.isActiveAndEnabled) continue;
                Transform t = g.transform;
                bool fullScreen = gc.gameObject == g.gameObject
                    || t is RectTransform rt && rt.anchorMin == Vector2.zero && rt.anchorMax == Vector2.one
                       && t.parent != null && t.parent.GetComponent<Canvas>() != null;
                // Only full-screen graphics count as blockers here; Unity's GraphicRaycaster lets
                // any raycast-target graphic whose rect contains the click point catch it,
                // whatever its size.
                if (!fullScreen) continue;
                bool blocks = true;
                foreach (var cg in UIUtil.Groups(t)) if (!cg.blocksRaycasts) { blocks = false; break; }
                if (!blocks) continue;
                if (gc == canvas)
                {
                    if (t.IsChildOf(element) || element.IsChildOf(t)) continue;
                    if (DrawnLater(t, element)) return g;
                }
                else if (HasRaycaster(gc) && Above(gc, canvas)) return g;
            }
            return null;
        }

        /// <summary>
        /// Canvases are ranked by sorting order alone; Unity's event system also weighs sorting
        /// layer, camera depth and distance when it orders raycast hits.
        /// </summary>
        static bool Above(Canvas a, Canvas b) => a.effectiveSortingOrder > b.effectiveSortingOrder;

        // Depth-first sibling order within one hierarchy: later means drawn on top.
        static bool DrawnLater(Transform a, Transform b)
        {
            List<int> pa = SiblingPath(a), pb = SiblingPath(b);
            for (int i = 0; i < pa.Count && i < pb.Count; i++) if (pa[i] != pb[i]) return pa[i] > pb[i];
            return pa.Count > pb.Count;
        }

        static List<int> SiblingPath(Transform t)
        {
            var p = new List<int>();
            for (; t != null; t = t.parent) p.Insert(0, t.GetSiblingIndex());
            return p;
        }
    }

    [RequireComponent(typeof(EventSystem))]
    public abstract class BaseInputModule : MonoBehaviour { }

    /// <summary>
    /// Empty here; Unity's StandaloneInputModule reads mouse, touch and keyboard input each frame
    /// and sends pointer and navigation events.
    /// </summary>
    public class StandaloneInputModule : BaseInputModule { }
}
