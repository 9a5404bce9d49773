/*
 * Base of the client-side events (special offers, free upgrades...): the event record, serialized
 * with JsonUtility inside the "SpecialEvent" client config, and the date handling they share.
 * Dates are "yyyy-MM-dd" days in the adjusted server time; timestamp2 is the last day included.
 */
using System;
using System.Globalization;

public class ClientSideEventsBase
{
    [Serializable]
    public class ClientSideEvent
    {
        public int eventId;
        public int eventType;       // Gval.CLIENTSIDEEVENTS
        public int eventDescId;     // Loc.ID of the description
        public string timestamp1;   // first day
        public string timestamp2;   // last day
        public int reward_koins;
        public int reward_diamonds;
        public int globalType;      // Gval.GLOBALTYPE of an included item, 0 = none

        // time left until the end of the last day; false when there is no end or it has passed
        public bool timeToEnd(out int day, out int hour, out int minute)
        {
            day = hour = minute = 0;
            DateTime end;
            if (!parseDate(timestamp2, out end))
                return false;
            TimeSpan left = end.AddDays(1) - now();
            if (left.Ticks <= 0)
                return false;
            day = left.Days;
            hour = left.Hours;
            minute = left.Minutes;
            return true;
        }

        public bool isRunning()
        {
            DateTime start, end;
            DateTime today = now().Date;
            if (parseDate(timestamp1, out start) && today < start)
                return false;
            if (parseDate(timestamp2, out end) && today > end)
                return false;
            return true;
        }
    }

    protected static DateTime now()
    {
        return PacketHandlerEscape.instance != null ? PacketHandlerEscape.instance.getAdjustedServerDate() : DateTime.UtcNow;
    }

    protected static bool parseDate(string s, out DateTime date)
    {
        return DateTime.TryParseExact(s, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date);
    }
}
