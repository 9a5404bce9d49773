/*
 * Raised once when the user database has finished loading: components that need the loaded data
 * subscribe while DatabaseEscape.databaseIsLoaded is still false and unsubscribe in their handler.
 */
public static class DatabaseDoneSender
{
    public delegate void DatabaseDoneDelegate();

    public static event DatabaseDoneDelegate DatabaseIsDoneEvent;

    // marks the database as loaded and tells every subscriber (called once the startup load is done)
    public static void databaseLoaded()
    {
        DatabaseEscape.instance.databaseIsLoaded = true;
        DatabaseDoneDelegate handlers = DatabaseIsDoneEvent;
        if (handlers != null)
            handlers();
    }
}
