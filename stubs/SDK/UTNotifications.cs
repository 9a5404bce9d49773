// Stand-in for the UTNotifications plugin (UTNotifications.Manager): written from the game's calls.
// Notifications are kept in a list (nothing is shown on the device); cancelling removes them.
using System.Collections.Generic;

namespace UTNotifications
{
    public class Manager
    {
        public class ScheduledNotification
        {
            public int triggerInSeconds;
            public string title;
            public string text;
            public int id;
            public IDictionary<string, string> userData;
            public string notificationProfile;
        }

        public static Manager Instance { get; } = new Manager();

        public readonly List<ScheduledNotification> Scheduled = new List<ScheduledNotification>();

        public bool Initialize(bool willHandleReceivedNotifications, int startId = 0, bool incrementalId = false) { return true; }

        // A notification with the id of a scheduled one replaces it.
        public void ScheduleNotification(int triggerInSeconds, string title, string text, int id, IDictionary<string, string> userData = null, string notificationProfile = null)
        {
            Scheduled.RemoveAll(n => n.id == id);
            Scheduled.Add(new ScheduledNotification { triggerInSeconds = triggerInSeconds, title = title, text = text, id = id, userData = userData, notificationProfile = notificationProfile });
        }

        public void CancelAllNotifications() { Scheduled.Clear(); }
    }
}
