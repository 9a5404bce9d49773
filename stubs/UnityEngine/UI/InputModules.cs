// Stand-in for Unity's pointer input modules (UnityEngine.EventSystems: PointerInputModule, StandaloneInputModule,
// TouchInputModule): written from Unity's documented behaviour. The first touch, else the left mouse button, as
// fed to Input, is the pointer: it enters and exits objects, presses the handler under it, and clicks it when
// released over the same handler.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class PointerInputModule : BaseInputModule
    {
        PointerEventData pointer;
        readonly List<RaycastResult> raycastResults = new List<RaycastResult>();

        /// <summary>
        /// Only the first touch or the left mouse button is tracked, with no drag, scroll,
        /// selection, submit or cancel events, which Unity's modules also send.
        /// </summary>
        protected void ProcessPointerInput()
        {
            bool pressed, released;
            Vector2 position;
            if (Input.touchCount > 0)
            {
                Touch t = Input.GetTouch(0);
                position = t.position;
                pressed = t.phase == TouchPhase.Began;
                released = t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled;
            }
            else
            {
                position = Input.mousePosition;
                pressed = Input.GetMouseButtonDown(0);
                released = Input.GetMouseButtonUp(0);
            }

            if (pointer == null) pointer = new PointerEventData(eventSystem);
            pointer.Reset();
            pointer.delta = position - pointer.position;
            pointer.position = position;
            eventSystem.RaycastAll(pointer, raycastResults);
            pointer.pointerCurrentRaycast = FindFirstRaycast(raycastResults);
            GameObject over = pointer.pointerCurrentRaycast.gameObject;
            HandlePointerExitAndEnter(pointer, over);

            if (pressed)
            {
                pointer.pressPosition = position;
                pointer.pointerPressRaycast = pointer.pointerCurrentRaycast;
                GameObject handler = ExecuteEvents.ExecuteHierarchy(over, pointer, ExecuteEvents.pointerDownHandler);
                if (handler == null) handler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
                // This stub always sets 1; Unity counts a press that follows the last one within a
                // short time as a further click.
                pointer.clickCount = 1;
                pointer.clickTime = Time.unscaledTime;
                pointer.pointerPress = handler;
                pointer.rawPointerPress = over;
                pointer.eligibleForClick = true;
            }
            if (released)
            {
                if (pointer.pointerPress != null)
                {
                    ExecuteEvents.Execute(pointer.pointerPress, pointer, ExecuteEvents.pointerUpHandler);
                    if (pointer.eligibleForClick && pointer.pointerPress == ExecuteEvents.GetEventHandler<IPointerClickHandler>(over))
                        ExecuteEvents.Execute(pointer.pointerPress, pointer, ExecuteEvents.pointerClickHandler);
                }
                pointer.eligibleForClick = false;
                pointer.pointerPress = null;
            }
        }
    }

    public class StandaloneInputModule : PointerInputModule
    {
        public override void Process() { ProcessPointerInput(); }
    }

    public class TouchInputModule : PointerInputModule
    {
        public bool forceModuleActive { get; set; }

        public override bool ShouldActivateModule()
        {
            return base.ShouldActivateModule() && (forceModuleActive || Input.touchCount > 0);
        }

        public override void Process() { ProcessPointerInput(); }
    }
}
