/*
 * Turns a trigger with two string arguments into on-screen notice objects placed under an anchor
 * transform. TriggerIndicationEffect picks the anchor and branches on the inspector-set
 * myNotificationType. The general-image path adds a single exclamation badge and removes any
 * duplicate by name. The client-side-event path parses both arguments as integers and instantiates
 * a notice template under objects[0]. It fills the notice's icon, caption, click arguments and
 * tint for the event type, then asks the feed view to recount.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class NotificationCreator : MonoBehaviour, IPointerClickHandler
{
    /// <summary>
    /// The value stored in myNotificationType picks which branch TriggerIndicationEffect takes, so
    /// one component instance always produces one kind of notice.
    /// </summary>
    public enum NOTIFICATION_CREATION_TYPE
    {
        UI_GENERAL_NOTIFICATION_IMAGE, // a general notification image with an exclamation point
        UI_FLOATINGTEXT, // change the floatingtext in the scene,
        UI_CLIENTSIDE_EVENT, // create a element on the gui specific to a clientsideevent specified in the arguments
    }

    public Vector3 effectValue; // for different effectTypes
    /// <summary>
    /// Only the first element is read, as the parent for created objects; the client-side event
    /// path indexes objects[0] directly without the fallback used for the general image, so it must
    /// be assigned for that type.
    /// </summary>
    public Transform[] objects;
    public NOTIFICATION_CREATION_TYPE myNotificationType;

    // Use this for initialization
    void Start()
    {
    }

    /// <summary>
    /// Handles events send t OnpointerClick by the EventSystem
    /// </summary>
    public void OnPointerClick(PointerEventData data)
    {
    }

    // notification object for non-numbers, etc
    public void TriggerIndicationEffect(string arg, string arg2)
    {
        // Resolves where new objects go, e.g. an empty objects array or a null first entry makes
        // this component's own transform the parent.
        Transform placeToCreateObject;

        if (objects == null || objects.Length < 1 || objects[0] == null)
        {
            placeToCreateObject = this.transform;
        }
        else
        {
            placeToCreateObject = objects[0];
        }

        switch (myNotificationType)
        {
            // The general badge needs no arguments beyond the anchor; arg is passed but not read
            // by that method.
            case NOTIFICATION_CREATION_TYPE.UI_GENERAL_NOTIFICATION_IMAGE:
                UI_GENERAL_NOTIFICATION_IMAGE(placeToCreateObject, arg);
                break;

            case NOTIFICATION_CREATION_TYPE.UI_FLOATINGTEXT:
                break;

            case NOTIFICATION_CREATION_TYPE.UI_CLIENTSIDE_EVENT:
                // arg is expected to hold the event type and arg2 an id, both as integer strings.
                UI_CLIENTSIDE_EVENT(placeToCreateObject, arg, arg2);
                break;

            default:
                break;
        }
    }

    // Add a notification image as child of the location, unless one is already there
    private void UI_GENERAL_NOTIFICATION_IMAGE(Transform obj, string arg)
    {
        // The badge is pinned to the upper-right corner of the anchor's RectTransform, so the
        // anchor must be a UI element.
        Sprite sprite = GloFu.getMenuImage(ResLoad.EMenuImages.Icon_Notification);
        GameObject go = GloFu.addExclamationPointAsChild(obj.GetComponent<RectTransform>(), TextAnchor.UpperRight, sprite);
        go.AddComponent<NotificationObject>();
        // Marks the badge with selfDestruct so NotificationObject can handle its removal.
        go.GetComponent<NotificationObject>().selfDestruct = true;

        // Check to see if the same object exists OTHER than this one:
        int numCount = 0;
        // Counts children sharing the new badge's name, including the new one itself; e.g. an
        // existing badge plus the new one gives a count of 2, so the new one is destroyed and
        // exactly one badge remains.
        for (int i = 0, cnt = obj.childCount; i < cnt; i += 1)
        {
            if (obj.GetChild(i).name == go.name)
            {
                ++numCount;
                if (numCount > 1)
                {
                    GameObject.Destroy(go.gameObject); // delete the newly created go
                    // Returning here stops the scan once the duplicate is removed.
                    return;
                }
            }
        }
    }

    private void UI_FLOATINGTEXT(Transform obj, string arg)
    {
        // Shows arg as white floating text at size 36 over this component's transform, passing the
        // remaining tuning values straight through.
        ProgressPanelsV2.instance.showFloatingText_NewInstance(arg, Color.white, 36f, this.transform, 0.03f, 5, 0f, true);
    }

    // Create some element in the location to show that the event is ready to be used.
    private void UI_CLIENTSIDE_EVENT(Transform trans, string arg, string arg2)
    {
        int type;
        // If either argument fails to parse, e.g. arg "abc", nothing is created and the method
        // returns before the feed count refresh at the end.
        if (!int.TryParse(arg, out type))
        {
            return;
        }

        int id;
        if(!int.TryParse(arg2, out id))
        {
            return;
        }

        // Each event type is tested with its own if, and since type matches at most one value, at
        // most one block runs; an unknown type creates nothing but still refreshes the feed count.
        if (type == (int)Gval.CLIENTSIDEEVENTS.STARTER_PACK)
        {
            // The template is created at the anchor's world position and parented to it, so it
            // moves with that UI element.
            GameObject go = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/Menu/Templates/NotificationObject"), objects[0].position, Quaternion.identity, objects[0]);
            NotificationObject noteObject = go.GetComponent<NotificationObject>();

            if (noteObject != null)
            {
                noteObject.indicationImage.sprite = ResLoad.instance.getCorrectEventIcon(Gval.CLIENTSIDEEVENTS.STARTER_PACK);

                // A new Material is built from the Grayscale asset so the shader values set below
                // apply to this notice only. The first child's Image is switched to grayscale and
                // then tinted gold with an added color.
                Material mat = new Material(Resources.Load<Material>("Materials/Grayscale"));
                mat.SetFloat("_grayscale", 1); // 0,1
                go.transform.GetChild(0).GetComponent<Image>().material = mat;
                mat.color = new Color32(255, 187, 0, 255);
                mat.SetColor("_ColorAdd", new Color32(150, 126, 26, 0));

                // arg1 is the click code for this notice; across the branches it is "3" for the
                // starter pack, the event type number for daily events, "-1" for unlocks, "5" for
                // a free upgrade and "6" for the vault alert.
                noteObject.GetComponent<MouseDownMethodCall>().arg1 = "3";
                noteObject.GetComponent<MouseDownMethodCall>().arg2 = Loc.ID.button_openchest;
                noteObject.indicationText.text = ProgressPanelsV2.instance.getCorrectEventTranslationString(((int)Gval.CLIENTSIDEEVENTS.STARTER_PACK));
                // Keeps the parsed id on the notice so it stays tied to the event that produced
                // it.
                noteObject.GetComponent<NotificationObject>().eventId = id;

                noteObject.selfDestruct = true;
            }
            else
            {
                GameObject.Destroy(noteObject.gameObject);
            }

            // When offline the first child's Image color is reset to white and arg2 is replaced
            // with the no-connection text key, overriding the open-chest key set above.
            if(!GloFu.checkInternetConnectionAvailable())
            {
                go.transform.GetChild(0).GetComponent<Image>().color = Color.white;
                noteObject.GetComponent<MouseDownMethodCall>().arg2 = Loc.ID.ui_text_nointernetconnection;
            }
        }

        // Same setup as the starter pack, except that arg1 carries the event type itself and no
        // arg2 is set while online.
        if (type == (int)Gval.CLIENTSIDEEVENTS.DAILYEVENT)
        {
            GameObject go = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/Menu/Templates/NotificationObject"), objects[0].position, Quaternion.identity, objects[0]);
            NotificationObject noteObject = go.GetComponent<NotificationObject>();

            if (noteObject != null)
            {
                noteObject.indicationImage.sprite = ResLoad.instance.getCorrectEventIcon(Gval.CLIENTSIDEEVENTS.DAILYEVENT);

                Material mat = new Material(Resources.Load<Material>("Materials/Grayscale"));
                mat.SetFloat("_grayscale", 1); // 0,1
                go.transform.GetChild(0).GetComponent<Image>().material = mat;
                mat.color = new Color32(255, 187, 0, 255);
                mat.SetColor("_ColorAdd", new Color32(150, 126, 26, 0));

                noteObject.GetComponent<MouseDownMethodCall>().arg1 = type.ToString();
                noteObject.indicationText.text = ProgressPanelsV2.instance.getCorrectEventTranslationString(((int)Gval.CLIENTSIDEEVENTS.DAILYEVENT));
                noteObject.GetComponent<NotificationObject>().eventId = id;

                noteObject.selfDestruct = true;
            }
            else
            {
                GameObject.Destroy(noteObject.gameObject);
            }

            if (!GloFu.checkInternetConnectionAvailable())
            {
                go.transform.GetChild(0).GetComponent<Image>().color = Color.white;
                noteObject.GetComponent<MouseDownMethodCall>().arg2 = Loc.ID.ui_text_nointernetconnection;
            }
        }



        if (type == (int)Gval.CLIENTSIDEEVENTS.CHARACTER_UNLOCK)
        {
            GameObject go = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/Menu/Templates/NotificationObject"), objects[0].position, Quaternion.identity, objects[0]);
            NotificationObject noteObject = go.GetComponent<NotificationObject>();

            if (noteObject != null)
            {
                int globalTypeSent;
                // arg2 is read again here as a global type, since the same string serves as both
                // id and type; a failed parse leaves 0.
                int.TryParse(arg2, out globalTypeSent);

                // Uses the icon of the first boost in the asset found for that global type.
                noteObject.indicationImage.sprite = ResLoad.instance.findBoostInfoAsset_all((Gval.GLOBALTYPE)globalTypeSent).boosts[0].getBoostIcon();
                noteObject.indicationText.text = Loc.getString(Loc.ID.ui_text_unlocked);
                noteObject.GetComponent<MouseDownMethodCall>().arg1 = "-1";
                noteObject.selfDestruct = true;
                // Unlock notices get a green tint on the first child's Image instead of the gold
                // grayscale material.
                go.transform.GetChild(0).GetComponent<Image>().color = Color.green;
            }
        }

        if (type == (int)Gval.CLIENTSIDEEVENTS.HELPER_UNLOCK)
        {
            GameObject go = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/Menu/Templates/NotificationObject"), objects[0].position, Quaternion.identity, objects[0]);
            NotificationObject noteObject = go.GetComponent<NotificationObject>();

            if (noteObject != null)
            {
                int globalTypeSent;
                int.TryParse(arg2, out globalTypeSent);

                // Same as the boost unlock, but the icon comes from the helper asset for the
                // global type.
                noteObject.indicationImage.sprite = ResLoad.instance.returnHelperAsset((Gval.GLOBALTYPE)globalTypeSent).getBoostIcon();
                noteObject.indicationText.text = Loc.getString(Loc.ID.ui_text_unlocked);
                noteObject.GetComponent<MouseDownMethodCall>().arg1 = "-1";
                noteObject.selfDestruct = true;
                go.transform.GetChild(0).GetComponent<Image>().color = Color.green;
            }
        }

        if (type == (int)Gval.CLIENTSIDEEVENTS.FREE_CHARACTER_UPGRADE)
        {
            GameObject go = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/Menu/Templates/NotificationObject"), objects[0].position, Quaternion.identity, objects[0]);
            NotificationObject noteObject = go.GetComponent<NotificationObject>();

            if (noteObject != null)
            {
                int characterId;
                int.TryParse(arg2, out characterId);

                // setup the notification object
                noteObject.indicationImage.sprite = ResLoad.instance.getCorrectEventIcon(Gval.CLIENTSIDEEVENTS.FREE_CHARACTER_UPGRADE);
                noteObject.indicationText.text = Loc.getString(Loc.ID.ui_free_upgrade);
                noteObject.selfDestruct = true;
                // Connectivity here is judged by the network client's connected flag, not the
                // internet check used in the event branches above.
                if (Network.NetworkClient.instance.connected)
                {
                    noteObject.GetComponent<MouseDownMethodCall>().arg1 = "5";

                    Material mat = new Material(Resources.Load<Material>("Materials/Grayscale"));
                    mat.SetFloat("_grayscale", 1); // 0,1
                    go.transform.GetChild(0).GetComponent<Image>().material = mat;
                    mat.color = new Color32(255, 187, 0, 255);
                    mat.SetColor("_ColorAdd", new Color32(150, 126, 26, 0));
                }
                else
                {
                    // Offline, arg1 is cleared and arg2 points to the no-connection text, and the
                    // icon stays gray with no gold tint.
                    noteObject.GetComponent<MouseDownMethodCall>().arg1 = string.Empty;
                    noteObject.GetComponent<MouseDownMethodCall>().arg2 = Loc.ID.ui_text_nointernetconnection;
                    Material mat = new Material(Resources.Load<Material>("Materials/Grayscale"));
                    mat.SetFloat("_grayscale", 1); // 0,1
                    go.transform.GetChild(0).GetComponent<Image>().material = mat;
                }

                // The free upgrade notice stores -1 as its event id whatever id was parsed.
                noteObject.GetComponent<NotificationObject>().eventId = -1;
            }
        }

        if (type == (int)Gval.CLIENTSIDEEVENTS.HUNTERSBASE_HIT)
        {
            GameObject go = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/Menu/Templates/NotificationObject"), objects[0].position, Quaternion.identity, objects[0]);
            NotificationObject noteObject = go.GetComponent<NotificationObject>();

            if (noteObject != null)
            {
                int type_sent;
                int.TryParse(arg2, out type_sent);

                // The vault alert uses a fixed goal icon loaded by path rather than an event icon
                // from ResLoad.
                noteObject.indicationImage.sprite = Resources.Load<Sprite>("Sprites/Goals/Goal_Icon_DefendCatapult");
                noteObject.indicationText.text = Loc.getString(Loc.ID.ui_text_huntersvaulthit);
                noteObject.GetComponent<MouseDownMethodCall>().arg1 = "6";
                noteObject.selfDestruct = true;
                go.transform.GetChild(0).GetComponent<Image>().color = Color.green;
            }
        }

        // Runs after any arguments that parsed, so the feed view recounts even when no notice was
        // added.
        ProgressPanelsV2.instance.FeedView.GetComponent<FeedView>().checkFeedCount();
    }
}
