// Stands in for Unity's UI event system (UnityEngine.EventSystems): the topmost raycast target under the pointer gets pointer, click and drag events.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }

    public class BaseEventData
    {
        public bool used { get; private set; }
        public void Use() => used = true;
    }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position { get; set; }
        public Vector2 pressPosition { get; set; }
        public Vector2 delta { get; set; }
        public bool dragging { get; set; }
        public bool eligibleForClick { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
    }

    public class EventSystem : UIBehaviour
    {
        static EventSystem s_current;
        static PointerEventData s_pointer;

        /// <summary>
        /// In Unity, current is null when the scene holds no EventSystem; this stub makes one on
        /// first use, so it is never null.
        /// </summary>
        public static EventSystem current => s_current ?? (s_current = new EventSystem());
        public int pixelDragThreshold { get; set; } = 10;

        /// <summary>Whether a raycast-target Graphic is under the pointer.</summary>
        public bool IsPointerOverGameObject() => Raycast(Input.mousePosition) != null;
        /// <summary>
        /// pointerId is ignored here, whereas Unity checks the pointer with that id.
        /// </summary>
        public bool IsPointerOverGameObject(int pointerId) => IsPointerOverGameObject();

        internal static void Reset()
        {
            s_pointer = null;
        }

        /// <summary>The topmost active, enabled raycast-target Graphic on a canvas whose screen rect holds the point; later in hierarchy order is on top.</summary>
        internal static GameObject Raycast(Vector2 screen)
        {
            GameObject hit = null;
            var cam = Camera.main;
            foreach (var go in Engine.AllObjects(false))
            {
                foreach (var g in go.GetComponents<Graphic>())
                {
                    // Unlike Unity's GraphicRaycaster, sorting order and CanvasGroup
                    // blocksRaycasts play no part here; the last hit in hierarchy order wins.
                    if (g.enabled && g.raycastTarget && g.canvas != null && g.rectTransform.ScreenRect(cam).Contains(screen)) hit = go;
                }
            }
            return hit;
        }

        /// <summary>The first object up from go that has an active, enabled handler of that kind.</summary>
        static GameObject HandlerOf<T>(GameObject go)
        {
            for (var t = go != null ? go.transform : null; t != null; t = t.parent)
            {
                if (Handlers<T>(t.gameObject).Any()) return t.gameObject;
            }
            return null;
        }

        static IEnumerable<T> Handlers<T>(GameObject go) =>
            go == null ? Enumerable.Empty<T>() : go.GetComponents<Component>().Where(c => c is T && (!(c is Behaviour b) || b.isActiveAndEnabled)).Cast<T>().ToArray();

        static void Execute<T>(GameObject go, Action<T> call)
        {
            foreach (var h in Handlers<T>(go))
            {
                try
                {
                    call(h);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        /// <summary>Turns this frame's pointer input into events, as the standalone input module does.</summary>
        internal static void ProcessInput()
        {
            Vector2 pos = Input.mousePosition;
            if (Input.GetMouseButtonDown(0))
            {
                var hit = Raycast(pos);
                var p = s_pointer = new PointerEventData { position = pos, pressPosition = pos, eligibleForClick = true };
                p.pointerPress = HandlerOf<IPointerDownHandler>(hit) ?? HandlerOf<IPointerClickHandler>(hit);
                Execute<IPointerDownHandler>(HandlerOf<IPointerDownHandler>(hit), h => h.OnPointerDown(p));
                p.pointerDrag = HandlerOf<IDragHandler>(hit);
            }
            var e = s_pointer;
            if (e == null) return;
            e.delta = pos - e.position;
            e.position = pos;
            if (Input.GetMouseButton(0) && e.pointerDrag != null)
            {
                if (!e.dragging && (pos - e.pressPosition).magnitude > current.pixelDragThreshold)
                {
                    e.dragging = true;
                    Execute<IBeginDragHandler>(e.pointerDrag, h => h.OnBeginDrag(e));
                    if (e.pointerPress != e.pointerDrag)
                    {
                        Execute<IPointerUpHandler>(e.pointerPress, h => h.OnPointerUp(e));
                        e.eligibleForClick = false;
                        e.pointerPress = null;
                    }
                }
                if (e.dragging && e.delta != Vector2.zero) Execute<IDragHandler>(e.pointerDrag, h => h.OnDrag(e));
            }
            if (Input.GetMouseButtonUp(0))
            {
                Execute<IPointerUpHandler>(e.pointerPress, h => h.OnPointerUp(e));
                var up = HandlerOf<IPointerClickHandler>(Raycast(pos));
                if (e.pointerPress != null && e.pointerPress == up && e.eligibleForClick)
                {
                    Execute<IPointerClickHandler>(e.pointerPress, h => h.OnPointerClick(e));
                }
                s_pointer = null;
            }
        }
    }
}
