/*
 * Why the database thread could not start: written as an int to Database.startupError.
 */
public enum EStartupError
{
    none = 0,
    corrupt,    // the file opened but its schema check failed
    noAccess,   // the file could not be opened
}
