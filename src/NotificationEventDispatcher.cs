/*
 * Keeps a list of pending client-side notification events and broadcasts each accepted one through
 * a static event. Producers call AddEventToNotificationEventList through the static instance set
 * in Awake. Listeners either react to the broadcast or later call
 * CheckAndRemoveNotificationEventFromNotificationEventList to take matching events off the list,
 * so a pending event stays queued until some caller removes it. Events are keyed by a Loc.ID type
 * plus an optional string arg, and by default only one pending event per type is kept.
 */
using UnityEngine;
using System.Collections.Generic;

//This script is used to create notification events, based on the clientside changes that have taken place.
//Clientside changes can be such as instantiated tile effects clicked, upgrade panel updates or minigameblock gold amounts update, etc.
//So any clientside modification are handleable with this.
//Server very related notifications can through some minor modifications also be forwarded to this event splitter
//Event communicates via use of subscribe - unsubscribe
public class NotificationEventDispatcher : MonoBehaviour
{
    public delegate void HandleNotificationEvent(Notification_Event NewNotification_Event);
    /// <summary>
    /// Static, so subscribers need no reference to the dispatcher; it fires once per event that
    /// passes the duplicate check, after that event is already on the list.
    /// </summary>
    public static event HandleNotificationEvent NewNotificationEvent;
    /// <summary>
    /// The last dispatcher to run Awake wins; this stays null until one has awoken, which is why
    /// listeners check it before subscribing.
    /// </summary>
    public static NotificationEventDispatcher instance { get; private set; }
    /// <summary>
    /// Next id to hand out; it is read and incremented through instance rather than this, and grows
    /// by one on every call to the five-argument overload.
    /// </summary>
    public int currentAvailableEventId;
    
    void Awake()
    {
        instance = this;
    }

    public enum NOTIFICATION_EVENT_TYPE {NONE, UI_NOTIFICATION_EVENT_Bump_Scale}

    /// <summary>
    /// Plain data record for one queued event; MonobehaviourScript holds the calling Transform, not
    /// a script.
    /// </summary>
    public class Notification_Event
    {
        public int notificationEventId;
        public Loc.ID Notification_Event_Type;
        public Transform MonobehaviourScript;
        public string arg;
        public string arg2;

        public Notification_Event(int notificationEventId, Loc.ID Notification_Event_Type, Transform MonobehaviourScript, string arg)
        {
            this.notificationEventId = notificationEventId;
            this.Notification_Event_Type = Notification_Event_Type;
            this.MonobehaviourScript = MonobehaviourScript;
            this.arg = arg;
            this.arg2 = string.Empty;            
        }

        public Notification_Event(int notificationEventId, Loc.ID Notification_Event_Type, Transform MonobehaviourScript, string arg, string arg2)
        {
            this.notificationEventId = notificationEventId;
            this.Notification_Event_Type = Notification_Event_Type;
            this.MonobehaviourScript = MonobehaviourScript;
            this.arg = arg;
            this.arg2 = arg2;
        }
    }

    /// <summary>
    /// Pending events in insertion order; entries leave it only through
    /// CheckAndRemoveNotificationEventFromNotificationEventList.
    /// </summary>
    public List<Notification_Event> NotificationEventsList = new List<Notification_Event>();
    
    public void AddEventToNotificationEventList(Loc.ID NotificationEventType, Transform caller, string arg)
    {
        // Both shorter overloads pass canHaveMultipleEvents as false, so they drop an event whose
        // type is already pending.
        AddEventToNotificationEventList(NotificationEventType, caller, arg, string.Empty, false);
    }

    public void AddEventToNotificationEventList(Loc.ID NotificationEventType, Transform caller, string arg, string arg2)
    {
        AddEventToNotificationEventList(NotificationEventType, caller, arg, arg2, false);
    }

    public void AddEventToNotificationEventList(Loc.ID NotificationEventType, Transform caller, string arg, string arg2, bool canHaveMultipleEvents)
    {
        // The id is taken before the duplicate check, so a dropped event still consumes one: with
        // id 5 free and an event of the same type pending, the call returns early and the next
        // accepted event gets id 6.
        Notification_Event newNotification_Event = new Notification_Event(instance.currentAvailableEventId++, NotificationEventType, caller, arg, arg2);

        if(!canHaveMultipleEvents && isEventAlreadyOnList(NotificationEventType))
        {
            return;
        }
        NotificationEventsList.Add(newNotification_Event);
        
        // The null check is needed because invoking an event with no subscribers throws;
        // subscribers run synchronously here, so a listener that drains the list removes this
        // event before the call returns.
        if (NewNotificationEvent != null && NewNotificationEvent.GetInvocationList().Length > 0)
        {
            NewNotificationEvent(newNotification_Event);
        }
    }

    /// <summary>
    /// Walks from the end so RemoveAt(i) doesn't shift indices still to visit, which makes the
    /// returned list newest first. An arg_custom of "none" matches every arg, and any other value
    /// needs an exact match on arg, with arg2 not compared. Example: pending [A:"x", B:"y", A:"z"]
    /// with type A and "none" returns [A:"z", A:"x"] and leaves [B:"y"].
    /// </summary>
    public List<Notification_Event> CheckAndRemoveNotificationEventFromNotificationEventList(Loc.ID Caller_Notification_Event_Type, string arg_custom)
    {
        int notificationsCount = NotificationEventsList.Count - 1;
        List<Notification_Event> notificationEventsList = new List<Notification_Event>();

        for (int i = notificationsCount; i > -1; i--)
        {
            if (NotificationEventsList[i].Notification_Event_Type == Caller_Notification_Event_Type)
            {
                bool canAdd = true;
                if(arg_custom != "none")
                {
                    if (arg_custom != NotificationEventsList[i].arg)
                        canAdd = false;
                }

                if (canAdd)
                {
                    Notification_Event notification_Event = NotificationEventsList[i];
                    notificationEventsList.Add(notification_Event);
                    NotificationEventsList.RemoveAt(i);
                }
            }
        }
        return notificationEventsList;
    }

    /// <summary>
    /// Only reports whether a type is pending; unlike the remove method it ignores arg.
    /// </summary>
    public bool checkIfNotificationEventOnList(Loc.ID eventType)
    {
        int notificationsCount = NotificationEventsList.Count - 1;
        for (int i = notificationsCount; i > -1; i--)
        {
            if (NotificationEventsList[i].Notification_Event_Type == eventType)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Same test as checkIfNotificationEventOnList, scanning forward; it backs the one-per-type
    /// rule in the add method.
    /// </summary>
    bool isEventAlreadyOnList(Loc.ID NotificationEventType)
    {
        for (int i = 0, n = NotificationEventsList.Count; i < n; i++)
        {
            if (NotificationEventType == NotificationEventsList[i].Notification_Event_Type)
            {
                return true;
            }
        }
        return false;
    }

    public void TriggerInstantIndictionEffect(Transform t, NotificationIndicator.NOTIFICATION_INDICATION_TYPE indicationType)
    {
        // AddComponent runs the indicator's Awake before objects is assigned, so its original
        // scale is read from t itself, which is also the target it then uses.
        NotificationIndicator notificationIndicator = t.gameObject.AddComponent<NotificationIndicator>();
        notificationIndicator.myNotificationType = indicationType;
        notificationIndicator.objects = new Transform[1];
        notificationIndicator.objects[0] = t;
        notificationIndicator.TriggerIndicationEffect(string.Empty, string.Empty);
        // Only the temporary component is removed, at the end of the frame; anything it
        // instantiated lives on its own GameObject.
        Destroy(notificationIndicator);
    }
}
