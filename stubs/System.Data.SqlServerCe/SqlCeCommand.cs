// Stand-in for System.Data.SqlServerCe.SqlCeCommand (SQL Server Compact 4.0, not served by any
// registry): the command text runs on the SQLite connection as it is written, but for SQL Compact's
// identity columns, which become SQLite's (an INTEGER primary key); its rows are typed by
// SqlCeDataReader.
using System.Data.Common;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeCommand : DbCommand
    {
        private readonly SqliteCommand inner = new SqliteCommand();
        private SqlCeConnection connection;
        private SqlCeTransaction transaction;
        private string commandText;

        private static readonly Regex identidad = new Regex(
            @"\[?int\]?(\s+NOT\s+NULL)?\s+IDENTITY\s*\(\s*\d+\s*,\s*\d+\s*\)", RegexOptions.IgnoreCase);

        /// <summary>The CLR type of each column of the first result, where the caller knows it.</summary>
        internal Type[] TiposEsperados { get; set; }

        public override string CommandText
        {
            get { return commandText; }
            set
            {
                commandText = value;
                inner.CommandText = value == null ? null : identidad.Replace(value, m =>
                {
                    // The key is declared once: by the table when its statement names one.
                    int fin = value.IndexOf(';', m.Index);
                    string resto = value.Substring(m.Index, (fin < 0 ? value.Length : fin) - m.Index);
                    return resto.IndexOf("PRIMARY KEY", StringComparison.OrdinalIgnoreCase) < 0 ? "INTEGER PRIMARY KEY" : "INTEGER";
                });
            }
        }

        public override int CommandTimeout
        {
            get { return inner.CommandTimeout; }
            set { inner.CommandTimeout = value; }
        }

        public override CommandType CommandType
        {
            get { return inner.CommandType; }
            set { inner.CommandType = value; }
        }

        public override bool DesignTimeVisible { get; set; }

        public override UpdateRowSource UpdatedRowSource
        {
            get { return inner.UpdatedRowSource; }
            set { inner.UpdatedRowSource = value; }
        }

        public new SqlCeConnection Connection
        {
            get { return connection; }
            set
            {
                connection = value;
                inner.Connection = value == null ? null : value.Inner;
            }
        }

        public new SqlCeTransaction Transaction
        {
            get { return transaction; }
            set
            {
                transaction = value;
                inner.Transaction = value == null ? null : value.Inner;
            }
        }

        protected override DbConnection DbConnection
        {
            get { return Connection; }
            set { Connection = (SqlCeConnection)value; }
        }

        protected override DbTransaction DbTransaction
        {
            get { return Transaction; }
            set { Transaction = (SqlCeTransaction)value; }
        }

        protected override DbParameterCollection DbParameterCollection
        {
            get { return inner.Parameters; }
        }

        public override void Cancel()
        {
            inner.Cancel();
        }

        public override int ExecuteNonQuery()
        {
            return inner.ExecuteNonQuery();
        }

        public override object ExecuteScalar()
        {
            return inner.ExecuteScalar();
        }

        public override void Prepare()
        {
            inner.Prepare();
        }

        protected override DbParameter CreateDbParameter()
        {
            return inner.CreateParameter();
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            return new SqlCeDataReader(inner.ExecuteReader(behavior), TiposEsperados);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                inner.Dispose();
            base.Dispose(disposing);
        }
    }
}
