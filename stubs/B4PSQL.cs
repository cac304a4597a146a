// Stand-in for the B4PSQL library (SQLDesktop.dll / SQLDevice.dll, over System.Data.SQLite):
// Mono.Data.Sqlite.
using System.Data;
using System.IO;
using Mono.Data.Sqlite;

namespace B4PSQL
{
    public class Connection
    {
        private SqliteTransaction transaction;

        // The connection; commands can be made on it before Open.
        public SqliteConnection Value { get; } = new SqliteConnection();

        // The path inside is written with Windows separators.
        public void Open(string connectionString)
        {
            Value.ConnectionString = connectionString.Replace('\\', Path.DirectorySeparatorChar);
            Value.Open();
        }

        public void BeginTransaction()
        {
            transaction = Value.BeginTransaction();
        }

        // Commits the transaction begun by BeginTransaction.
        public void EndTransaction()
        {
            transaction.Commit();
            transaction.Dispose();
            transaction = null;
        }
    }

    public class Command
    {
        private readonly SqliteCommand command;

        public Command(string text, object connection)
        {
            command = new SqliteCommand(text, (SqliteConnection)connection);
        }

        public string CommandText
        {
            get { return command.CommandText; }
            set { command.CommandText = value; }
        }

        public int ExecuteNonQuery()
        {
            return command.ExecuteNonQuery();
        }

        public object ExecuteReader()
        {
            return command.ExecuteReader();
        }

        // The SQL names it "@" + name; adding a name already there keeps the one parameter.
        public void AddParameter(string name)
        {
            if (!command.Parameters.Contains("@" + name))
                command.Parameters.Add(new SqliteParameter("@" + name));
        }

        public void SetParameter(string name, object value)
        {
            command.Parameters["@" + name].Value = value;
        }
    }

    public class DataReader
    {
        // The IDataReader from Command.ExecuteReader.
        public object Value { get; set; }

        public bool ReadNextRow()
        {
            return ((IDataReader)Value).Read();
        }

        public object GetValue(int column)
        {
            return ((IDataReader)Value).GetValue(column);
        }

        public void Close()
        {
            ((IDataReader)Value).Close();
        }
    }
}
