/*
 * Wraps the native sqlite3 library through P/Invoke declarations and one connection handle, _conn,
 * which open sets and close resets to zero. Statements run through executeNonSelect or
 * executeSelect. Each one prepares the SQL, binds a list of values by position in bindValues,
 * steps the statement and finalizes it, and returns false on failure instead of throwing.
 * executeSelect turns each result row into an object array through readRow. The overloads with a
 * bind list lock myLock, and the _noLock variants do the same work without taking it.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;

public class SQLite
{
    public SQLite()
    {
    }


    [DllImport("sqlite3", EntryPoint = "sqlite3_open")]
    public static extern int sqlite3_open(
        [MarshalAs(UnmanagedType.LPStr)] string filename,
        out System.IntPtr db);

    [DllImport("sqlite3", EntryPoint = "sqlite3_close")]
    public static extern int sqlite3_close(System.IntPtr db);

    [DllImport("sqlite3", EntryPoint = "sqlite3_prepare_v2")]
    public static extern int sqlite3_prepare_v2(
     System.IntPtr db,
     [MarshalAs(UnmanagedType.LPStr)] string zSql,
     int nByte,
     out System.IntPtr ppStmpt,
     System.IntPtr pzTail
   );

    [DllImport("sqlite3", EntryPoint = "sqlite3_step")]
    public static extern int sqlite3_step(System.IntPtr stmHandle);

    [DllImport("sqlite3", EntryPoint = "sqlite3_finalize")]
    public static extern int sqlite3_finalize(System.IntPtr stmHandle);

    [DllImport("sqlite3", EntryPoint = "sqlite3_errmsg")]
    public static extern System.IntPtr sqlite3_errmsg(System.IntPtr db);

    [DllImport("sqlite3", EntryPoint = "sqlite3_column_count")]
    public static extern int sqlite3_column_count(System.IntPtr stmHandle);

    [DllImport("sqlite3", EntryPoint = "sqlite3_column_name")]
    public static extern System.IntPtr sqlite3_column_name(System.IntPtr stmHandle, int iCol);

    [DllImport("sqlite3", EntryPoint = "sqlite3_column_type")]
    public static extern int sqlite3_column_type(System.IntPtr stmHandle, int iCol);

    [DllImport("sqlite3", EntryPoint = "sqlite3_column_int64")]
    public static extern System.Int64 sqlite3_column_int64(System.IntPtr stmHandle, int iCol);

    [DllImport("sqlite3", EntryPoint = "sqlite3_column_text")]
    public static extern System.IntPtr sqlite3_column_text(System.IntPtr stmHandle, int iCol);

    [DllImport("sqlite3", EntryPoint = "sqlite3_column_double")]
    public static extern double sqlite3_column_double(System.IntPtr stmHandle, int iCol);

    [DllImport("sqlite3", EntryPoint = "sqlite3_column_blob")]
    public static extern System.IntPtr sqlite3_column_blob(System.IntPtr stmHandle, int iCol);

    [DllImport("sqlite3", EntryPoint = "sqlite3_column_bytes")]
    public static extern int sqlite3_column_bytes(System.IntPtr stmHandle, int iCol);

    [DllImport("sqlite3", EntryPoint = "sqlite3_bind_text")]
    public static extern int sqlite3_bind_text(System.IntPtr stmHandle, int index,
       [MarshalAs(UnmanagedType.LPStr)] string val, int valLen, System.IntPtr managed);

    /// <summary>
    /// Private overload of the same native entry point that takes raw bytes, so bindValues can pass
    /// UTF-8 text with an exact byte length instead of relying on string marshaling.
    /// </summary>
    [DllImport("sqlite3", EntryPoint = "sqlite3_bind_text")]
    private static extern int sqlite3_bind_text(System.IntPtr stmHandle, int index, byte[] val, int valLen, System.IntPtr managed);

    [DllImport("sqlite3", EntryPoint = "sqlite3_bind_int")]
    public static extern int sqlite3_bind_int(System.IntPtr stmHandle, int index, int val);


    [DllImport("sqlite3", EntryPoint = "sqlite3_bind_int64")]
    public static extern int sqlite3_bind_int64(System.IntPtr stmHandle, int index, System.Int64 val);

    [DllImport("sqlite3", EntryPoint = "sqlite3_bind_double")]
    public static extern int sqlite3_bind_double(System.IntPtr stmHandle, int index, double val);

    [DllImport("sqlite3", EntryPoint = "sqlite3_bind_blob")]
    public static extern int sqlite3_bind_blob(System.IntPtr stmHandle, int index, byte[] val, int valLen, System.IntPtr managed);

    [DllImport("sqlite3", EntryPoint = "sqlite3_clear_bindings")]
    public static extern int sqlite3_clear_bindings(System.IntPtr stmHandle);

    [DllImport("sqlite3", EntryPoint = "sqlite3_last_insert_rowid")]
    public static extern System.Int64 sqlite3_last_insert_rowid(System.IntPtr db);

    #region const

    public const int SQLITE_OK = 0;
    public const int SQLITE_ROW = 100;
    public const int SQLITE_DONE = 101;

    public const int SQLITE_INTEGER = 1;
    public const int SQLITE_FLOAT = 2;
    public const int SQLITE_TEXT = 3;
    public const int SQLITE_BLOB = 4;
    public const int SQLITE_NULL = 5;

    /// <summary>
    /// Destructor arguments for bind calls: SQLITE_TRANSIENT makes SQLite copy the value during the
    /// call, so the managed array may move or be collected afterwards.
    /// </summary>
    public const int SQLITE_STATIC = 0;
    public const int SQLITE_TRANSIENT = -1;

    #endregion

    /// <summary>
    /// Not initialized, so it starts as null; the overloads without a bind list pass it, and a null
    /// list makes bindValues bind nothing and skips clearing bindings.
    /// </summary>
    public List<object> noBinds;

    /// <summary>
    /// Native connection handle where IntPtr.Zero means closed; both execute paths check it first
    /// and return false when it is zero.
    /// </summary>
    public System.IntPtr _conn = System.IntPtr.Zero;

    /// <summary>
    /// Taken by the locked execute overloads; it is public, so outside code can also lock it, for
    /// example around several _noLock calls.
    /// </summary>
    public object myLock = new object();

    public bool isOpen { get { return _conn != System.IntPtr.Zero; } }

    public bool open(string filename)
    {
        // An already open instance returns true and keeps its existing connection, ignoring the
        // new filename.
        if (_conn != System.IntPtr.Zero)
            return true;

        int rc = sqlite3_open(filename, out _conn);

        // A failed open may still have produced a handle, so it is closed and the field reset,
        // which leaves isOpen false.
        if (rc != SQLITE_OK)
        {
            sqlite3_close(_conn);
            _conn = System.IntPtr.Zero;
            return false;
        }

        return true;
    }

    public void close()
    {
        if (_conn == System.IntPtr.Zero)
            return;

        sqlite3_close(_conn);
        _conn = System.IntPtr.Zero;
    }

    public bool executeNonSelect(string statement)
    {
        return executeNonSelect(statement, ref noBinds);
    }

    public bool executeNonSelect_noLock(string statement)
    {
        return executeNonSelect_noLock(statement, ref noBinds);
    }

    public bool executeNonSelect(string statement, ref List<object> binds)
    {
        lock (myLock)
        {
            return executeNonSelect_noLock(statement, ref binds);
        }
    }

    /// <summary>
    /// Succeeds only if the statement's single step ends in SQLITE_DONE, so a statement that yields
    /// a row gets SQLITE_ROW and counts as failure. A length of -1 reads the SQL up to its
    /// terminator, and because the tail pointer is ignored only the first statement in the string
    /// runs.
    /// </summary>
    public bool executeNonSelect_noLock(string statement, ref List<object> binds)
    {
        if (_conn == System.IntPtr.Zero)
            return false;

        System.IntPtr stmtHandle;

        int rc;

        rc = sqlite3_prepare_v2(_conn, statement, -1, out stmtHandle, System.IntPtr.Zero);

        // Each failure path finalizes the handle before returning so the prepared statement is
        // released, and finalize treats the null handle left by a failed prepare as a no-op.
        if (rc != SQLITE_OK)
        {
            sqlite3_finalize(stmtHandle);
            return false;
        }

        if (!bindValues(stmtHandle, binds))
        {
            sqlite3_finalize(stmtHandle);
            return false;
        }

        rc = sqlite3_step(stmtHandle);

        if (rc != SQLITE_DONE)
        {
            sqlite3_finalize(stmtHandle);
            return false;
        }

        if (binds != null)
            sqlite3_clear_bindings(stmtHandle);


        sqlite3_finalize(stmtHandle);

        return true;
    }

    /// <summary>
    /// Appends rows to results instead of replacing them, so items already in the list stay there
    /// on success. On a step error the whole list is cleared, earlier items included.
    /// </summary>
    public bool executeSelect(string statement, ref List<object> binds, ref List<object[]> results)
    {
        lock (myLock)
        {
            return executeSelect_noLock(statement, ref binds, ref results);
        }
    }

    public bool executeSelect_noLock(string statement, ref List<object> binds, ref List<object[]> results)
    {
        if (_conn == System.IntPtr.Zero)
            return false;

        System.IntPtr stmtHandle;

        int rc;

        rc = sqlite3_prepare_v2(_conn, statement, -1, out stmtHandle, System.IntPtr.Zero);

        if (rc != SQLITE_OK)
        {
            sqlite3_finalize(stmtHandle);
            return false;
        }

        if (!bindValues(stmtHandle, binds))
        {
            sqlite3_finalize(stmtHandle);
            return false;
        }

        int step = 0;

        // Stops after at most 1,000,001 step calls. If that limit is reached while rows remain,
        // the loop exits and the method returns true with only the rows read so far.
        while (step <= 1000000)
        {
            step++;
            rc = sqlite3_step(stmtHandle);

            if (rc == SQLITE_ROW)
            {
                object[] row = readRow(stmtHandle);
                results.Add(row);
            }
            else if (rc == SQLITE_OK || rc == SQLITE_DONE)
                break; //done.
            else
            {

                // Any other return code is an error, and the rows gathered so far are discarded so
                // false is returned with an empty list.
                results.Clear();
                if (binds != null)
                    sqlite3_clear_bindings(stmtHandle);

                sqlite3_finalize(stmtHandle);

                return false;
            }
        }

        if (binds != null)
            sqlite3_clear_bindings(stmtHandle);

        sqlite3_finalize(stmtHandle);

        return true;
    }

    /// <summary>
    /// Binds each element to parameter i + 1, because SQLite parameter indexes start at 1. For
    /// binds [5, "abc"], ?1 gets the int 5 and ?2 the text abc. Types are matched exactly with
    /// GetType, so any type other than int, long, double, float, byte[] or string, such as short,
    /// bool or decimal, returns false and leaves earlier bindings for the caller's finalize.
    /// </summary>
    private bool bindValues(System.IntPtr stmtHandle, List<object> binds)
    {
        if (binds == null)
            return true;

        for (int i = 0; i < binds.Count; i++)
        {
            object bind = binds[i];

            // A null element is bound as empty text, not as SQL NULL.
            if (bind == null)
            {
                bind = string.Empty;
            }

            System.Type valType = bind.GetType();

            if (valType == typeof(int))
            {
                if (sqlite3_bind_int(stmtHandle, i + 1, (int)bind) != SQLITE_OK)
                {
                    return false;
                }

            }
            else if (valType == typeof(long))
            {
                if (sqlite3_bind_int64(stmtHandle, i + 1, (long)bind) != SQLITE_OK)
                {
                    return false;
                }

            }
            else if (valType == typeof(double))
            {
                if (sqlite3_bind_double(stmtHandle, i + 1, (double)bind) != SQLITE_OK)
                {
                    return false;
                }
            }
            else if (valType == typeof(float))
            {
                // float is widened to double, since SQLite has a single floating type.
                if (sqlite3_bind_double(stmtHandle, i + 1, (float)bind) != SQLITE_OK)
                {
                    return false;
                }

            }
            else if (valType == typeof(byte[]))
            {
                if (sqlite3_bind_blob(stmtHandle, i + 1, (byte[])bind, ((byte[])bind).Length, SQLITE_TRANSIENT) != SQLITE_OK)
                {
                    return false;
                }
            }
            else if (valType == typeof(string))
            {
                // Encoded to UTF-8 and bound with its byte count, so multibyte characters keep
                // their full length: "é" is one char but two bytes.
                byte[] textBytes = System.Text.Encoding.UTF8.GetBytes((string)bind);
                int byteCount = textBytes.Length;

                if (sqlite3_bind_text(stmtHandle, i + 1, textBytes, byteCount, SQLITE_TRANSIENT) != SQLITE_OK)
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Reads the current row using each column's stored type, so one column can produce different
    /// CLR types from row to row. Integers become long, floats double, blobs byte[], text string
    /// and NULL null.
    /// </summary>
    private object[] readRow(System.IntPtr stmtHandle)
    {
        int colCount = sqlite3_column_count(stmtHandle);
        object[] row = new object[colCount];

        for (int i = 0; i < colCount; i++)
        {
            int sqlType = sqlite3_column_type(stmtHandle, i);

            switch (sqlType)
            {
                case SQLITE_INTEGER:
                    {
                        System.Int64 longVal = sqlite3_column_int64(stmtHandle, i);
                        row[i] = longVal;
                        break;
                    }
                case SQLITE_FLOAT:
                    {
                        double doubleVal = sqlite3_column_double(stmtHandle, i);
                        row[i] = doubleVal;
                        break;
                    }
                case SQLITE_BLOB:
                    {
                        System.IntPtr blob = sqlite3_column_blob(stmtHandle, i);
                        // A zero-length blob gives an empty array rather than null, and the copy
                        // is skipped.
                        int blobLen = sqlite3_column_bytes(stmtHandle, i);

                        byte[] blobVal = new byte[blobLen];
                        if (blob != System.IntPtr.Zero && blobLen > 0)
                            Marshal.Copy(blob, blobVal, 0, blobLen);

                        row[i] = blobVal;
                        break;
                    }
                case SQLITE_TEXT:
                    {
                        System.IntPtr stext = sqlite3_column_text(stmtHandle, i);
                        // Copied by byte count, which excludes the terminator, and decoded as
                        // UTF-8 to match how bindValues encodes text.
                        int bytelength = sqlite3_column_bytes(stmtHandle, i);

                        byte[] textVal = new byte[bytelength];
                        Marshal.Copy(stext, textVal, 0, bytelength);

                        row[i] = System.Text.Encoding.UTF8.GetString(textVal);

                        break;
                    }
                case SQLITE_NULL:
                    {
                        row[i] = null;
                        break;
                    }
                // Unrecognized type codes are read as null, the same as SQL NULL.
                default:
                    {
                        row[i] = null;
                        break;
                    }
            }
        }

        return row;
    }
}
