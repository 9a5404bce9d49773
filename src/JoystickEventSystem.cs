/*
 * uGUI input module used while gamepads are connected (GlobalController adds it to the
 * EventSystem object in place of the standalone / touch modules): the virtual cursor of
 * JoysticManager is the pointer, button A of any pad presses and clicks.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class JoystickEventSystem : BaseInputModule
{
    public static JoystickEventSystem instance;

    public bool forceModuleActive;

    private PointerEventData pointer;
    private readonly List<RaycastResult> raycastResults = new List<RaycastResult>();

    public override bool ShouldActivateModule()
    {
        if (!base.ShouldActivateModule())
            return false;
        // Active only when forced or when JoysticManager counted at least one connected pad this
        // frame.
        return forceModuleActive || (JoysticManager.instance != null && JoysticManager.instance.numJoystics > 0);
    }

    public override void Process()
    {
        JoysticManager joys = JoysticManager.instance;
        if (joys == null)
            return;
        if (pointer == null)
            pointer = new PointerEventData(eventSystem);

        // pointerPos measures y from the top, while uGUI screen positions measure it from the
        // bottom, so y is flipped: (0.25, 0.1) on 1920x1080 gives (480, 972).
        Vector2 pos = new Vector2(joys.pointerPos.x * Screen.width, (1f - joys.pointerPos.y) * Screen.height);
        // Delta is taken before position is overwritten; on the first frame position is still
        // zero, so delta is the whole position.
        pointer.delta = pos - pointer.position;
        pointer.position = pos;
        raycastResults.Clear();
        eventSystem.RaycastAll(pointer, raycastResults);
        pointer.pointerCurrentRaycast = FindFirstRaycast(raycastResults);
        GameObject over = pointer.pointerCurrentRaycast.gameObject;
        // Enter and exit events are sent before any press, so hover state already matches the
        // object under the cursor.
        HandlePointerExitAndEnter(pointer, over);

        bool pressed = false;
        bool released = false;
        for (int i = 0; i < joys.listJoys.Length; i++)
        {
            if (joys.listJoys[i] == null)
                continue;
            // Button A on any connected pad counts, and a press and a release from different pads
            // can both be handled in one frame.
            pressed |= joys.listJoys[i].getButtonDown(JoystickData.JoystickButtons.Button_A);
            released |= joys.listJoys[i].getButtonUp(JoystickData.JoystickButtons.Button_A);
        }

        if (pressed)
        {
            pointer.pressPosition = pos;
            pointer.pointerPressRaycast = pointer.pointerCurrentRaycast;
            GameObject handler = ExecuteEvents.ExecuteHierarchy(over, pointer, ExecuteEvents.pointerDownHandler);
            if (handler == null)
                handler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
            pointer.pointerPress = handler;
            pointer.rawPointerPress = over;
            pointer.eligibleForClick = true;
            pointer.clickTime = Time.unscaledTime;
        }

        // A release with no pressed object does nothing.
        if (released && pointer.pointerPress != null)
        {
            ExecuteEvents.Execute(pointer.pointerPress, pointer, ExecuteEvents.pointerUpHandler);
            // The click fires only if the cursor is released over the same click handler that was
            // pressed.
            if (pointer.eligibleForClick && pointer.pointerPress == ExecuteEvents.GetEventHandler<IPointerClickHandler>(over))
                ExecuteEvents.Execute(pointer.pointerPress, pointer, ExecuteEvents.pointerClickHandler);
            pointer.eligibleForClick = false;
            pointer.pointerPress = null;
            pointer.rawPointerPress = null;
        }
    }
}
