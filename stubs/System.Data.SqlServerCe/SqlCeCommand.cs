// Stand-in for System.Data.SqlServerCe.SqlCeCommand (SQL Server Compact 4.0, not served by any
// registry): the command text runs on the SQLite connection as it is written, but for SQL Compact's
// identity columns, which become SQLite's (an INTEGER primary key), and @@IDENTITY; parameters
// match their names regardless of case, as in SQL Compact; its rows are typed by SqlCeDataReader.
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

        // SQL Compact's identity column (with its key, when the column declares it) is SQLite's
        // INTEGER PRIMARY KEY.
        private static readonly Regex identidad = new Regex(
            @"\[?int\]?(\s+NOT\s+NULL)?\s+IDENTITY\s*\(\s*\d+\s*,\s*\d+\s*\)(\s+NOT\s+NULL)?(\s+PRIMARY\s+KEY)?", RegexOptions.IgnoreCase);

        /// <summary>The CLR type of each column of the first result, where the caller knows it.</summary>
        internal Type[] TiposEsperados { get; set; }

        public override string CommandText
        {
            get { return commandText; }
            set
            {
                commandText = value;
                // SQL Compact's last identity of the connection is SQLite's last_insert_rowid().
                inner.CommandText = value == null ? null
                    : identidad.Replace(Regex.Replace(value, "@@IDENTITY", "last_insert_rowid()", RegexOptions.IgnoreCase), "INTEGER PRIMARY KEY");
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
            NombrarParametros();
            return inner.ExecuteNonQuery();
        }

        public override object ExecuteScalar()
        {
            NombrarParametros();
            return inner.ExecuteScalar();
        }

        /// <summary>
        /// SQL Compact matches parameter names regardless of case, SQLite exactly: each parameter
        /// takes the spelling the command text gives it.
        /// </summary>
        private void NombrarParametros()
        {
            foreach (SqliteParameter p in inner.Parameters)
            {
                Match m = Regex.Match(inner.CommandText ?? string.Empty,
                    "[@:$]" + Regex.Escape(p.ParameterName.TrimStart('@', ':', '$')) + @"\b", RegexOptions.IgnoreCase);
                if (m.Success)
                    p.ParameterName = m.Value;
            }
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
            NombrarParametros();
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
