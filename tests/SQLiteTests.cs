/*
 * Round-trips one row through the game's SQLite wrapper: a new database in a temporary directory
 * gets a table, one insert with bound values, and a select whose row is checked value by value.
 */
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace Tests
{
    public class SQLiteTests
    {
        [Fact]
        public void CreatesInsertsWithBoundValuesAndReadsBack()
        {
            // A GUID in the name gives each run its own directory.
            string dir = Path.Combine(Path.GetTempPath(), "sqlite-test-" + System.Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            SQLite db = new SQLite();
            Assert.True(db.open(Path.Combine(dir, "test.db")));
            Assert.True(db.executeNonSelect("CREATE TABLE t (id INTEGER, name TEXT, score REAL)"));
            // The quote in "it's" is passed as a bound value, not as SQL text.
            List<object> binds = new List<object> { 7, "it's", 2.5 };
            Assert.True(db.executeNonSelect("INSERT INTO t VALUES (?, ?, ?)", ref binds));
            // A null bind list for a query without placeholders.
            List<object> none = null;
            List<object[]> rows = new List<object[]>();
            Assert.True(db.executeSelect("SELECT id, name, score FROM t", ref none, ref rows));
            db.close();
            Assert.Single(rows);
            // Convert accepts whichever numeric type the reader returns.
            Assert.Equal(7L, System.Convert.ToInt64(rows[0][0]));
            Assert.Equal("it's", rows[0][1]);
            Assert.Equal(2.5, System.Convert.ToDouble(rows[0][2]));
            Directory.Delete(dir, true);
        }
    }
}
