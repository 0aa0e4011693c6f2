// Stand-in for Unity's EventSystem (UnityEngine.EventSystems), headless: a UI raycast at the
// pointer over the canvases (raycast-target graphics where they are drawn, CanvasGroup.blocksRaycasts,
// ICanvasRaycastFilter), once a frame in Process, before the scripts' Update; clicks on the topmost
// Button at pointer release, and begin/end drag calls past pixelDragThreshold.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public abstract class AbstractEventData { }
    public class BaseEventData : AbstractEventData { }
    public class PointerEventData : BaseEventData
    {
        public Vector2 position;
        public bool dragging;
        public List<GameObject> hovered = new List<GameObject>();
    }

    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void OnDisable() { }
    }

    public abstract class BaseInputModule : UIBehaviour { }

    public abstract class PointerInputModule : BaseInputModule
    {
        /// <summary>The pointer data of this frame's process step, taken before the click was sent.</summary>
        protected bool GetPointerData(int id, out PointerEventData data, bool create)
        {
            // Unity's PointerInputModule keeps data per pointer id, creates it only when create is
            // true, and returns true only when it did. This ignores id and create and always
            // returns true. It hands back the event system's single pointer data of the frame, or
            // fresh data at the mouse when no event system is current.
            data = EventSystem.current?.pointerData ?? new PointerEventData { position = Input.mousePosition };
            return true;
        }
    }

    public class StandaloneInputModule : PointerInputModule { }

    public class EventSystem : UIBehaviour
    {
        static EventSystem _current;
        public static EventSystem current { get { return _current ? _current : null; } set { _current = value; } }
        public int pixelDragThreshold { get; set; } = 10;

        internal PointerEventData pointerData = new PointerEventData();
        GameObject pressGo, dragGo;
        Vector2 pressPos;
        bool dragging;

        protected override void OnEnable() { current = this; }
        protected override void OnDisable() { if (_current == this) _current = null; }

        public bool IsPointerOverGameObject() => pointerData.hovered.Count > 0;

        /// <summary>The graphics under a screen point, topmost first.</summary>
        public List<GameObject> RaycastAll(Vector2 p)
        {
            var roots = Engine.SceneObjects()
                .Where(g => g.transform.parent == null || !(g.transform.parent is RectTransform))
                .Select(g => g.GetComponent<Canvas>()).Where(c => c != null && c.enabled && c.gameObject.activeInHierarchy)
                .OrderBy(c => c.sortingOrder).ToList();
            var order = new List<GameObject>();
            foreach (var c in roots) Walk(c.transform, p, order, true);
            order.Reverse();
            return order;
        }

        static void Walk(Transform t, Vector2 p, List<GameObject> hits, bool blocks)
        {
            var g = t.gameObject;
            if (!g.activeSelf) return;
            var cg = g.GetComponent<CanvasGroup>();
            if (cg != null && cg.enabled) blocks = cg.ignoreParentGroups ? cg.blocksRaycasts : blocks && cg.blocksRaycasts;
            var gr = g.GetComponent<Graphic>();
            if (blocks && gr != null && gr.enabled && gr.raycastTarget && t is RectTransform rt)
            {
                // The drawn shape: the rect's world corners as they fall on the screen.
                var c = new Vector3[4];
                rt.GetWorldCorners(c);
                if (Inside(c, p)
                    && g.components.OfType<ICanvasRaycastFilter>().All(f => !(f is Behaviour b) || !b.enabled || f.IsRaycastLocationValid(p, null)))
                    hits.Add(g);
            }
            foreach (var ch in t.children.ToList()) Walk(ch, p, hits, blocks);
        }

        /// <summary>Whether p lies in the quadrilateral of four corners in order (an empty one holds nothing).</summary>
        static bool Inside(Vector3[] c, Vector2 p)
        {
            bool left = false, right = false;
            for (int i = 0; i < 4; i++)
            {
                Vector3 a = c[i], b = c[(i + 1) % 4];
                float cross = (b.x - a.x) * (p.y - a.y) - (b.y - a.y) * (p.x - a.x);
                left |= cross > 0;
                right |= cross < 0;
            }
            return left != right;
        }

        static GameObject HandlerUp<T>(GameObject g) where T : class
        {
            for (Transform t = g?.transform; t != null; t = t.parent)
                if (t.gameObject.components.Any(c => c is T && !c.destroyed)) return t.gameObject;
            return null;
        }

        internal void Process()
        {
            Vector2 pos = Input.mousePosition;
            // One raycast a frame, before any click is sent; the scripts read its pointer data.
            var hits = RaycastAll(pos);
            pointerData = new PointerEventData { position = pos };
            foreach (var g in hits)
                for (Transform t = g.transform; t != null; t = t.parent)
                    if (!pointerData.hovered.Contains(t.gameObject)) pointerData.hovered.Add(t.gameObject);
            var top = hits.FirstOrDefault();
            if (Input.GetButtonDown("Fire1"))
            {
                pressGo = HandlerUp<Button>(top);
                dragGo = HandlerUp<IBeginDragHandler>(top);
                pressPos = pos;
                dragging = false;
            }
            else if (Input.GetButton("Fire1") && !dragging && dragGo != null && Vector2.Distance(pos, pressPos) >= pixelDragThreshold)
            {
                dragging = true;
                var data = new PointerEventData { position = pos, dragging = true };
                foreach (var h in dragGo.components.OfType<IBeginDragHandler>().ToList()) Engine.Call(() => { h.OnBeginDrag(data); return null; });
                if (pressGo != dragGo) pressGo = null;
            }
            if (Input.GetButtonUp("Fire1"))
            {
                if (dragging && dragGo)
                {
                    var data = new PointerEventData { position = pos };
                    foreach (var h in dragGo.components.OfType<IEndDragHandler>().ToList()) Engine.Call(() => { h.OnEndDrag(data); return null; });
                }
                var b = pressGo ? pressGo.GetComponent<Button>() : null;
                if (b != null && HandlerUp<Button>(top) == pressGo && b.enabled && b.IsInteractable()) b.onClick.Invoke();
                pressGo = dragGo = null;
                dragging = false;
            }
        }
    }
}
