// Stand-in for System.Data.SqlServerCe.SqlCeCommand (SQL Server Compact 4.0, not served by any
// registry): the command text runs on the SQLite connection as it is written, but for the SQL
// Compact forms the programs' SQL uses, handed over to SQLite's: identity columns (an INTEGER
// AUTOINCREMENT primary key, so no value is handed out twice), money and numeric/decimal columns
// (stored as REAL, so their arithmetic stays decimal), text columns compared regardless of case,
// @@IDENTITY, the catalog view INFORMATION_SCHEMA.INDEXES, CREATE NONCLUSTERED INDEX, SELECT TOP n,
// DATEPART's first argument (quoted for the DATEPART function of SqlCeConnection) and + joining a
// quoted text (||);
// parameters match their names regardless of case, as in SQL Compact; its rows are typed by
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

        // SQL Compact's identity column (with its key, when the column declares it) is SQLite's
        // INTEGER PRIMARY KEY, AUTOINCREMENT as SQL Compact never reuses a value.
        private static readonly Regex identidad = new Regex(
            @"\[?int\]?(\s+NOT\s+NULL)?\s+IDENTITY\s*\(\s*\d+\s*,\s*\d+\s*\)(\s+NOT\s+NULL)?(\s+PRIMARY\s+KEY)?", RegexOptions.IgnoreCase);

        // A quoted text (or a comment) with the + on either side of it.
        private static readonly Regex textoSumado = new Regex(@"--[^\n]*|(\+\s*)?('(?:[^']|'')*')(\s*\+)?");

        /// <summary>The CLR type of each column of the first result, where the caller knows it.</summary>
        internal Type[] TiposEsperados { get; set; }

        public override string CommandText
        {
            get { return commandText; }
            set
            {
                commandText = value;
                inner.CommandText = value == null ? null : ASqlite(value);
            }
        }

        /// <summary>The SQLite text of a SQL Compact command.</summary>
        private static string ASqlite(string texto)
        {
            // SQL Compact's last identity of the connection is SQLite's last_insert_rowid().
            texto = Regex.Replace(texto, "@@IDENTITY", "last_insert_rowid()", RegexOptions.IgnoreCase);
            texto = identidad.Replace(texto, "INTEGER PRIMARY KEY AUTOINCREMENT");
            // SQL Compact's money and numeric/decimal columns keep their arithmetic decimal, where
            // SQLite's NUMERIC affinity stores a whole amount as an integer (iva/100 would be 0):
            // declared "money real" (REAL affinity), the first word still types their values. Its
            // text columns compare without regard to case (its default collation): COLLATE NOCASE.
            if (Regex.IsMatch(texto, @"^\s*(CREATE|ALTER)\s+TABLE\b", RegexOptions.IgnoreCase | RegexOptions.Multiline))
            {
                texto = Regex.Replace(texto, @"\b(money|numeric|decimal)\b", "$1 real", RegexOptions.IgnoreCase);
                texto = Regex.Replace(texto, @"\b(nvarchar|nchar|ntext)\b(\s*\([^)]*\))?", "$0 COLLATE NOCASE", RegexOptions.IgnoreCase);
            }
            texto = Regex.Replace(texto, @"CREATE\s+NONCLUSTERED\s+INDEX", "CREATE INDEX", RegexOptions.IgnoreCase);
            texto = Regex.Replace(texto, @"INFORMATION_SCHEMA\.INDEXES", "(SELECT name AS INDEX_NAME, tbl_name AS TABLE_NAME FROM sqlite_master WHERE type = 'index')", RegexOptions.IgnoreCase);
            texto = Regex.Replace(texto, @"^\s*SELECT\s+TOP\s+(\d+)\s+([\s\S]*?)\s*;?\s*$", "SELECT $2 LIMIT $1", RegexOptions.IgnoreCase);
            texto = Regex.Replace(texto, @"DATEPART\s*\(\s*(\w+)\s*,", "DATEPART('$1',", RegexOptions.IgnoreCase);
            return textoSumado.Replace(texto, m => m.Groups[2].Success
                ? (m.Groups[1].Success ? "|| " : string.Empty) + m.Groups[2].Value + (m.Groups[3].Success ? " ||" : string.Empty) : m.Value);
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
            return new SqlCeDataReader(inner.ExecuteReader(behavior), TiposEsperados, commandText);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                inner.Dispose();
            base.Dispose(disposing);
        }
    }
}
