/*
 * Connects a GameObject to the dispatcher. While enabled, it is subscribed to the broadcast. On
 * enable and on each broadcast, it takes every pending event of the types in MyNotificationEvents,
 * filtered by arg_custom, off the dispatcher's list and plays them on its NotificationIndicator or
 * NotificationCreator. Because taking an event removes it, only the first listener to run for a
 * matching event plays it. Events raised while no listener was enabled are played once one is
 * enabled.
 */
using UnityEngine;
using System.Collections.Generic;

//This script is placed onto gameobject that listens to the notification
//events and acts upon receiving the event.
//This scripts main purpose is to provide ways to interface with given events from the gui.
public class NotificationEventListener : MonoBehaviour
{
    public Loc.ID[] MyNotificationEvents;
    List<NotificationEventDispatcher.Notification_Event> notificationEventsDataList = new List<NotificationEventDispatcher.Notification_Event>();

    public string arg_custom = "none";

    void OnEnable()
    {
        // Without a dispatcher it neither subscribes nor drains, and stays unsubscribed until it
        // is enabled again.
        if (NotificationEventDispatcher.instance == null) return;

        NotificationEventDispatcher.NewNotificationEvent += NewNotificationEvent;
        for (int j = 0, n = MyNotificationEvents.Length; j < n; j++)
        {
            List<NotificationEventDispatcher.Notification_Event> notEvents = NotificationEventDispatcher.instance.CheckAndRemoveNotificationEventFromNotificationEventList(
                MyNotificationEvents[j], arg_custom);
            for(int i = 0, a = notEvents.Count; i < a; i++)
            {
                TriggerEventEffect(notEvents[i].arg, notEvents[i].arg2);
            }
        }
    }

    void OnDisable()
    {
        NotificationEventDispatcher.NewNotificationEvent -= NewNotificationEvent;
    }

    //Subscription to the NewNotificationEvent method
    void NewNotificationEvent(NotificationEventDispatcher.Notification_Event NewNotification_Event)
    {
        // The drain below does not read this list; it pulls from the dispatcher, where the
        // broadcast event already sits.
        notificationEventsDataList.Add(NewNotification_Event);
        for (int j = 0, n = MyNotificationEvents.Length; j < n; j++)
        {
            List<NotificationEventDispatcher.Notification_Event> notEvents = NotificationEventDispatcher.instance.CheckAndRemoveNotificationEventFromNotificationEventList(
                MyNotificationEvents[j], arg_custom);
            for(int i = 0, a = notEvents.Count; i < a; i++)
            {
                TriggerEventEffect(notEvents[i].arg, notEvents[i].arg2);
            }
        }
    }

    //Notification visualisation trigger point
    void TriggerEventEffect(string arg)
    {
        TriggerEventEffect(arg, string.Empty);
    }

    void TriggerEventEffect(string arg, string arg2)
    {
        // An indicator takes precedence and a creator is used only when no indicator is on this
        // object; with neither, the event has already been removed and plays nothing.
        NotificationIndicator notIndication = this.GetComponent<NotificationIndicator>();
        if (notIndication != null)
        {
            notIndication.TriggerIndicationEffect(arg, arg2);
        }
        else
        {
            NotificationCreator notCreator = this.GetComponent<NotificationCreator>();
            if (notCreator != null)
            {
                notCreator.TriggerIndicationEffect(arg, arg2);
            }
        }
    }
    /// <summary>
    /// Takes effect from the next drain; events already removed are not revisited.
    /// </summary>
    public void UpdateNotificationCustomArgument(string arg_custom)
    {
        this.arg_custom = arg_custom;
    }
}
