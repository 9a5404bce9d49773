/*
 * Holds runtime-set data for one shown notification, such as its click event and argument, and can
 * destroy its whole GameObject once it is disabled.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
//Notification object's parameters are being filled on hierarchy opening, if notification has message or it can be clicked
public class NotificationObject : MonoBehaviour
{
    public Image indicationImage;
    public LocalizationUIElement indicationText;
    [System.NonSerialized]
    public Loc.ID eventOnClick;
    [System.NonSerialized]
    public bool selfDestruct;
    [System.NonSerialized]
    public float selfDestructTimer;
    [System.NonSerialized]
    public int eventId;
    [System.NonSerialized]
    public string arg = "-1";

    void Start()
    {     
    }

    void OnEnable()
    {
        if(selfDestruct && selfDestructTimer > 0)
            StartCoroutine(selfDestructAfterTime(selfDestructTimer));
    }

    void OnDisable()
    {
        // When selfDestruct is set, disabling the object destroys it, so it cannot be shown again.
        if(selfDestruct)
            GameObject.Destroy(this.gameObject);
    }

    public void DestroyObject()
    {
        GameObject.Destroy(this.gameObject);
    }

    IEnumerator selfDestructAfterTime(float time)
    {

        yield return null;
    }
}
