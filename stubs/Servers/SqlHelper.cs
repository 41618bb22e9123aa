// Stand-in for the Data Access Application Block's SqlHelper (Microsoft.ApplicationBlocks.Data, not served):
// runs the command on the SQL Server stand-in's database that the connection string names.
using System.Data;
using System.Data.Common;
using Mono.Data.Sqlite;

namespace Microsoft.ApplicationBlocks.Data
{
    public sealed class SqlHelper
    {
        public static DataSet ExecuteDataset(string connectionString, CommandType commandType, string commandText)
        {
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder { ConnectionString = connectionString };

            using (SqliteConnection connection = SqlDatabase.Open((string)builder["initial catalog"]))
            using (SqliteCommand command = new SqliteCommand(commandText, connection) { CommandType = commandType })
            {
                DataSet dataSet = new DataSet();
                new SqliteDataAdapter(command).Fill(dataSet);
                return dataSet;
            }
        }
    }
}
