/*
 * The client-side events active for the current user: those of the "SpecialEvent" client config
 * that are running and not completed, plus the daily free character upgrade. Each one gets a feed
 * notification (NotificationCreator, UI_CLIENTSIDE_EVENT with the event type and id).
 */
using UnityEngine;
using System.Collections.Generic;

public class ClientSideEvents : ClientSideEventsBase
{
    private static ClientSideEvents _instance;

    public static ClientSideEvents instance
    {
        get
        {
            if (_instance == null)
                _instance = new ClientSideEvents();
            return _instance;
        }
    }

    public List<ClientSideEvent> registeredEvents = new List<ClientSideEvent>();

    public void loadFromDatabase()
    {
        // Ids are captured before the list is cleared so that an event still running from the
        // previous load is added back without a second notification. For example, if event 7 was
        // registered before and is still running, it is re-registered with notify false.
        List<int> shownBefore = registeredEvents.ConvertAll(e => e.eventId);
        // The free character upgrade is the only entry kept, because it does not come from the
        // config. Every config event is rebuilt by the loop below.
        registeredEvents.RemoveAll(e => e.eventType != (int)Gval.CLIENTSIDEEVENTS.FREE_CHARACTER_UPGRADE);

        ClientConfig cfg = DatabaseEscape.instance.getConfig(ClientConfig.specialEvent);
        // If the config is missing or its data is empty, the list holds only the free upgrade
        // entry, if there was one. A JSON parse failure is swallowed and ends the same way.
        if (cfg == null || string.IsNullOrEmpty(cfg.data))
            return;
        ClientSideEventCreatorAsset.Events events = null;
        try
        {
            events = JsonUtility.FromJson<ClientSideEventCreatorAsset.Events>(cfg.data);
        }
        catch (System.Exception)
        {
        }
        if (events == null || events.events == null)
            return;

        for (int i = 0; i < events.events.Length; i++)
        {
            ClientSideEvent ev = events.events[i];
            // An event is skipped when its id is in the completed-events dictionary or its dates
            // say it is not running today.
            if (ev == null || DatabaseEscape.instance.dictCompletedClientEvents.ContainsKey(ev.eventId) || !ev.isRunning())
                continue;
            register(ev, !shownBefore.Contains(ev.eventId));
        }
    }

    public void createFreeCharacterUpgradeClientSideEvent(string startDate, string endDate)
    {
        ClientSideEvent ev = new ClientSideEvent();
        ev.eventId = (int)Gval.CLIENTSIDEEVENTS.FREE_CHARACTER_UPGRADE;
        ev.eventType = (int)Gval.CLIENTSIDEEVENTS.FREE_CHARACTER_UPGRADE;
        ev.eventDescId = (int)Loc.ID.ui_free_upgrade;
        ev.timestamp1 = startDate;
        ev.timestamp2 = endDate;
        // This is checked before the removal below, so re-creating the upgrade with new dates
        // replaces the old entry, keeps a single entry and does not notify again.
        bool shownBefore = registeredEvents.Exists(e => e.eventId == ev.eventId);
        removeEventFromRegisteredEventList(ev.eventId);
        register(ev, !shownBefore);
    }

    public void eventCompleted(int eventId)
    {
        // The event is stored as completed for the current user first, and then dropped from the
        // in-memory list.
        DatabaseEscape.instance.markClientEventCompleted(Settings.instance.currentUserID, eventId, true);
        removeEventFromRegisteredEventList(eventId);
    }

    public void removeEventFromRegisteredEventList(int eventId)
    {
        registeredEvents.RemoveAll(e => e.eventId == eventId);
    }

    void register(ClientSideEvent ev, bool notify)
    {
        registeredEvents.Add(ev);
        // A notification is sent only when it is asked for and a dispatcher exists. The progress
        // panel transform is passed as null when that panel is absent.
        if (notify && NotificationEventDispatcher.instance != null)
        {
            NotificationEventDispatcher.instance.AddEventToNotificationEventList(Loc.ID.event_clientside,
                ProgressPanelsV2.instance != null ? ProgressPanelsV2.instance.transform : null,
                ev.eventType.ToString(), ev.eventId.ToString(), true);
        }
    }
}
