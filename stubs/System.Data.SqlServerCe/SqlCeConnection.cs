// Stand-in for System.Data.SqlServerCe.SqlCeConnection (SQL Server Compact 4.0, not served by
// any registry): a connection to the .sdf file named by "Data Source", opened as an SQLite
// database. The settings only SQL Server Compact knows (Password, Max Database Size, Encrypt,
// File Mode, ...) are dropped; |DataDirectory| is resolved as SQL Server Compact does.
// SQL Compact's CHARINDEX, GETDATE, CONVERT (to nchar(n)/nvarchar(n), style 103) and DATEPART
// (year, month) are added to SQLite's functions.
using System.Data.Common;
using System.Globalization;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeConnection : DbConnection
    {
        private readonly SqliteConnection inner = new SqliteConnection();
        private string connectionString = string.Empty;

        public SqlCeConnection()
        {
        }

        public SqlCeConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        internal SqliteConnection Inner
        {
            get { return inner; }
        }

        public override string ConnectionString
        {
            get { return connectionString; }
            set
            {
                connectionString = value ?? string.Empty;
                inner.ConnectionString = ASqlite(connectionString);
            }
        }

        public override string Database
        {
            get { return inner.Database; }
        }

        public override string DataSource
        {
            get { return inner.DataSource; }
        }

        public override string ServerVersion
        {
            get { return inner.ServerVersion; }
        }

        public override ConnectionState State
        {
            get { return inner.State; }
        }

        public override void ChangeDatabase(string databaseName)
        {
            inner.ChangeDatabase(databaseName);
        }

        public override void Open()
        {
            inner.Open();
            // SQL Server Compact's CHARINDEX and GETDATE, which SQLite lacks (the SQL generated for
            // the model's Contains and IndexOf uses CHARINDEX): the 1-based position, 0 when not
            // found; the local date and time.
            inner.CreateFunction("CHARINDEX", (string buscado, string texto) => buscado == null || texto == null ? (int?)null
                : texto.IndexOf(buscado, StringComparison.OrdinalIgnoreCase) + 1, true);
            inner.CreateFunction("GETDATE", () => DateTime.Now, false);
            // CONVERT(nchar(n) or nvarchar(n), value[, 103]): the type is the text that the nchar and
            // nvarchar functions give; style 103 writes a date dd/mm/yyyy; a money or numeric value
            // (held as REAL) is written with two decimals; n cuts the text, and nchar pads it to n.
            inner.CreateFunction("nchar", (int n) => "nchar " + n, true);
            inner.CreateFunction("nvarchar", (int n) => "nvarchar " + n, true);
            inner.CreateFunction("CONVERT", (string tipo, object valor) => Convertir(tipo, valor is double ? ((double)valor).ToString("0.00", CultureInfo.InvariantCulture) : valor as string ?? (valor == null ? null : Convert.ToString(valor, CultureInfo.InvariantCulture)), null), true);
            inner.CreateFunction("CONVERT", (string tipo, string valor, int estilo) => Convertir(tipo, valor, estilo), true);
            // DATEPART('year' or 'month', date): SqlCeCommand quotes the part's name.
            inner.CreateFunction("DATEPART", (string parte, string fecha) => fecha == null ? (int?)null
                : parte.Equals("year", StringComparison.OrdinalIgnoreCase) ? Fecha(fecha).Year
                : parte.Equals("month", StringComparison.OrdinalIgnoreCase) ? Fecha(fecha).Month
                : throw new NotSupportedException("DATEPART " + parte), true);
        }

        /// <summary>A date as SQLite holds it (the text Microsoft.Data.Sqlite writes).</summary>
        private static DateTime Fecha(string valor)
        {
            return DateTime.Parse(valor, CultureInfo.InvariantCulture);
        }

        private static string Convertir(string tipo, string valor, int? estilo)
        {
            if (valor == null)
                return null;
            if (estilo == 103)
                valor = Fecha(valor).ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
            else if (estilo != null)
                throw new NotSupportedException("CONVERT style " + estilo);
            int n = int.Parse(tipo.Substring(tipo.IndexOf(' ') + 1), CultureInfo.InvariantCulture);
            valor = valor.Length > n ? valor.Substring(0, n) : valor;
            return tipo.StartsWith("nchar", StringComparison.Ordinal) ? valor.PadRight(n) : valor;
        }

        public override void Close()
        {
            inner.Close();
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            return new SqlCeTransaction(this, inner.BeginTransaction(isolationLevel));
        }

        protected override DbCommand CreateDbCommand()
        {
            return new SqlCeCommand { Connection = this };
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                inner.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>The SQLite connection string for a SQL Server Compact one.</summary>
        private static string ASqlite(string cadenaCE)
        {
            var ce = new DbConnectionStringBuilder { ConnectionString = cadenaCE };
            // No pool: a closed connection lets go of its file, as SQL Compact's does.
            var sqlite = new SqliteConnectionStringBuilder { Pooling = false };
            object valor;
            if (ce.TryGetValue("Data Source", out valor) || ce.TryGetValue("DataSource", out valor))
                sqlite.DataSource = ResolverDataDirectory(Convert.ToString(valor));
            return sqlite.ConnectionString;
        }

        private static string ResolverDataDirectory(string archivo)
        {
            const string marca = "|DataDirectory|";
            if (!archivo.StartsWith(marca, StringComparison.OrdinalIgnoreCase))
                return archivo;
            string carpeta = AppDomain.CurrentDomain.GetData("DataDirectory") as string
                ?? AppDomain.CurrentDomain.BaseDirectory;
            return IO.Path.Combine(carpeta, archivo.Substring(marca.Length).TrimStart('\\', '/'));
        }
    }
}
