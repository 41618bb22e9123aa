// Stand-in for the Analysis Services trace (Microsoft.SqlServer.Management.Trace, not served). The server's
// events come from a plain feed in the working directory named after the server (localhost.xml for the
// server localhost): a DataSet XML file, one row per event. TraceTable writes the events into the SQL Server
// stand-in.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.ApplicationBlocks.Data;
using Microsoft.SqlServer.Management.Common;
using Mono.Data.Sqlite;

namespace Microsoft.SqlServer.Management.Trace
{
    public class TraceServer
    {
        internal readonly List<string> Columns = new List<string>();
        private readonly List<string> eventClasses = new List<string>();
        private string feedFileName;
        private DataTable events;
        private int eventsRead;
        private volatile bool stopped;

        public void InitializeAsReader(SqlOlapConnectionInfoBase connectionInfo, string templateFileName)
        {
            // The template holds lines "Event=<class> <name>" and "Column=<name>".
            foreach (string line in File.ReadAllLines(templateFileName))
            {
                string[] entry = line.Split(new char[] { '=' }, 2);
                if (entry[0] == "Event")
                {
                    eventClasses.Add(entry[1].Split(' ')[0]);
                }
                else if (entry[0] == "Column")
                {
                    Columns.Add(entry[1].Trim());
                }
            }

            feedFileName = connectionInfo.ServerName + ".xml";
            if (!File.Exists(feedFileName))
            {
                throw new InvalidOperationException("Cannot connect to the server " + connectionInfo.ServerName + ": no event feed " + feedFileName + " in the working directory.");
            }

            events = LoadFeed();
        }

        /// <summary>
        /// The next event of the template's classes, with the template's columns. When the feed has no more,
        /// it waits and reads the feed again, so that events added while the trace runs are captured too; once
        /// the trace is stopped there are no more events, and it gives null.
        /// </summary>
        internal object[] Read()
        {
            while (!stopped)
            {
                while (eventsRead < events.Rows.Count)
                {
                    DataRow row = events.Rows[eventsRead++];
                    if (eventClasses.Contains(Convert.ToString(row["EventClass"])))
                    {
                        return Columns.Select(column => events.Columns.Contains(column) ? row[column] : DBNull.Value).ToArray();
                    }
                }

                Thread.Sleep(500);
                events = LoadFeed();
            }

            return null;
        }

        public void Stop()
        {
            stopped = true;
        }

        public void Close()
        {
            stopped = true;
        }

        private DataTable LoadFeed()
        {
            DataSet feed = new DataSet();
            feed.ReadXml(feedFileName);
            return feed.Tables.Count > 0 ? feed.Tables[0] : new DataTable();
        }
    }

    public class TraceTable
    {
        private TraceServer reader;
        private SqliteConnection connection;
        private SqliteCommand insert;
        private int rowNumber;

        public void InitializeAsWriter(TraceServer source, SqlConnectionInfo connectionInfo, string tableName)
        {
            reader = source;
            connection = SqlDatabase.Open(connectionInfo.DatabaseName);

            // EventClass is a number and the times are dates, as in a trace table; the rest is text.
            string columns = string.Join(", ", reader.Columns.Select(column => "[" + column + "] "
                + (column == "EventClass" ? "INTEGER" : column == "StartTime" || column == "EndTime" || column == "CurrentTime" ? "DATETIME" : "TEXT")));
            new SqliteCommand("DROP TABLE IF EXISTS [" + tableName + "]; CREATE TABLE [" + tableName + "] ([RowNumber] INTEGER PRIMARY KEY, " + columns + ")", connection).ExecuteNonQuery();

            insert = new SqliteCommand("INSERT INTO [" + tableName + "] VALUES (@RowNumber, "
                + string.Join(", ", reader.Columns.Select((column, index) => "@p" + index)) + ")", connection);
        }

        /// <summary>
        /// Writes the reader's next event as the next row; false once the trace has no more events.
        /// </summary>
        public bool Write()
        {
            object[] values = reader.Read();
            if (values == null)
            {
                return false;
            }

            insert.Parameters.Clear();
            insert.Parameters.AddWithValue("@RowNumber", rowNumber + 1);
            for (int index = 0; index < values.Length; index++)
            {
                insert.Parameters.AddWithValue("@p" + index, values[index]);
            }

            insert.ExecuteNonQuery();
            rowNumber++;
            return true;
        }

        public void Close()
        {
            insert.Dispose();
            connection.Close();
        }
    }
}
