// Stand-in for System.Data.SqlServerCe (SQL Server Compact), whose engine needs Windows: only the
// members that the program calls, handing the work on to SQLite through Mono's Mono.Data.Sqlite.
using System;
using System.Collections.Generic;
using System.Data;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public class SqlCeConnection : IDisposable
    {
        internal SqliteConnection connection;

        public SqlCeConnection(string connectionString)
        {
            // SQLite opens the file itself, out of MONO_IOMAP's reach, so the Windows path's
            // backslashes become '/'.
            connection = new SqliteConnection(connectionString.Replace('\\', '/'));
        }

        public ConnectionState State
        {
            get { return connection.State; }
        }

        public void Open()
        {
            connection.Open();
        }

        public void Close()
        {
            connection.Close();
        }

        public void Dispose()
        {
            connection.Dispose();
        }
    }

    public class SqlCeParameter
    {
        public string ParameterName;
        public object Value;
        /// <summary>
        /// SQLite binds each value by its own type, so this is only kept.
        /// </summary>
        public SqlDbType SqlDbType;

        public SqlCeParameter(string parameterName, object value)
        {
            ParameterName = parameterName;
            Value = value;
        }
    }

    public class SqlCeCommand : IDisposable
    {
        public List<SqlCeParameter> Parameters = new List<SqlCeParameter>();
        private string commandText;
        private SqlCeConnection connection;

        public SqlCeCommand(string commandText, SqlCeConnection connection)
        {
            this.commandText = commandText;
            this.connection = connection;
        }

        internal SqliteCommand toSqlite()
        {
            SqliteCommand command = new SqliteCommand(commandText, connection.connection);

            foreach (SqlCeParameter parameter in Parameters)
            {
                command.Parameters.Add(new SqliteParameter(parameter.ParameterName, parameter.Value));
            }
            return command;
        }

        public int ExecuteNonQuery()
        {
            using (SqliteCommand command = toSqlite())
            {
                return command.ExecuteNonQuery();
            }
        }

        public void Dispose()
        {
        }
    }

    public class SqlCeDataAdapter : IDisposable
    {
        private SqlCeCommand selectCommand;

        public SqlCeDataAdapter(SqlCeCommand selectCommand)
        {
            this.selectCommand = selectCommand;
        }

        /// <summary>
        /// Opens a closed connection and leaves it closed again, as a DbDataAdapter does.
        /// </summary>
        public int Fill(DataTable dataTable)
        {
            using (SqliteCommand command = selectCommand.toSqlite())
            {
                using (SqliteDataAdapter adapter = new SqliteDataAdapter(command))
                {
                    return adapter.Fill(dataTable);
                }
            }
        }

        public void Dispose()
        {
        }
    }
}
