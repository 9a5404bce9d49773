/*
 * Plays a visual response to a notification on a target Transform, which is the first entry of
 * objects or else this object. TriggerIndicationEffect picks the response from myNotificationType,
 * or sends a custom message up the hierarchy instead. The scale bump runs as a coroutine between
 * the scale captured in Awake and effectValue, and OnDisable stops it and restores that captured
 * scale. Other responses spawn a timed effect, add a notification icon child or show floating
 * text.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//This script is used with gameobjects, that need to react to some notification event.
//E.g. you have clicked an generator field and now pointer of that field should bump up&down for a little while
public class NotificationIndicator : MonoBehaviour
{
    /// <summary>
    /// Only the bump-by-code, unlock, image and floating text values have a case below; the others
    /// do nothing.
    /// </summary>
    public enum NOTIFICATION_INDICATION_TYPE
    {
        None,
        UI_BUMP_UP_DOWN_SCALE_CODE,
        UI_BUMP_UP_DOWN_SCALE_ANIMATION,
        UNLOCK_BUFF,
        UI_GENERAL_NOTIFICATION_IMAGE,
        UI_FLOATINGTEXT,
        UI_CLIENTSIDE_EVENT
    }

    public Transform[] objects;
    public NOTIFICATION_INDICATION_TYPE myNotificationType;
    /// <summary>
    /// Absolute target localScale for the bump, not an offset added to the original.
    /// </summary>
    public Vector3 effectValue;
    /// <summary>
    /// Seconds before the bump starts, waited in scaled time by WaitForSeconds, unlike the bump
    /// itself, which uses unscaled time.
    /// </summary>
    public float waitingDelay;
    /// <summary>
    /// Captured once in Awake and used as both the start and the end of the bump.
    /// </summary>
    Vector3 originalLocalScale;
    [Tooltip("For custom effect have method name here and implement functionality to it. Proposed to use TriggerCustomNotificationEffect as method name!")]
    public string sendIndicationCustomMessage = "none";

    void Awake()
    {        
        if(objects == null)
        {            
            // Destroy is deferred to the end of the frame, so Awake continues and falls back to
            // this object's own scale.
            Destroy(this);
        }
        if (objects != null && objects.Length > 0 && objects[0] != null && objects[0].transform != null)
        {
            originalLocalScale = objects[0].transform.localScale;
        }
        else
        {
            originalLocalScale = transform.localScale;
        }
    }

    void OnDisable()
    {
        // Stopping first and then resetting the scale leaves an interrupted bump at the original
        // size rather than mid-animation.
        StopAllCoroutines();

        if (objects == null)
        {
            Destroy(this);
        }
        if (objects != null && objects.Length > 0 && objects[0] != null)
        {
            objects[0].transform.localScale = originalLocalScale;
        }
    }

    public void TriggerIndicationEffect(string arg, string arg2)
    {
        // Any value other than "none" skips the type switch entirely and sends the message with a
        // fixed 1f argument; arg and arg2 are not forwarded.
        if(sendIndicationCustomMessage == "none")
        {
            Transform obj;
            if(objects == null || objects.Length < 1 || objects[0] == null)
            {
                obj = transform;
            }
            else
            {
                obj = objects[0];
            }
            switch(myNotificationType)
            {
                case NOTIFICATION_INDICATION_TYPE.UI_BUMP_UP_DOWN_SCALE_CODE:
                    StartCoroutine(UI_BUMP_UP_DOWN_SCALE_CODE(obj, arg));
                    break;
                case NOTIFICATION_INDICATION_TYPE.UNLOCK_BUFF:
                    UNLOCK_BUFF(obj, arg);
                    break;
                case NOTIFICATION_INDICATION_TYPE.UI_GENERAL_NOTIFICATION_IMAGE:
                    UI_GENERAL_NOTIFICATION_IMAGE(obj, arg);
                    break;
                case NOTIFICATION_INDICATION_TYPE.UI_FLOATINGTEXT:
                    UI_FLOATINGTEXT(obj, arg);
                    break;
                default:
                    break;
            }
        }
        else
        {
            gameObject.SendMessageUpwards(sendIndicationCustomMessage, 1f);
        }
    }

    void UNLOCK_BUFF(Transform obj, string arg)
    {
        // With an upgrade character set, the effect appears only when its type name equals arg and
        // is parented here; without one it always appears, unparented.
        if (GlobalController.updgradeCharacter != null)
        {
            if(GlobalController.updgradeCharacter.myType.ToString() == arg)
            {
                Transform newEff = Instantiate(ResLoad.instance.effAssets.characterUnlockedEffect, obj.position, Quaternion.Euler(-90f, 0f, 0f));

                // Only the root and its direct children move to the Player layer; deeper
                // descendants keep theirs.
                newEff.gameObject.layer = LayerMask.NameToLayer("Player");
                for (int i = 0, n = newEff.childCount; i < n; i++)
                {
                    newEff.GetChild(i).gameObject.layer = LayerMask.NameToLayer("Player");
                }
                newEff.SetParent(transform);
                // Both branches destroy the effect after four seconds, regardless of its own
                // length.
                Destroy(newEff.gameObject, 4f);
            }
        }
        else
        {
            Transform newEff = Instantiate(ResLoad.instance.effAssets.characterUnlockedEffect, obj.position, Quaternion.Euler(-90f, 0f, 0f));

            newEff.gameObject.layer = LayerMask.NameToLayer("Player");
            for (int i = 0, n = newEff.childCount; i < n; i++)
            {
                newEff.GetChild(i).gameObject.layer = LayerMask.NameToLayer("Player");
            }
            Destroy(newEff.gameObject, 4f);
        }
    }

    IEnumerator UI_BUMP_UP_DOWN_SCALE_CODE(Transform obj, string arg)
    {
        if(waitingDelay > 0)
        {
            yield return new WaitForSeconds(waitingDelay);
        }

        bool bumpUp = true;
        bool effectActive = true;
        obj.localScale = originalLocalScale;
        while (effectActive)
        {
            if (bumpUp)
            {
                // Each frame moves a fraction of the remaining gap in unscaled time, so the bump
                // still runs when Time.timeScale is 0, and the phase switches once the distance
                // drops under 0.1. Example: from (1,1,1) toward (1.2,1.2,1.2) at 60 fps, each
                // frame closes about 9% of the gap, so the 0.35 distance falls under 0.1 after
                // about 13 frames.
                obj.localScale = Vector3.Lerp(obj.localScale, effectValue, Time.unscaledDeltaTime * 5.5f);
                if (Vector3.SqrMagnitude(obj.localScale - effectValue) < 0.01f)
                {
                    bumpUp = false;
                }
            }
            else
            {
                obj.localScale = Vector3.Lerp(obj.localScale, originalLocalScale, Time.unscaledDeltaTime * 5.5f);
                if (Vector3.SqrMagnitude(obj.localScale - originalLocalScale) < 0.01f)
                {
                    effectActive = false;
                }
            }
            yield return null;
        }
    }

    void UI_GENERAL_NOTIFICATION_IMAGE(Transform obj, string arg)
    {
        RectTransform rectTransform = obj.GetComponent<RectTransform>();
        ResLoad.EMenuImages iconType = ResLoad.EMenuImages.Icon_Notification;
        Sprite sprite = GloFu.getMenuImage(iconType);
        GameObject expoint = GloFu.addExclamationPointAsChild(rectTransform, TextAnchor.UpperRight, sprite);

        // The icon child was added unconditionally, so this counts children with its name; a count
        // above one means an earlier icon was already there, so the new one is destroyed and
        // repeated triggers add no further icon.
        int counter = 0;
        for(int i = 0, n = obj.childCount; i < n; i++)
        {
            if(obj.GetChild(i).name == expoint.name)
            {
                counter++;
                if (counter > 1)
                {
                    Destroy(expoint.gameObject);
                    return;
                }
            }
        }
    }

    void UI_FLOATINGTEXT(Transform obj, string arg)
    {
        // The text is anchored to this component's transform rather than to obj.
        ProgressPanelsV2.instance.showFloatingText_NewInstance(arg, Color.white, 36, transform, 0.03f, 5, 0, true);
    }
}
