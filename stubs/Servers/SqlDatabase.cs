// Stand-in for SQL Server, which can't be had here: each database is one SQLite file in the working
// directory, named after the database (MDX.sqlite for the database MDX), through Mono.Data.Sqlite.
using Mono.Data.Sqlite;

namespace Microsoft.ApplicationBlocks.Data
{
    internal static class SqlDatabase
    {
        internal static SqliteConnection Open(string database)
        {
            SqliteConnection connection = new SqliteConnection("Data Source=" + database + ".sqlite");
            connection.Open();
            return connection;
        }
    }
}
