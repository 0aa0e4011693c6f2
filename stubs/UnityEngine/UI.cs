// Stand-in for Unity's uGUI (UnityEngine.UI, UnityEngine.Events, Canvas, CanvasGroup,
// RectTransformUtility), headless: components keep what the scripts set and read back; nothing is
// drawn. Text measures itself from its string and font size.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void Invoke() { foreach (var l in listeners.ToList()) Engine.Call(() => { l(); return null; }); }
        /// <summary>Instantiate's copy: a listener on a copied object calls that object's copy, as a
        /// persistent listener does in Unity.</summary>
        internal UnityEvent Copy(Func<Object, Object> remap)
        {
            var e = (UnityEvent)Activator.CreateInstance(GetType());
            foreach (var l in listeners)
                e.listeners.Add(l.Target is Object t && remap(t) is Object copy && !ReferenceEquals(copy, t)
                    ? (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), copy, l.Method) : l);
            return e;
        }
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void Invoke(T0 arg0) { foreach (var l in listeners.ToList()) Engine.Call(() => { l(arg0); return null; }); }
    }
}

namespace UnityEngine
{
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public enum HorizontalWrapMode { Wrap, Overflow }
    public enum VerticalWrapMode { Truncate, Overflow }

    public interface ICanvasRaycastFilter { bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera); }

    public class Canvas : Behaviour
    {
        public int sortingOrder;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }

    public class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            // The camera is ignored and true is always returned; Unity casts a ray through the
            // camera and returns false when it misses the rect's plane.
            localPoint = rect.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, rect.position.z));
            return true;
        }
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            // The screen point becomes the world point with only the rect's z; Unity projects it
            // onto the rect's plane through the camera.
            worldPoint = new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
            return true;
        }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public abstract class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
        public virtual Texture mainTexture => null;
        public RectTransform rectTransform => transform as RectTransform;
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public Sprite sprite { get; set; }
        public Type type { get; set; } = Type.Simple;
        public float fillAmount { get; set; } = 1f;
        public override Texture mainTexture => sprite != null ? sprite.texture : null;
        public void SetNativeSize()
        {
            // The texture rect's pixel size is used as is, without the pixels-per-unit ratio Unity
            // divides by.
            if (sprite != null) rectTransform.sizeDelta = new Vector2(sprite.textureRect.width, sprite.textureRect.height);
        }
    }

    public class Text : MaskableGraphic
    {
        string _text = "";
        public string text { get { return _text; } set { _text = value ?? ""; } }
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        public FontStyle fontStyle { get; set; }
        public HorizontalWrapMode horizontalOverflow { get; set; }
        public VerticalWrapMode verticalOverflow { get; set; }
        public bool resizeTextForBestFit { get; set; }
        public int resizeTextMinSize { get; set; } = 10;
        public int resizeTextMaxSize { get; set; } = 40;
        /// <summary>Measured as an average glyph of 0.55 em per character, the longest line.</summary>
        public float preferredWidth => _text.Split('\n').Select(l => l.Length).DefaultIfEmpty(0).Max() * fontSize * 0.55f;
        /// <summary>
        /// Lines never wrap here, so "ab\ncd" at size 20 gives 2 × 20 × 1.15 = 46; Unity wraps at
        /// the rect width when horizontalOverflow is Wrap.
        /// </summary>
        public float preferredHeight => _text.Split('\n').Length * fontSize * 1.15f;
    }

    public class Selectable : UIBehaviour
    {
        public enum Transition { None, ColorTint, SpriteSwap, Animation }
        public bool interactable { get; set; } = true;
        public Transition transition { get; set; } = Transition.ColorTint;
        public bool IsInteractable()
        {
            if (!interactable) return false;
            for (Transform t = transform; t != null; t = t.parent)
            {
                var g = t.gameObject.GetComponent<CanvasGroup>();
                if (g != null && g.enabled && !g.interactable) return false;
                if (g != null && g.ignoreParentGroups) break;
            }
            return true;
        }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class ScrollRect : UIBehaviour, IBeginDragHandler, IEndDragHandler
    {
        public enum MovementType { Unrestricted, Elastic, Clamped }
        public MovementType movementType { get; set; } = MovementType.Elastic;
        public bool inertia { get; set; } = true;
        public float decelerationRate { get; set; } = 0.135f;
        public class ScrollRectEvent : UnityEngine.Events.UnityEvent<Vector2> { }
        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();
        Vector2 _normalizedPosition, reportedPosition;
        /// <summary>
        /// The value is kept as set and moves no content, while Unity derives it from the content
        /// and viewport bounds.
        /// </summary>
        public Vector2 normalizedPosition { get { return _normalizedPosition; } set { _normalizedPosition = value; } }
        /// <summary>As in Unity, a change of position is reported once a frame, after the coroutines.</summary>
        void LateUpdate()
        {
            if (reportedPosition == _normalizedPosition) return;
            reportedPosition = _normalizedPosition;
            onValueChanged.Invoke(_normalizedPosition);
        }
        /// <summary>
        /// Dragging does nothing here; Unity's ScrollRect moves its content.
        /// </summary>
        public void OnBeginDrag(PointerEventData eventData) { }
        public void OnEndDrag(PointerEventData eventData) { }
    }

    public class CanvasScaler : UIBehaviour
    {
        public float scaleFactor { get; set; } = 1f;
        public Vector2 referenceResolution { get; set; } = new Vector2(800, 600);
    }

    public abstract class BaseMeshEffect : UIBehaviour { }
    public class Shadow : BaseMeshEffect
    {
        public Color effectColor { get; set; } = new Color(0, 0, 0, 0.5f);
        public Vector2 effectDistance { get; set; } = new Vector2(1, -1);
        public bool useGraphicAlpha { get; set; } = true;
    }
    public class Outline : Shadow { }
}
