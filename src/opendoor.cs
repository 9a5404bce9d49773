/*
 * Moves doors in three modes that share the moving and closed flags. In the Animator mode, an
 * "open" bool is set and then cleared after animDoorCloseTime. In the coroutine mode, rotateDoor
 * rotates the door (or lifts it, for MOVEUPDOWN), waits closingTime, then returns it to rest. In
 * swinger mode, each new opener ID sets a target rotation that Update lerps toward until
 * closingTime runs out, then back. openOrCloseDoor(bool) picks between the first two and
 * openOrCloseDoor(float, int) drives the third. Start must run first to capture the rest rotation
 * and position.
 */
using UnityEngine;
using System.Collections;

public class opendoor : MonoBehaviour 
{

    public float openAngle = 35;
    public float openSpeed = 5f;
    public float closingTime = 0.75f;
    /// <summary>
    /// Keeps the inspector value of closingTime from Start, because closingTime itself is counted
    /// down and overwritten.
    /// </summary>
    float closingTimeDefault = 0.75f;
    public bool swingerDoor;
    public float animDoorCloseTime = 2f;
    float currentanimDoorCloseTime = 2f;
    public Transform childAnimator;
    Transform myTransform;
    Quaternion defaultRot;
    Vector3 defaultPosition;
    bool open;
    /// <summary>
    /// False while an Animator open is in progress; Update then counts down
    /// currentanimDoorCloseTime instead of handling the swing.
    /// </summary>
    bool closed = true;
    /// <summary>
    /// Set by every opening path; it blocks a new animated open or rotateDoor coroutine until the
    /// current motion finishes.
    /// </summary>
    bool moving;
    Quaternion targetRotation;
    /// <summary>
    /// Last opener for swinger doors; it is reset to 0 once the door is back at rest, so the same
    /// opener can trigger it again.
    /// </summary>
    int openerID;

    public OPENDIRECTION DoorOpenDirection;

    // Use this for initialization
    void Start () 
    {
        myTransform = transform;
        defaultRot = transform.localRotation;
        defaultPosition = myTransform.position;
        closingTimeDefault = closingTime;
    }

    void Update()
    {
        // The Animator branch takes precedence, so the swinger lerp does not run while an animated
        // open is pending.
        if(!closed)
        {
            currentanimDoorCloseTime -= Time.deltaTime;
            if(currentanimDoorCloseTime < 0)
            {
                // Clearing the Animator bool and both flags lets openDoorByAnimation run again.
                GetComponent<Animator>().SetBool("open", false);
                closed = true;
                moving = false;
            }
        }
        else if (moving)
        {
            if (swingerDoor)
            {
                closingTime -= Time.deltaTime;
                // The door lerps toward targetRotation while closingTime is positive, then toward
                // defaultRot. Lerp by deltaTime*openSpeed only approaches its goal, so a
                // 0.1-degree threshold ends the motion.
                if (closingTime > 0)
                {
                    myTransform.localRotation = Quaternion.Lerp(myTransform.localRotation, targetRotation, Time.deltaTime * openSpeed);
                }
                else
                {
                    myTransform.localRotation = Quaternion.Lerp(myTransform.localRotation, defaultRot, Time.deltaTime * openSpeed);
                    if (Quaternion.Angle(myTransform.localRotation, defaultRot) < 0.1f)
                    {
                        moving = false;
                        openerID = 0;
                    }
                }
            }
        }
    }

    public void openOrCloseDoor(bool closeOnlyByTrigger)
    {
        // While animDoorCloseTime is positive, an idle door always takes the animated path; the
        // coroutine path needs animDoorCloseTime <= 0. A busy door with closeOnlyByTrigger instead
        // has closingTime zeroed, which cuts the swing or the rotateDoor wait short.
        if(animDoorCloseTime > 0 && !moving)
        {
            openDoorByAnimation();
        }
        else if (closeOnlyByTrigger)
        {
            closingTime = 0f; //must force to close if time goes zero
        }
        else if (!moving)
        {
            closingTime = closingTimeDefault;
            // Trace: open goes false to true here, and rotateDoor flips it back to false at the
            // end, so each idle call starts a full open, wait and close cycle.
            open = !open;
            StartCoroutine("rotateDoor", open);
        }
    }

    public void openOrCloseDoor(float closingTime, int openerId)
    {
        // Repeated calls with the same ID are ignored, so they don't restart the swing or its
        // closingTime; a different ID resets both.
        if(openerID != openerId)
        {
            openerID = openerId;
            this.closingTime = closingTime;
            setDoorRotation();
        }
    }

    void setDoorRotation()
    {
        moving = true;
        Vector3 openDir = new Vector3(0, 0, 0);
        if (DoorOpenDirection == OPENDIRECTION.LEFT)
        {
            openDir = Vector3.left;
        }
        else if (DoorOpenDirection == OPENDIRECTION.RIGHT)
        {
            openDir = Vector3.right;
        }
        else if (DoorOpenDirection == OPENDIRECTION.UP)
        {
            openDir = Vector3.up;
        }
        else if (DoorOpenDirection == OPENDIRECTION.DOWN)
        {
            openDir = Vector3.down;
        }
        else if (DoorOpenDirection == OPENDIRECTION.FORWARD)
        {
            openDir = Vector3.forward;
        }
        else if (DoorOpenDirection == OPENDIRECTION.BACK)
        {
            openDir = Vector3.back;
        }
        // The target is built from the rest rotation, not the current one. For example, RIGHT with
        // openAngle 35 gives defaultRot turned 35 degrees about the local x axis.
        targetRotation = defaultRot * Quaternion.AngleAxis(openAngle, openDir);
    }

    public void openDoorByAnimation()
    {
        if(!moving)
        {
            moving = true;
            // Update closes the door once this copy runs out; the inspector value stays untouched
            // for the next open.
            currentanimDoorCloseTime = animDoorCloseTime;
            GetComponent<Animator>().SetBool("open", true);
            GloFu.playAudioInSpot(myTransform.position, ResLoad.instance.returnAudioFile(ResLoad.SOUNDEFFCLIPS.game_open_fence), 1f);
            if (childAnimator != null)
            {
                // An optional child Animator gets its own "play" trigger alongside the door.
                childAnimator.GetComponent<Animator>().SetTrigger("play");
            }
            closed = false;
        }
    }

	IEnumerator rotateDoor(bool o)
    {
        GloFu.playAudioInSpot(myTransform.position, ResLoad.instance.returnAudioFile(ResLoad.SOUNDEFFCLIPS.game_open_fence), 1f);
        moving = true;
        // For MOVEUPDOWN the branches below move the position instead of rotating, with openAngle
        // used as a distance.
        Vector3 openDir = new Vector3(0, 0, 0);;
        if (DoorOpenDirection == OPENDIRECTION.LEFT)
        {
            openDir = Vector3.left;
        }
        else if (DoorOpenDirection == OPENDIRECTION.RIGHT)
        {
            openDir = Vector3.right;
        }
        else if (DoorOpenDirection == OPENDIRECTION.UP)
        {
            openDir = Vector3.up;
        }
        else if (DoorOpenDirection == OPENDIRECTION.DOWN)
        {
            openDir = Vector3.down;
        }
        else if (DoorOpenDirection == OPENDIRECTION.FORWARD)
        {
            openDir = Vector3.forward;
        }
        else if (DoorOpenDirection == OPENDIRECTION.BACK)
        {
            openDir = Vector3.back;
        }
        else if (DoorOpenDirection == OPENDIRECTION.MOVEUPDOWN)
        {
            openDir = Vector3.up;
        }

        if (o)
        {
            if (DoorOpenDirection != OPENDIRECTION.MOVEUPDOWN)
            {
                Quaternion rotU = Quaternion.AngleAxis(openAngle, openDir);
                // This target is relative to the current local rotation. The loop stops within 2
                // degrees because Lerp only approaches it.
                Quaternion rotTarg = myTransform.localRotation * rotU;
                while (Quaternion.Angle(myTransform.localRotation, rotTarg) > 2f)
                {
                    myTransform.localRotation = Quaternion.Lerp(myTransform.localRotation, rotTarg, Time.deltaTime * openSpeed);
                    yield return null;
                }
            }
            else
            {
                // openAngle is used as a height in world units here, so 35 lifts the door 35
                // units.
                Vector3 targetPosition = myTransform.position + (Vector3.up * openAngle);
                while (Vector3.Distance(myTransform.position, targetPosition) > 0.1f)
                {
                    myTransform.position = Vector3.Lerp(myTransform.position, targetPosition,Time.deltaTime * openSpeed);
                    yield return null;
                }
            }
        }
        else
        {
            if (DoorOpenDirection != OPENDIRECTION.MOVEUPDOWN)
            {
                while (Quaternion.Angle(myTransform.localRotation, defaultRot) > 0.1f)
                {
                    myTransform.localRotation = Quaternion.Lerp(myTransform.localRotation, defaultRot, Time.deltaTime * openSpeed);
                    yield return null;
                }
            }
            else
            {
                while (Vector3.Distance(myTransform.position,defaultPosition) > 0.1f)
                {
                    myTransform.position = Vector3.Lerp(myTransform.position,defaultPosition,Time.deltaTime * openSpeed);
                    yield return null;
                }
            }
        }

        if (o)
        {
            // closingTime counts down inside the coroutine; openOrCloseDoor(true) setting it to 0
            // ends this wait early.
            while (closingTime > 0)
            {
                closingTime -= Time.deltaTime;
                yield return null;
            }
            if (DoorOpenDirection != OPENDIRECTION.MOVEUPDOWN)
            {
                while (Quaternion.Angle(myTransform.localRotation, defaultRot) > 0.1f)
                {
                    myTransform.localRotation = Quaternion.Lerp(myTransform.localRotation, defaultRot, Time.deltaTime * openSpeed);
                    yield return null;
                }
            }
            else
            {
                while (Vector3.Distance(myTransform.position, defaultPosition) > 0.1f)
                {
                    myTransform.position = Vector3.Lerp(myTransform.position, defaultPosition, Time.deltaTime * openSpeed);
                    yield return null;
                }
            }
        }
        // moving clears only after the whole cycle, so openOrCloseDoor(false) calls are ignored
        // until the door is back at rest.
        moving = false;
        open = !open;
    }

    public enum OPENDIRECTION
    {
        NONE,
        RIGHT,
        LEFT,
        UP,
        DOWN,
        FORWARD,
        BACK,
        MOVEUPDOWN,
    }

}
