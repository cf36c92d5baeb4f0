/*
 * Keeps the away messages and the conversation log in Moblizza.sdf, found in the program's folder.
 * MoblizzaDataSet builds the in-memory AwayMessages table that AwayMessagesTableAdapter.Fill
 * loads. The adapters write rows back with parameterized statements. Each adapter owns one
 * connection, which execute opens for a single statement and closes again, so one adapter's calls
 * can follow each other in any order. Conversation rows live only in the database; no table here
 * holds them.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.SqlServerCe;

namespace ElizaMobile
{
    /// <summary>
    /// Holds the AwayMessages table, which the away messages dropdown binds to by name.
    /// </summary>
    public class MoblizzaDataSet : DataSet
    {
        public MoblizzaDataSet()
        {
            this.DataSetName = "MoblizzaDataSet";
            DataTable awayMessages = this.Tables.Add("AwayMessages");
            // These names match the columns in Fill's select, so the data adapter fills these two
            // columns rather than adding new ones.
            awayMessages.Columns.Add("AwayMessageID", typeof(int));
            awayMessages.Columns.Add("AwayMessageText", typeof(string));
        }

        public DataTable AwayMessages
        {
            get { return this.Tables["AwayMessages"]; }
        }
    }
}

namespace ElizaMobile.MoblizzaDataSetTableAdapters
{
    /// <summary>
    /// Works on Moblizza.sdf in the program's folder, opening the connection for each call.
    /// </summary>
    public class TableAdapter : Component
    {
        /// <summary>
        /// Each adapter instance gets its own connection, created closed; execute and Fill both
        /// expect it to be closed between calls.
        /// </summary>
        protected SqlCeConnection connection = new SqlCeConnection("data source=" + Utility.GetAppPath() + "\\Moblizza.sdf");

        protected int execute(string sql, params SqlCeParameter[] parameters)
        {
            using (SqlCeCommand command = new SqlCeCommand(sql, connection))
            {
                command.Parameters.AddRange(parameters);
                // The connection is opened only once the parameters are attached. The finally
                // closes it even when the statement throws, so the next call finds it closed. The
                // result is the number of rows affected.
                connection.Open();

                try
                {
                    return command.ExecuteNonQuery();
                }
                finally
                {
                    connection.Close();
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                connection.Dispose();
            }
            base.Dispose(disposing);
        }
    }

    public class AwayMessagesTableAdapter : TableAdapter
    {
        /// <summary>
        /// Off by default, so without it a second Fill leaves the earlier rows in the table and
        /// adds the new ones after them.
        /// </summary>
        private bool _clearBeforeFill;

        public bool ClearBeforeFill
        {
            get { return _clearBeforeFill; }
            set { _clearBeforeFill = value; }
        }

        public int Fill(DataTable dataTable)
        {
            if (_clearBeforeFill)
            {
                dataTable.Clear();
            }

            using (SqlCeCommand command = new SqlCeCommand("select AwayMessageID, AwayMessageText from AwayMessages order by AwayMessageID", connection))
            {
                using (SqlCeDataAdapter adapter = new SqlCeDataAdapter(command))
                {
                    // The data adapter opens the closed connection for the read and closes it
                    // again; it returns the number of rows it added.
                    return adapter.Fill(dataTable);
                }
            }
        }

        public int Insert(string awayMessageText)
        {
            // No ID is given, so the statement leaves AwayMessageID to the database.
            return execute("insert into AwayMessages (AwayMessageText) values (@AwayMessageText)",
                new SqlCeParameter("@AwayMessageText", awayMessageText));
        }

        public int Delete(int awayMessageID)
        {
            return execute("delete from AwayMessages where AwayMessageID = @AwayMessageID",
                new SqlCeParameter("@AwayMessageID", awayMessageID));
        }
    }

    public class ConversationsTableAdapter : TableAdapter
    {
        public int InsertConversation(string phoneNumber, string messageSender, string messageText)
        {
            // The timestamp is the local time of this call, which is the order in which stored
            // rows can be read back.
            return execute("insert into Conversations (phoneNumber, messageSender, messageText, messageTimeStamp) values (@phoneNumber, @messageSender, @messageText, @messageTimeStamp)",
                new SqlCeParameter("@phoneNumber", phoneNumber),
                new SqlCeParameter("@messageSender", messageSender),
                new SqlCeParameter("@messageText", messageText),
                new SqlCeParameter("@messageTimeStamp", DateTime.Now));
        }

        public int DeleteConversationsForTelephoneNumber(string phoneNumber)
        {
            return execute("delete from Conversations where phoneNumber = @phoneNumber",
                new SqlCeParameter("@phoneNumber", phoneNumber));
        }

        public int DeleteAllConversations()
        {
            return execute("delete from Conversations");
        }
    }
}
