// Stand-in for Unity's EventSystem (UnityEngine.EventSystems), headless: a UI raycast at the
// pointer over the canvases (raycast-target graphics, CanvasGroup.blocksRaycasts,
// ICanvasRaycastFilter), clicks on the topmost Button at pointer release, and begin/end drag calls
// past pixelDragThreshold. The engine calls Process once a frame, before the scripts' Update.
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
        public Vector2 pressPosition;
        public GameObject pointerDrag;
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
        protected bool GetPointerData(int id, out PointerEventData data, bool create)
        {
            data = new PointerEventData { position = Input.mousePosition };
            var es = EventSystem.current;
            if (es != null)
                foreach (var g in es.RaycastAll(data.position))
                    for (Transform t = g.transform; t != null; t = t.parent)
                        if (!data.hovered.Contains(t.gameObject)) data.hovered.Add(t.gameObject);
            return true;
        }
    }

    public class StandaloneInputModule : PointerInputModule { }

    public class EventSystem : UIBehaviour
    {
        static EventSystem _current;
        public static EventSystem current { get { return _current ? _current : null; } set { _current = value; } }
        public int pixelDragThreshold { get; set; } = 10;

        GameObject pressGo, dragGo;
        Vector2 pressPos;
        bool dragging;

        protected override void OnEnable() { current = this; }
        protected override void OnDisable() { if (_current == this) _current = null; }

        public bool IsPointerOverGameObject() => RaycastAll(Input.mousePosition).Count > 0;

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
                Vector3 local = rt.InverseTransformPoint(new Vector3(p.x, p.y, 0));
                Rect r = rt.rect;
                if (local.x >= r.xMin && local.x <= r.xMax && local.y >= r.yMin && local.y <= r.yMax
                    && g.components.OfType<ICanvasRaycastFilter>().All(f => !(f is Behaviour b) || !b.enabled || f.IsRaycastLocationValid(p, null)))
                    hits.Add(g);
            }
            foreach (var ch in t.children.ToList()) Walk(ch, p, hits, blocks);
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
            if (Input.GetButtonDown("Fire1"))
            {
                var top = RaycastAll(pos).FirstOrDefault();
                pressGo = HandlerUp<Button>(top);
                dragGo = HandlerUp<IBeginDragHandler>(top);
                pressPos = pos;
                dragging = false;
            }
            else if (Input.GetButton("Fire1") && !dragging && dragGo != null && Vector2.Distance(pos, pressPos) >= pixelDragThreshold)
            {
                dragging = true;
                var data = new PointerEventData { position = pos, pressPosition = pressPos, pointerDrag = dragGo, dragging = true };
                foreach (var h in dragGo.components.OfType<IBeginDragHandler>().ToList()) Engine.Call(() => { h.OnBeginDrag(data); return null; });
                if (pressGo != dragGo) pressGo = null;
            }
            if (Input.GetButtonUp("Fire1"))
            {
                if (dragging && dragGo)
                {
                    var data = new PointerEventData { position = pos, pressPosition = pressPos, pointerDrag = dragGo };
                    foreach (var h in dragGo.components.OfType<IEndDragHandler>().ToList()) Engine.Call(() => { h.OnEndDrag(data); return null; });
                }
                var top = RaycastAll(pos).FirstOrDefault();
                var b = pressGo ? pressGo.GetComponent<Button>() : null;
                if (b != null && HandlerUp<Button>(top) == pressGo && b.enabled && b.IsInteractable()) b.onClick.Invoke();
                pressGo = dragGo = null;
                dragging = false;
            }
        }
    }
}
