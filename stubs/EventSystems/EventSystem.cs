// Stand-in for UnityEngine.EventSystems.EventSystem with its touch input module: the host feeds one pointer
// through PointerDown/PointerMove/PointerUp, and events reach the handlers as the engine's input module sends them.
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        private static PointerEventData _pointer;

        public static EventSystem current { get; set; }

        protected override void OnEnable()
        {
            current = this;
        }

        protected override void OnDisable()
        {
            if (current == this)
            {
                current = null;
            }
        }

        /// <summary>
        /// Press at a screen point: enter, then pointer down to the first handler up from the object under the
        /// point; the press target is that handler, else the click handler, and the drag target the drag handler.
        /// </summary>
        public static void PointerDown(Vector2 screen)
        {
            _pointer = new PointerEventData(current);
            _pointer.position = screen;
            _pointer.pressPosition = screen;
            _pointer.eligibleForClick = true;
            var over = Raycast(_pointer);
            HandleEnterExit(_pointer, over);

            var pressed = ExecuteEvents.ExecuteHierarchy(over, _pointer, ExecuteEvents.pointerDownHandler);
            if (pressed == null)
            {
                pressed = ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
            }
            _pointer.pointerPress = pressed;
            _pointer.clickCount = 1;
            _pointer.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(over);
            if (_pointer.pointerDrag != null)
            {
                ExecuteEvents.Execute(_pointer.pointerDrag, _pointer, ExecuteEvents.initializePotentialDrag);
            }
        }

        /// <summary>
        /// Moves the pressed pointer: enter/exit as it crosses objects; the first move begins the drag on the drag
        /// target (a handler may redirect it through pointerDrag, the press target then gets pointer up and loses
        /// the click), every move drags.
        /// </summary>
        public static void PointerMove(Vector2 screen)
        {
            if (_pointer == null)
            {
                return;
            }
            _pointer.delta = screen - _pointer.position;
            _pointer.position = screen;
            HandleEnterExit(_pointer, Raycast(_pointer));

            if (_pointer.pointerDrag == null)
            {
                return;
            }
            if (!_pointer.dragging)
            {
                ExecuteEvents.Execute(_pointer.pointerDrag, _pointer, ExecuteEvents.beginDragHandler);
                _pointer.dragging = true;
                _pointer.eligibleForClick = false;
            }
            if (_pointer.pointerPress != _pointer.pointerDrag)
            {
                ExecuteEvents.Execute(_pointer.pointerPress, _pointer, ExecuteEvents.pointerUpHandler);
                _pointer.pointerPress = null;
            }
            ExecuteEvents.Execute(_pointer.pointerDrag, _pointer, ExecuteEvents.dragHandler);
        }

        /// <summary>
        /// Release: pointer up to the press target, click if no drag happened and the release is over the pressed
        /// object, drop and end drag when dragging, then exit (a finger leaves the screen).
        /// </summary>
        public static void PointerUp(Vector2 screen)
        {
            if (_pointer == null)
            {
                return;
            }
            if (screen.x != _pointer.position.x || screen.y != _pointer.position.y)
            {
                PointerMove(screen);
            }
            var pointer = _pointer;
            var over = Raycast(pointer);

            ExecuteEvents.Execute(pointer.pointerPress, pointer, ExecuteEvents.pointerUpHandler);
            var clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
            if (pointer.pointerPress != null && pointer.pointerPress == clickHandler && pointer.eligibleForClick)
            {
                ExecuteEvents.Execute(pointer.pointerPress, pointer, ExecuteEvents.pointerClickHandler);
            }
            else if (pointer.pointerDrag != null && pointer.dragging)
            {
                ExecuteEvents.ExecuteHierarchy(over, pointer, ExecuteEvents.dropHandler);
            }
            pointer.eligibleForClick = false;
            pointer.pointerPress = null;

            if (pointer.pointerDrag != null && pointer.dragging)
            {
                ExecuteEvents.Execute(pointer.pointerDrag, pointer, ExecuteEvents.endDragHandler);
            }
            pointer.dragging = false;
            pointer.pointerDrag = null;
            HandleEnterExit(pointer, null);
            _pointer = null;
        }

        /// <summary>Exit to the objects the pointer left and enter to those it reached, up to their common parent.</summary>
        private static void HandleEnterExit(PointerEventData pointer, GameObject newEnter)
        {
            if (pointer.pointerEnter == newEnter && newEnter != null)
            {
                return;
            }
            var reached = new List<GameObject>();
            for (var t = newEnter != null ? newEnter.transform : null; t != null; t = t.parent)
            {
                reached.Add(t.gameObject);
            }
            foreach (var go in pointer.hovered.ToArray())
            {
                if (!reached.Contains(go))
                {
                    ExecuteEvents.Execute(go, pointer, ExecuteEvents.pointerExitHandler);
                    pointer.hovered.Remove(go);
                }
            }
            pointer.pointerEnter = newEnter;
            for (int i = reached.Count - 1; i >= 0; i--)
            {
                if (!pointer.hovered.Contains(reached[i]))
                {
                    pointer.hovered.Add(reached[i]);
                    ExecuteEvents.Execute(reached[i], pointer, ExecuteEvents.pointerEnterHandler);
                }
            }
        }

        /// <summary>The object under the pointer, kept in pointerCurrentRaycast.</summary>
        private static GameObject Raycast(PointerEventData pointer)
        {
            var over = RaycastUI(pointer.position);
            if (over == null && Camera.main != null)
            {
                RaycastHit hit;
                if (Physics.Raycast(Camera.main.ScreenPointToRay(pointer.position), out hit))
                {
                    over = hit.collider.gameObject;
                }
            }
            pointer.pointerCurrentRaycast = new RaycastResult { gameObject = over };
            return over;
        }

        /// <summary>
        /// The topmost raycast target Graphic whose rect holds the point, among active Graphics under an active
        /// enabled Canvas: a higher sorting key is on top, and within one key the later in hierarchy order.
        /// </summary>
        private static GameObject RaycastUI(Vector2 screen)
        {
            GameObject best = null;
            int bestKey = int.MinValue;
            foreach (var root in Engine.Roots())
            {
                Visit(root.transform, null, screen, ref best, ref bestKey);
            }
            return best;
        }

        private static void Visit(Transform t, Canvas canvas, Vector2 screen, ref GameObject best, ref int bestKey)
        {
            var go = t.gameObject;
            if (!go.activeSelf)
            {
                return;
            }
            var ownCanvas = go.GetComponent<Canvas>();
            if (ownCanvas != null)
            {
                if (!ownCanvas.enabled)
                {
                    return;
                }
                if (canvas == null)
                {
                    canvas = ownCanvas;
                }
            }
            if (canvas != null)
            {
                var graphic = go.GetComponent<Graphic>();
                if (graphic != null && graphic.enabled && graphic.raycastTarget && Contains(graphic.rectTransform, screen, canvas)
                    && !FilteredOut(t, screen, canvas))
                {
                    int key = SortKey(canvas);
                    if (key >= bestKey)
                    {
                        best = go;
                        bestKey = key;
                    }
                }
            }
            for (int i = 0; i < t.childCount; i++)
            {
                Visit(t.GetChild(i), canvas, screen, ref best, ref bestKey);
            }
        }

        private static int SortKey(Canvas canvas)
        {
            return canvas.renderMode == RenderMode.WorldSpace ? canvas.sortingOrder - 1000000 : canvas.sortingOrder;
        }

        /// <summary>
        /// A CanvasGroup that blocks no raycasts, or an enabled Mask whose rect does not hold the point, on the object
        /// or a parent filters the hit out.
        /// </summary>
        private static bool FilteredOut(Transform t, Vector2 screen, Canvas canvas)
        {
            for (; t != null; t = t.parent)
            {
                var mask = t.GetComponent<Mask>();
                if (mask != null && mask.enabled && !Contains(mask.rectTransform, screen, canvas))
                {
                    return true;
                }
                var group = t.GetComponent<CanvasGroup>();
                if (group != null && !group.blocksRaycasts)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>Whether the rect holds the screen point; a world space canvas's corners are projected by the main camera.</summary>
        private static bool Contains(RectTransform rect, Vector2 screen, Canvas canvas)
        {
            if (rect == null)
            {
                return false;
            }
            var corners = new Vector3[4];
            rect.GetWorldCorners(corners);
            if (canvas.renderMode == RenderMode.WorldSpace)
            {
                if (Camera.main == null)
                {
                    return false;
                }
                for (int i = 0; i < 4; i++)
                {
                    corners[i] = Camera.main.WorldToScreenPoint(corners[i]);
                }
            }
            float minX = corners[0].x, maxX = corners[0].x, minY = corners[0].y, maxY = corners[0].y;
            foreach (var c in corners)
            {
                minX = System.Math.Min(minX, c.x);
                maxX = System.Math.Max(maxX, c.x);
                minY = System.Math.Min(minY, c.y);
                maxY = System.Math.Max(maxY, c.y);
            }
            return screen.x >= minX && screen.x <= maxX && screen.y >= minY && screen.y <= maxY;
        }
    }
}
