/*
 * Runs SQL against the SQLite database named by the Paros connection string and opens a new
 * connection for each call. The constructor creates the schema from an embedded script when the
 * Categories table is absent. ExecuteDataSet, ExecuteScalar and ExecuteNonQuery close their
 * connection before they return. ExecuteReader leaves the connection open until the reader is
 * disposed.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.IO;
using Mono.Data.Sqlite;

namespace Paros.DAL
{
    public class DBFactory
    {
        const string SqlHasSchema = "SELECT count(*) FROM sqlite_master WHERE type='table' AND name='Categories'";
        public static readonly DbProviderFactory Instance = SqliteFactory.Instance;
        readonly string connectionString;

        public DBFactory()
        {
            connectionString = ConfigurationManager.ConnectionStrings["Paros"].ConnectionString;
            // A count of zero means a fresh database, so the whole embedded script runs; on later
            // constructions this check skips it.
            if (Convert.ToInt32(ExecuteScalar(SqlHasSchema, null)) == 0)
            {
                using (var schema = new StreamReader(typeof(DBFactory).Assembly.GetManifestResourceStream("Paros.DAL.Schema.sql")))
                    ExecuteNonQuery(schema.ReadToEnd(), null);
            }
        }

        /// <summary>
        /// Returns a command on a connection that is already open; the caller must dispose both.
        /// </summary>
        DbCommand CreateCommand(string sql, DbParameter[] parameters)
        {
            var connection = Instance.CreateConnection();
            connection.ConnectionString = connectionString;
            connection.Open();
            var command = connection.CreateCommand();
            command.CommandText = sql;
            if (parameters != null)
                command.Parameters.AddRange(parameters);
            return command;
        }

        public DataSet ExecuteDataSet(string sql, DbParameter[] parameters)
        {
            var dataset = new DataSet();
            using (var command = CreateCommand(sql, parameters))
            using (command.Connection)
            {
                var adapter = Instance.CreateDataAdapter();
                adapter.SelectCommand = command;
                // Fill adds one DataTable for each result set that the SQL returns.
                adapter.Fill(dataset);
            }
            return dataset;
        }

        // The reader closes its connection when it is disposed.
        public DbDataReader ExecuteReader(string sql, DbParameter[] parameters)
        {
            return CreateCommand(sql, parameters).ExecuteReader(CommandBehavior.CloseConnection);
        }

        public object ExecuteScalar(string sql, DbParameter[] parameters)
        {
            using (var command = CreateCommand(sql, parameters))
            using (command.Connection)
                return command.ExecuteScalar();
        }

        public int ExecuteNonQuery(string sql, DbParameter[] parameters)
        {
            using (var command = CreateCommand(sql, parameters))
            using (command.Connection)
                return command.ExecuteNonQuery();
        }
    }
}
