/*
 * Static names and versions identify the translations, daily-event and special-event entries; each
 * instance holds one stored entry with its text payload, row id and a server-presence flag.
 */
using UnityEngine;

public class ClientConfig
{
    static public readonly string translations = "Translations";
    static public readonly int translationsVersion = 1;

    static public readonly string dailyEvent = "DailyEvent";
    static public readonly int dailyEventVersion = 1;
    
    static public readonly string specialEvent = "SpecialEvent";
    static public readonly int specialEventVersion = 1;

    public byte version;
    public short id;
    public string name;
    public string data;
    public long rowid;
    public byte existsOnServer;
}
